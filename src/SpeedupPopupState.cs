/*
 * Shows the island's timewarp cost and length; confirming spends the cost and then starts the
 * timewarp.
 */
using IXBERO.Core;
using IXBEROEngine;
using UnityEngine;

/// <summary>
/// The timewarp offer: its cost and length; confirming pays and runs it on the island.
/// </summary>
public class SpeedupPopupState : PopupBaseState
{
    private CityIsland _island;

    public override void Init()
    {
        base.Init();
        _island = GameObject.Find("/Island").GetComponent<CityIsland>();
    }

    #region Public API

    /// <summary>
    /// TimewarpHours is turned into seconds for TimeLeftString: 2 hours gives 7200.
    /// </summary>
    public override void Enter(State oldState)
    {
        base.Enter(oldState);
        ((SpeedupPopupView)View).UpdateInfo(_island.TimewarpCost.LocalizedString(), Extensions.TimeLeftString(_island.TimewarpHours * 3600.0));
    }

    public void Confirm()
    {
        // On failure the popup stays open; on success StartTimewarp is passed to ClosePopup as its
        // callback.
        SingletonMonobehaviour<GameState>.InstanceAs<CIGGameState>().SpendCurrencies(_island.TimewarpCost, false, (success, spent) =>
        {
            if (success)
                ClosePopup(_island.StartTimewarp);
        });
    }

    public void Cancel()
    {
        ClosePopup();
    }

    #endregion
}
