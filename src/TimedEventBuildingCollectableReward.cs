/*
 * Collectable reward whose payout is a special building. Collecting it starts placing the named
 * building on the current island, then waits for the player to press OK in the HUD confirm state,
 * whose handler finishes the collection through CollectComplete.
 */
using IXBERO.Core;
using UnityEngine;

public class TimedEventBuildingCollectableReward : TimedEventCollectableReward
{
    string _buildingName;
    CityIsland _island;

    public TimedEventBuildingCollectableReward(int clicks, int currentAmount, bool collected, string buildingName, TimedEventCollectableItemManager collectableManager) 
        : base(clicks, currentAmount, collected, collectableManager)
    {
        _buildingName = buildingName;
        // The island is captured once, at construction. If it is null, CollectReward only logs a
        // warning and the reward is never completed.
        _island = CityIsland.Current(collectableManager);
    }

    public string BuildingName
    {
        get { return _buildingName; }
    }

    protected override void CollectReward()
    {
        if (_island == null)
        {
            Debug.LogWarning("Can't build the special building, because island is null.");
            return;
        }

        // Actully put it on the map
        _island.StartBuilding(BuildingManager.Instance.GetBuilding(_buildingName, false));

        HUDConfirmState hud = PopupManager.Instance.fsm.GetState<HUDConfirmState>() as HUDConfirmState;
        // Each CollectReward call adds one more handler. The collection completes only through
        // this OK path.
        hud.OKEvent += OnConfirmStateOKClicked;
    }

    /// <summary>
    /// Returns true after completing.
    /// </summary>
    bool OnConfirmStateOKClicked()
    {
        CollectComplete();
        return true;
    }
}
