using IXBERO.Core;
using IXBEROEngine;
using UnityEngine;

/// <summary>
/// A placed building's popup: its info and the actions its state allows (activate, upgrade,
/// relocate, destroy, speed up with cash, gold or a video). The info refreshes each second.
/// </summary>
public class BuildingPopupState : PopupBaseState
{
    private CIGBuilding _building;
    private float _nextRefresh;

    #region Public API

    public CIGBuilding Building
    {
        get { return _building; }
        set
        {
            _building = value;
            ((BuildingPopupView)View).SetSprite(value.Icon);
            UpdateInfo();
        }
    }

    /// <summary>The upgrade button doubles as activate while the building can be activated.</summary>
    public void UpgradeBuilding()
    {
        if (_building.CanActivate)
            _building.Activate();
        else
            _building.StartUpgrade();
        UpdateInfo();
    }

    public void RelocateBuilding()
    {
        CIGBuilding building = _building;
        ClosePopup(() => CityIsland.Current(building).StartMoving(building));
    }

    public void DestroyBuilding()
    {
        CIGBuilding building = _building;
        ClosePopup(() => CityIsland.Current(building).AskDestroy(building));
    }

    public void SpeedupCash()
    {
        Speedup(new Currencies("Cash", _building.SpeedupCostCash));
    }

    public void SpeedupGold()
    {
        Speedup(new Currencies("Gold", _building.SpeedupCostGold));
    }

    public void SpeedupVideo()
    {
        CIGBuilding building = _building;
        Singleton<CrashWatchingVideoManager>.Instance.ShowVideo(success =>
        {
            if (success)
                Singleton<IXBEROEngine.Ads.VideoRewards2Manager>.Instance.VideoRewardGiven();
            Finish(success, building);
        });
    }

    #endregion

    protected override void OnUpdate()
    {
        base.OnUpdate();
        if (_building != null && Time.realtimeSinceStartup >= _nextRefresh)
            UpdateInfo();
    }

    private void Speedup(Currencies cost)
    {
        CIGBuilding building = _building;
        SingletonMonobehaviour<GameState>.InstanceAs<CIGGameState>().SpendCurrencies(cost, false, (success, spent) => Finish(success, building));
    }

    /// <summary>A paid (or watched) speedup completes the building's work and counts for the Speedups achievement.</summary>
    private void Finish(bool success, CIGBuilding building)
    {
        if (!success || building == null || !building.IsBusy)
            return;
        building.FinishNow();
        GameObject.Find("/Island").GetComponent<CIGAchievementManager>().Speedups.Add(1);
        if (_isInState && building == _building)
            UpdateInfo();
    }

    private void UpdateInfo()
    {
        BuildingPopupView view = (BuildingPopupView)View;
        view.UpdateInfo(_building);
        bool canSpeedup;
        string info = _building.InfoText(out _, out canSpeedup);
        view.SetSpeedupState(canSpeedup, ref info);
        view.SetInfo(info);
        _nextRefresh = Time.realtimeSinceStartup + 1f;
    }
}
