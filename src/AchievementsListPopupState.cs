using IXBEROEngine;
using UnityEngine;

/// <summary>
/// The list of every achievement: filled on the first opening, refreshed on each later one.
/// </summary>
public class AchievementsListPopupState : PopupBaseState
{
    private bool _populated;

    #region Public API

    public override void Enter(State oldState)
    {
        base.Enter(oldState);
        AchievementsListPopupView view = (AchievementsListPopupView)View;
        AchievementManager manager = GameObject.Find("/Island").GetComponent<AchievementManager>();
        if (_populated)
        {
            view.UpdateValues(manager.Achievements);
            return;
        }
        view.Populate(manager.Achievements);
        _populated = true;
    }

    #endregion
}
