/*
 * Drives the popup for a placed building: it shows a title, info text and an icon, chooses which
 * action buttons are visible, and forwards each click to the BuildingPopupState behind the view.
 * Init records the icon widget's prefab size, and SetSprite later uses that size as the bounds for
 * any sprite. UpdateInfo stores the building that SetSpeedupState reads, so UpdateInfo must run
 * first. Every text change ends in UpdateContainer, which recomputes the layout.
 */
using UnityEngine;

public class BuildingPopupView : PopupBaseView
{
    public UILabel InfoLabel;

    public UILabel TitleLabel;

    public UIButton ActivateButton;

    public UIButton UpgradeButton;

    public UIButton RelocateButton;

    public UIButton DestroyButton;

    public UIButton SpeedupCashButton;

    public UIButton SpeedupGoldButton;

    public UIButton SpeedupVideoButton;

    public UI2DSprite BuildingSprite;

    public UICenteredContainer Container;

    public UIEncapsulate[] Scalers;

    /// <summary>
    /// Prefab size of the icon slot, captured once in Init. It is kept apart from the widget
    /// because SetSprite overwrites the widget's own width and height.
    /// </summary>
    private int iconWidth;

    private int iconHeight;

    private CIGBuilding building;

    public override void Init()
    {
        base.Init();
        this.iconWidth = this.BuildingSprite.width;
        this.iconHeight = this.BuildingSprite.height;
    }

    /// <summary>
    /// Shows Activate for a building that is not yet activated and Upgrade for one that is. A later
    /// SetSpeedupState call can override both choices.
    /// </summary>
    public void UpdateInfo(CIGBuilding building)
    {
        this.SetTitle(building.LocalName);
        this.ActivateButton.gameObject.SetActive(!building.Activated);
        this.UpgradeButton.gameObject.SetActive(building.Activated);
        this.building = building;
        this.UpdateContainer();
    }

    public void OnDestroyClicked()
    {
        // A click that arrives after the popup has closed is ignored, so the state is not asked to
        // act on a closed popup.
        if (!base.PopupState.Closed)
        {
            (base.State as BuildingPopupState).DestroyBuilding();
        }
    }

    public void OnRelocateClicked()
    {
        if (!base.PopupState.Closed)
        {
            (base.State as BuildingPopupState).RelocateBuilding();
        }
    }

    public void OnSpeedupCashClicked()
    {
        if (!base.PopupState.Closed)
        {
            (base.State as BuildingPopupState).SpeedupCash();
        }
    }

    public void OnSpeedupGoldClicked()
    {
        if (!base.PopupState.Closed)
        {
            (base.State as BuildingPopupState).SpeedupGold();
        }
    }

    public void OnSpeedupVideoClicked()
    {
        if (!base.PopupState.Closed)
        {
            (base.State as BuildingPopupState).SpeedupVideo();
        }
    }

    public void OnUpgradeClicked()
    {
        if (!base.PopupState.Closed)
        {
            (base.State as BuildingPopupState).UpgradeBuilding();
        }
    }

    public void SetInfo(string text)
    {
        this.InfoLabel.text = text;
        this.UpdateContainer();
    }

    /// <summary>
    /// Sets button visibility for the building stored by UpdateInfo. With speedupState true, every
    /// normal action button is hidden and speedup buttons are shown instead. info is passed by
    /// reference so the cost text can be appended to the caller's string.
    /// </summary>
    public void SetSpeedupState(bool speedupState, ref string info)
    {
        this.ActivateButton.gameObject.SetActive(!speedupState && this.building.CanActivate && !this.building.IsUpgrading);
        // A trading center's Upgrade button depends only on the level cap, not on CanUpgrade.
        if (this.building is CIGTradingCenter)
        {
            this.UpgradeButton.gameObject.SetActive(!speedupState && !this.building.CanActivate && this.building.CurrentLevel < this.building.maximumLevel);
        }
        else
        {
            this.UpgradeButton.gameObject.SetActive(!speedupState && !this.building.CanActivate && this.building.CanUpgrade);
        }
        this.RelocateButton.gameObject.SetActive(!speedupState && !this.building.CanActivate && this.building.movable);
        this.DestroyButton.gameObject.SetActive(!speedupState && this.building.destructible);
        // The video button replaces both paid speedups only when all of these hold: the building
        // is upgrading, UpgradeTimeLeft is at most 1800, the gold cost is at most 1, and both
        // video managers report a video ready. For example, 1200 left at a gold cost of 1 shows
        // only the video button and returns without touching info.
        if (speedupState && this.building.IsUpgrading && this.building.UpgradeTimeLeft <= 1800 && this.building.SpeedupCostGold <= 1.0m && IXBEROEngine.Singleton<IXBEROEngine.Ads.VideoRewards2Manager>.Instance.CanGetVideoRewardNow() && IXBEROEngine.Singleton<CrashWatchingVideoManager>.Instance.VideoAvailable)
        {
            this.SpeedupGoldButton.gameObject.SetActive(false);
            this.SpeedupCashButton.gameObject.SetActive(false);
            this.SpeedupVideoButton.gameObject.SetActive(true);
            return;
        }
        this.SpeedupGoldButton.gameObject.SetActive(speedupState);
        this.SpeedupCashButton.gameObject.SetActive(speedupState);
        this.SpeedupVideoButton.gameObject.SetActive(false);
        // Cost text is appended only in speedup state, with the gold amount filling the first slot
        // of the localized template and the cash amount the second.
        if (speedupState)
        {
            info = info + string.Format(Localization.Get("building_speedup_diamonds_or_cash"), IXBEROEngine.Formatter.GameCurrency(this.building.SpeedupCostGold), IXBEROEngine.Formatter.GameCurrency(this.building.SpeedupCostCash));
        }
    }

    public void SetSprite(Sprite sprite)
    {
        // Fits the sprite inside the recorded slot size, then rounds to whole pixels for the
        // widget.
        Rect rect = CIGUtilities.ScaleSprite(new Rect(0f, 0f, this.iconWidth, this.iconHeight), sprite);
        this.BuildingSprite.sprite2D = sprite;
        this.BuildingSprite.width = Mathf.RoundToInt(rect.width);
        this.BuildingSprite.height = Mathf.RoundToInt(rect.height);
    }

    public void SetTitle(string text)
    {
        this.TitleLabel.text = text;
    }

    /// <summary>
    /// Each component is enabled before Reposition is called on it. The container is repositioned
    /// first, then every scaler in array order.
    /// </summary>
    private void UpdateContainer()
    {
        this.Container.enabled = true;
        this.Container.Reposition();
        for (int i = 0; i < this.Scalers.Length; i++)
        {
            this.Scalers[i].enabled = true;
            this.Scalers[i].Reposition();
        }
    }
}
