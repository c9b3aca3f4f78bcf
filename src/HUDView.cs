/*
 * Main game HUD. It shows the currency, level, happiness, population, jobs and power meters, a
 * capped list of achievement buttons, the sale, video, timed-event and starter-package buttons,
 * and a tutorial arrow. Nearly every click handler forwards to HUDState, and the currency and sale
 * clicks are first tracked as TimedClick events. The Update methods receive values from outside
 * and format them; UpdateAchievements also reads the tile grid and the achievement manager to
 * decide whether the rock-removal button appears. Two fields cache that rock check between calls,
 * and one flag records whether the timed-event exclamation is showing.
 */
using IXBEROEngine;
using IXBEROEngine.Ads;
using IXBEROEngine.Tracking;
using System;
using System.Collections.Generic;
using UnityEngine;

public class HUDView : GUIView
{
    /// <summary>
    /// Caps how many achievement buttons are active at once.
    /// </summary>
    public const int MAX_VISIBLE_ACHIEVEMENTS = 6;

    /// <summary>
    /// Tiles scanned by CanShowRockAchievement to count the scenery still standing.
    /// </summary>
    [SerializeField]
    private IXBEROEngine.Grid _grid;

    [SerializeField]
    private CIGAchievementManager _achievementManager;

    [SerializeField]
    private UILabel _videoTimerLabel;

    [SerializeField]
    private GameObject _videoButton;

    [SerializeField]
    private TweenScale _videoExclamation;

    [SerializeField]
    private UISprite _timedEventButtonSprite;

    [SerializeField]
    private UIButton _timedEventButton;

    [SerializeField]
    private UILabel _timedEventTimerLabel;

    [SerializeField]
    private TweenScale _timedEventExclamation;

    /// <summary>
    /// Set to true when ShowTimedEventExclamation plays forward and back to false when
    /// HideTimedEventExclamation reverses, so each show is reversed at most once.
    /// </summary>
    private bool _timedEventExclamationAnimationFinished;

    public UILabel LevelLabel;

    public UILabel LevelProgressLabel;

    public UILabel MoneyLabel;

    public UILabel GoldLabel;

    public UILabel HappynessLabel;

    public UILabel PopulationLabel;

    public UILabel JobsLabel;

    public UILabel PowerLabel;

    public UIProgressBar LevelProgressbar;

    public UIProgressBar MoneyProgressbar;

    public UIProgressBar GoldProgressbar;

    public UIProgressBar HappynessProgressbar;

    public UIProgressBar PopulationProgressbar;

    public UIProgressBar JobsProgressbar;

    public UIProgressBar PowerProgressbar;

    public UISprite HappynessSprite;

    public UISprite PowerSprite;

    public UIGridPivot Grid;

    public AchievementButton[] AchievementButtons;

    public UIWidget[] TutorialButtons;

    public GameObject QuitTutorialButton;

    public UIWidget AttentionArrow;

    public UIButton SaleIcon;

    public UILabel SaleLabel;

    public GameObject facebookButton;

    public GameObject timewarpButton;

    [SerializeField]
    private StarterPackageButton _starterPackageCashButton;

    [SerializeField]
    private StarterPackageButton _starterPackageDiamondButton;

    /// <summary>
    /// Remove_Rocks level at the last rock check. Starting at -1 makes the first call run the check
    /// for any non-negative level.
    /// </summary>
    private int _rockLevel = -1;

    /// <summary>
    /// Once this is false it stays false for the life of the view, because no code here sets it
    /// back to true.
    /// </summary>
    private bool _showRockAchievement = true;

    /// <summary>
    /// The achievement key must name a CIGEnums.AchievementType member, and AchievementButtons must
    /// hold a button for that type. The mark is shown while the achievement is not yet Shown.
    /// </summary>
    public void AchievementShown(AchievementDefinition achievement, bool animated)
    {
        this.GetButtonFor((CIGEnums.AchievementType)Enum.Parse(typeof(CIGEnums.AchievementType), achievement.Key)).SetMark(!achievement.Shown, animated);
    }

    private bool CanShowRockAchievement()
    {
        // The count runs again only after the Remove_Rocks level has changed since the last run,
        // and only while the button is still allowed.
        if (this._achievementManager.Remove_Rocks.Level != this._rockLevel && this._showRockAchievement)
        {
            int rocksLeft = 0;
            // Counts tiles that carry a CIGScenery which is not being demolished.
            foreach (GridTile tile in this._grid.Tiles)
            {
                CIGScenery scenery = tile.GetComponent<CIGScenery>();
                if (scenery == null || scenery.state == BuildingState.Demolishing)
                {
                    continue;
                }
                rocksLeft++;
            }
            // A Progress of 0 gives a factor of 0, so the threshold becomes -Value, which a count
            // cannot fall below while Value is non-negative.
            float inverseProgress = (this._achievementManager.Remove_Rocks.Progress != 0 ? 1f / this._achievementManager.Remove_Rocks.Progress : 0f);
            // The threshold is Value/Progress - Value. For example, Value 30 and Progress 0.6 give
            // 50 - 30 = 20, so 15 scenery tiles left (15 < 20) hides the rock button for good.
            if (rocksLeft < Mathf.RoundToInt(this._achievementManager.Remove_Rocks.Value * inverseProgress - this._achievementManager.Remove_Rocks.Value))
            {
                this._showRockAchievement = false;
            }
            this._rockLevel = this._achievementManager.Remove_Rocks.Level;
        }
        return this._showRockAchievement;
    }

    public override void Close()
    {
        base.Close();
    }

    /// <summary>
    /// Linear search over AchievementButtons. Returns null when no button has that type.
    /// </summary>
    private AchievementButton GetButtonFor(CIGEnums.AchievementType achievement)
    {
        for (int i = 0; i < this.AchievementButtons.Length; i++)
        {
            AchievementButton button = this.AchievementButtons[i];
            if (button.Achievement == achievement)
            {
                return button;
            }
        }
        return null;
    }

    public void HideArrow()
    {
        this.AttentionArrow.cachedGameObject.SetActive(false);
    }

    public void HideStarterPackageCashButton()
    {
        this._starterPackageCashButton.gameObject.SetActive(false);
    }

    public void HideStarterPackageDiamondButton()
    {
        this._starterPackageDiamondButton.gameObject.SetActive(false);
    }

    /// <summary>
    /// Reverses the tween only if it was played forward since the last hide, so repeated hide calls
    /// do nothing.
    /// </summary>
    public void HideTimedEventExclamation()
    {
        if (this._timedEventExclamationAnimationFinished)
        {
            this._timedEventExclamation.PlayReverse();
            this._timedEventExclamationAnimationFinished = false;
        }
    }

    /// <summary>
    /// Unlike the timed-event version, this reverses the tween on every call, whatever state it is
    /// in.
    /// </summary>
    public void HideVideoExclamation()
    {
        this._videoExclamation.PlayReverse();
    }

    public override void Open()
    {
        base.Open();
    }

    /// <summary>
    /// Both currency bar clicks open the same popup; only the tracked label differs between them.
    /// </summary>
    public void OnAddCurrencyClicked()
    {
        Singleton<Trackers>.Instance.Track(new TimedClick("Currency menu", "Cash currency bar"));
        (base.State as HUDState).OpenCurrencyPopup();
    }

    public void OnAddGoldClicked()
    {
        Singleton<Trackers>.Instance.Track(new TimedClick("Currency menu", "Gold currency bar"));
        (base.State as HUDState).OpenCurrencyPopup();
    }

    public void OnCityAdvisorClicked()
    {
        (base.State as HUDState).OpenCityAdvisorPopup();
    }

    public void OnDemolishClicked()
    {
        (base.State as HUDState).StartDestroying();
    }

    public void OnEyeClicked()
    {
        (base.State as HUDState).ToggleBuildingsHidden();
    }

    public void OnProgressBuildingsClicked()
    {
        (base.State as HUDState).OpenAchievementPopup(CIGEnums.AchievementType.Buildings);
    }

    public void OnProgressCitizensClicked()
    {
        (base.State as HUDState).OpenAchievementPopup(CIGEnums.AchievementType.Population);
    }

    public void OnProgressEmployeesClicked()
    {
        (base.State as HUDState).OpenAchievementPopup(CIGEnums.AchievementType.Employees);
    }

    public void OnProgressExpansionsClicked()
    {
        (base.State as HUDState).OpenAchievementPopup(CIGEnums.AchievementType.Expansions);
    }

    public void OnProgressGiftsClicked()
    {
        (base.State as HUDState).OpenAchievementPopup(CIGEnums.AchievementType.CitizenGifts);
    }

    public void OnProgressHappinessClicked()
    {
        (base.State as HUDState).OpenAchievementPopup(CIGEnums.AchievementType.CitizenSmiles);
    }

    public void OnProgressHoursPlayedClicked()
    {
        (base.State as HUDState).OpenAchievementPopup(CIGEnums.AchievementType.MinutesPlayed);
    }

    public void OnProgressRemoveRocksClicked()
    {
        (base.State as HUDState).OpenAchievementPopup(CIGEnums.AchievementType.Remove_Rocks);
    }

    public void OnProgressSpeedupsClicked()
    {
        (base.State as HUDState).OpenAchievementPopup(CIGEnums.AchievementType.Speedups);
    }

    public void OnProgressTimedEventClicked()
    {
        (base.State as HUDState).OpenTimedEventProgressPopup();
    }

    public void OnProgressUpgradesClicked()
    {
        (base.State as HUDState).OpenAchievementPopup(CIGEnums.AchievementType.Upgrades);
    }

    public void OnQuitTutorialClicked()
    {
        (base.State as HUDState).QuitTutorial();
    }

    public void OnRewardsClicked()
    {
        (base.State as HUDState).OpenRewardsPopup();
    }

    public void OnRoadsClicked()
    {
        (base.State as HUDState).OpenRoadSelectionPopup();
    }

    public void OnSaleClicked()
    {
        // The sale manager is consulted only to choose the tracking label; the sale popup opens
        // either way.
        if (IXBERO.Core.SingletonMonobehaviour<CIGSaleManager>.InstanceAs<CIGSaleManager>().CurrentSale.HasSale)
        {
            Singleton<Trackers>.Instance.Track(new TimedClick("Currency menu", "Market icon (sale)"));
        }
        else
        {
            Singleton<Trackers>.Instance.Track(new TimedClick("Currency menu", "Market icon"));
        }
        (base.State as HUDState).OpenSalePopup();
    }

    public void OnSettingsClicked()
    {
        (base.State as HUDState).OpenSettingsPopup();
    }

    public void OnShopClicked()
    {
        (base.State as HUDState).OpenShopPopup();
    }

    public void OnShowUpgradesClicked()
    {
        (base.State as HUDState).ToggleUpgradeLevelView();
    }

    public void OnSocialClicked()
    {
        (base.State as HUDState).OpenSocialPopup();
    }

    public void OnSpeedUpTimeClicked()
    {
        (base.State as HUDState).SpeedUpTime();
    }

    public void OnStartersPackageClicked()
    {
        (base.State as HUDState).OpenStartersPackagePopup();
    }

    public void OnVideoClicked()
    {
        (base.State as HUDState).AskToWatchVideo();
    }

    /// <summary>
    /// Maps a sale type to the icon's sprite name. Null or empty falls back to "market", "private"
    /// and "gold" share "sale_gold", and "expansions" clears the name. Any other type leaves the
    /// current sprite unchanged.
    /// </summary>
    public void SetSale(string type)
    {
        if (string.IsNullOrEmpty(type) || type == "market")
        {
            this.SaleIcon.normalSprite = "market";
            return;
        }
        if (type == "private")
        {
            this.SaleIcon.normalSprite = "sale_gold";
            return;
        }
        if (type == "cash")
        {
            this.SaleIcon.normalSprite = "sale_cash";
            return;
        }
        if (type == "gold")
        {
            this.SaleIcon.normalSprite = "sale_gold";
            return;
        }
        if (type == "expansions")
        {
            this.SaleIcon.normalSprite = string.Empty;
        }
    }

    public void SetTimedEventButtonSprite(UIAtlas atlas, string sprite)
    {
        this._timedEventButtonSprite.atlas = atlas;
        this._timedEventButton.normalSprite = sprite;
    }

    /// <summary>
    /// Toggles the sprite's object, not the button component that SetTimedEventButtonSprite also
    /// sets.
    /// </summary>
    public void SetTimedEventButtonVisibility(bool visible)
    {
        this._timedEventButtonSprite.gameObject.SetActive(visible);
    }

    public void SetTimewarpVisibility(bool visible)
    {
        this.timewarpButton.SetActive(visible);
    }

    public void SetTutorialButton(bool state)
    {
        this.QuitTutorialButton.SetActive(state);
    }

    public void SetVideoButtonVisibility(bool visible)
    {
        this._videoButton.SetActive(visible);
    }

    public void SetVideoTimerVisibility(bool visible)
    {
        this._videoTimerLabel.gameObject.SetActive(visible);
    }

    public void ShowArrowAboveButtonIndex(int index)
    {
        // An out-of-range index logs a warning and hides the arrow instead of throwing.
        if (index < 0 || index >= this.TutorialButtons.Length)
        {
            Debug.LogWarning(string.Format("ShowArrowAboveButtonIndex: incorrect index {0}", index));
            this.HideArrow();
            return;
        }
        this.AttentionArrow.cachedGameObject.SetActive(true);
        // Moves the arrow to the world position of the chosen tutorial button.
        this.AttentionArrow.cachedTransform.position = this.TutorialButtons[index].cachedTransform.position;
    }

    public void ShowStarterPackageCashButton(StoreProduct cashIAP)
    {
        // The button is activated before Init is called with the product and the currency key
        // "Cash".
        this._starterPackageCashButton.gameObject.SetActive(true);
        this._starterPackageCashButton.Init(cashIAP, "Cash");
    }

    public void ShowStarterPackageDiamondButton(StoreProduct diamondIAP)
    {
        this._starterPackageDiamondButton.gameObject.SetActive(true);
        this._starterPackageDiamondButton.Init(diamondIAP, "Gold");
    }

    public void ShowTimedEventExclamation()
    {
        // The object is activated before playing, so the tween runs on a visible object.
        this._timedEventExclamation.gameObject.SetActive(true);
        this._timedEventExclamation.PlayForward();
        this._timedEventExclamationAnimationFinished = true;
    }

    public void ShowVideoExclamation()
    {
        this._videoExclamation.gameObject.SetActive(true);
        this._videoExclamation.PlayForward();
    }

    public void UpdateAchievements(List<AchievementDefinition> sortedAchievements)
    {
        // shownCount counts the buttons shown so far. Only the first MAX_VISIBLE_ACHIEVEMENTS active
        // entries in sorted order are shown, and later ones are hidden.
        int shownCount = 0;
        int count = sortedAchievements.Count;
        for (int i = 0; i < count; i++)
        {
            CIGEnums.AchievementType achievementType = (CIGEnums.AchievementType)Enum.Parse(typeof(CIGEnums.AchievementType), sortedAchievements[i].Key);
            AchievementButton button = this.GetButtonFor(achievementType);
            if (button == null)
            {
                continue;
            }
            // The name carries the sorted position offset by 3, so the entry at index 2 of type
            // Speedups is named "5Speedups".
            button.LocalGO.name = string.Concat(i + 3, button.Achievement);
            // An achievement shows only if it is active and fewer than MAX_VISIBLE_ACHIEVEMENTS
            // buttons have been shown so far.
            bool isActive = sortedAchievements[i].IsActive && shownCount < MAX_VISIBLE_ACHIEVEMENTS;
            // The rock check runs only for a button that would otherwise show. A hidden rock
            // button does not use up one of the slots.
            if (isActive && achievementType == CIGEnums.AchievementType.Remove_Rocks && !this.CanShowRockAchievement())
            {
                isActive = false;
            }
            button.LocalGO.SetActive(isActive);
            if (isActive)
            {
                shownCount++;
            }
        }
        // The HUD is activated for the grid reposition and then returned to its previous active
        // state, so a hidden HUD still gets its layout without becoming visible.
        bool wasActive = base.gameObject.activeSelf;
        if (!wasActive)
        {
            base.gameObject.SetActive(true);
        }
        this.Grid.repositionNow = true;
        this.Grid.Reposition();
        base.gameObject.SetActive(wasActive);
    }

    public void UpdateBalance(CIGGameState state)
    {
        this.MoneyLabel.text = Formatter.GameCurrency(state.Balance.GetValue("Cash"), 0);
        this.GoldLabel.text = Formatter.GameCurrency(state.Balance.GetValue("Gold"), 0);
        // Level progress is refreshed here as well, because it reads XP from the same balance.
        this.UpdateLevelProgress(state);
    }

    public void UpdateEmployees(float progress, int employees, int jobs)
    {
        this.JobsLabel.text = string.Format("{0}/{1}", employees, jobs);
        this.JobsProgressbar.value = progress;
    }

    /// <summary>
    /// The bar value comes from happiness/housing, floored at 0. Zero housing gives 0 with the ok
    /// smiley. Below 0.75 shows sad, up to 1 shows ok, and above 1 shows happy. For example, 60/100
    /// gives 0.6 and sad, while 120/100 gives 1.2 and happy, with 1.2 passed to the label and bar
    /// as is.
    /// </summary>
    public void UpdateHappiness(float progress, int happiness, int housing)
    {
        string smileySprite;
        if (housing == 0)
        {
            progress = 0f;
            smileySprite = "smiley_ok";
        }
        else
        {
            progress = Mathf.Max(0f, (float)happiness / housing);
            if (progress < 0.75f)
            {
                smileySprite = "smiley_sad";
            }
            else if (progress <= 1f)
            {
                smileySprite = "smiley_ok";
            }
            else
            {
                smileySprite = "smiley_happy";
            }
        }
        this.HappynessLabel.text = Formatter.Percentage(progress);
        this.HappynessSprite.spriteName = smileySprite;
        this.HappynessProgressbar.value = progress;
    }

    public void UpdateLevel(CIGGameState state)
    {
        this.LevelLabel.text = Formatter.Integer(state.Level);
        this.UpdateLevelProgress(state);
    }

    /// <summary>
    /// Shows XP progress between the current level's start and end XP. Below max level, both bounds
    /// come from Levels at Level-1 and Level. At max level, the lower bound comes from the table if
    /// that index exists, and otherwise from the generated value. The upper bound is always the
    /// generated value.
    /// </summary>
    public void UpdateLevelProgress(CIGGameState state)
    {
        float xp = (float)state.Balance.GetValue("XP");
        float previousGeneratedLevelXP = state.PreviousGeneratedLevelXP;
        float currentGeneratedLevelXP = state.CurrentGeneratedLevelXP;
        if (!state.ReachedMaxLevel)
        {
            previousGeneratedLevelXP = state.Levels[state.Level - 1].XP;
            currentGeneratedLevelXP = state.Levels[state.Level].XP;
        }
        else
        {
            if (state.Level - 1 < state.Levels.Length)
            {
                previousGeneratedLevelXP = state.Levels[state.Level - 1].XP;
            }
            else
            {
                previousGeneratedLevelXP = state.PreviousGeneratedLevelXP;
            }
            currentGeneratedLevelXP = state.CurrentGeneratedLevelXP;
        }
        // For example, bounds of 100 and 300 with 250 XP give (250-100)/200 = 0.75. Equal bounds
        // give 0 instead of dividing by zero, and the result is clamped to the range 0 to 1.
        float progress = (currentGeneratedLevelXP != previousGeneratedLevelXP ? (xp - previousGeneratedLevelXP) / (currentGeneratedLevelXP - previousGeneratedLevelXP) : 0f);
        if (progress < 0f)
        {
            progress = 0f;
        }
        else if (progress > 1f)
        {
            progress = 1f;
        }
        this.LevelProgressLabel.text = Formatter.Percentage(progress);
        this.LevelProgressbar.value = progress;
    }

    public void UpdatePopulation(float progress, int population, int housing)
    {
        this.PopulationLabel.text = string.Format("{0}/{1}", population, housing);
        this.PopulationProgressbar.value = progress;
    }

    public void UpdatePower(float progress, string percentage)
    {
        this.PowerLabel.text = percentage;
        this.PowerProgressbar.value = progress;
        // The power icon switches to the needed icon whenever progress is below 1.
        this.PowerSprite.spriteName = (progress < 1f ? "icon_power_needed" : "power");
    }

    public void UpdateSaleExpiration(string timeleft)
    {
        // An empty or null time hides the label. SetActive is only called when the label's state
        // would actually change.
        if (string.IsNullOrEmpty(timeleft))
        {
            if (this.SaleLabel.cachedGameObject.activeSelf)
            {
                this.SaleLabel.cachedGameObject.SetActive(false);
            }
            return;
        }
        if (!this.SaleLabel.cachedGameObject.activeInHierarchy)
        {
            this.SaleLabel.cachedGameObject.SetActive(true);
        }
        this.SaleLabel.text = timeleft;
    }

    public void UpdateTimedEventTimer(string newTime)
    {
        this._timedEventTimerLabel.text = newTime;
    }

    public void UpdateVideoTimer(string newTime)
    {
        this._videoTimerLabel.text = newTime;
    }
}
