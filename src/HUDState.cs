/*
 * Drives the in-game HUD as a state of the game's state machine. Init finds the /Island object,
 * subscribes to achievement, game-state, sale, time-boost, timewarp and timed-event events, and
 * forwards each change to the HUDView. The public Open*, toggle and show/hide methods request
 * popups from PopupManager, switch to the confirm state or call into the island. Enter and Leave
 * control whether popups may open, and they hide tagged objects while HUDConfirmState sits on top,
 * restoring them on the next Enter. OnUpdate refreshes the sale countdown every frame, two
 * coroutines poll the boost and event timers, and OnDestroy removes the subscriptions.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;

using IXBERO.Core;
using IXBEROEngine;
using IXBEROEngine.Tracking;

public class HUDState : State
{
    private IsometricIsland island;
    private CityIsland cityIsland;
    private AchievementManager achievements;
    private PopupManager manager;
    private CIGTutorialManager tutorial;
    /// <summary>
    /// DateTime.MaxValue means there is no sale countdown, and OnUpdate then shows an empty string.
    /// OnSaleChanged overwrites it with the Expiration of each new sale.
    /// </summary>
    private DateTime saleExpiration = DateTime.MaxValue;
    /// <summary>
    /// Objects tagged HUDConfirmOverlap that Leave deactivated when switching to HUDConfirmState.
    /// It is non-null only until the next Enter reactivates them.
    /// </summary>
    private GameObject[] inactiveGameObjects;

    public virtual void Start()
    {
        // Enter and Leave dereference this reference, so they rely on Start having run first.
        this.manager = SingletonMonobehaviour<PopupManager>.Instance;
    }

    public override void Init()
    {
        base.Init();

        // Each lookup below logs an error and returns early. A missing object or component
        // therefore skips the rest of Init, including every event subscription.
        var island = GameObject.Find("/Island");
        if (island == null) {
            Debug.LogError("/Island not found");
            return;
        }

        cityIsland = island.GetComponent<CityIsland>();
        if (cityIsland == null) {
            Debug.LogErrorFormat("{0} has no CityIsland", island.name);
            return;
        }

        this.island = island.GetComponent<IsometricIsland>();
        if (this.island == null) {
            Debug.LogErrorFormat("{0} has no IsometricIsland", island.name);
            return;
        }
        this.achievements = island.GetComponent<AchievementManager>();

        // Every achievement starts out marked with false. AchievementShownChanged later passes
        // true for a single achievement.
        var nAchievements = this.achievements.Achievements.Count;
        for (var i = 0; i < nAchievements; i++) {
            ((HUDView)View).AchievementShown(this.achievements.Achievements[i], false);
        }

        this.achievements.AchievementOrderChanged += this.AchievementOrderChanged;
        this.achievements.AchievementShownChanged += this.AchievementShownChanged;
        this.achievements.AchievementsActiveChanged += this.AchievementsActiveChanged;
        this.island.gameState.ValueChanged += this.GameStateValueChanged;
        // Called once directly so the view gets the current sorted list without waiting for the
        // first order-change event.
        this.AchievementOrderChanged();

        var saleManager = island.GetComponent<CIGSaleManager>();
        if (saleManager != null)
        {
            saleManager.SaleChanged += this.OnSaleChanged;
            // Syncs to the current sale at once. Null stands in for the old sale, which
            // OnSaleChanged never reads.
            OnSaleChanged(null, saleManager.CurrentSale);
        }

        this.tutorial = this.island.GetComponent<CIGTutorialManager>();

        SingletonMonobehaviour<CIGTimeBoostManager>.Instance.BoostStart += OnTimeBoostStart;
        SingletonMonobehaviour<CIGTimeBoostManager>.Instance.BoostEnd += OnTimeBoostEnd;
        SingletonMonobehaviour<CIGTimeBoostManager>.Instance.BoostIncreaseAvailable += OnBoostIncreaseAvailable;
        // The boost manager follows the same pattern: subscribe, then push the current
        // availability and active state so the view matches before any event fires.
        OnBoostIncreaseAvailable(SingletonMonobehaviour<CIGTimeBoostManager>.Instance.BoostIncreaseIsAvailable);

        if (SingletonMonobehaviour<CIGTimeBoostManager>.Instance.BoostIsActive)
        {
            // A boost already running hides the timewarp button and starts the countdown
            // coroutine, just as a BoostStart event would.
            OnTimeBoostStart();
        }
        else
        {
            ((HUDView)View).SetVideoTimerVisibility(false);
        }

        this.cityIsland.TimewarpStart += OnTimewarpStart;
        this.cityIsland.TimewarpEnd += OnTimewarpEnd;

        ((HUDView)View).SetTimedEventButtonVisibility(SingletonMonobehaviour<TimedEventManager>.Instance.EventIsActive);

        if (SingletonMonobehaviour<TimedEventManager>.Instance.EventIsActive)
        {
            // The timer coroutine and the reward listener are set up only when an event is active
            // at Init time. An event that becomes active later gets neither from this code.
            StartCoroutine(TimedEventTimerUpdate());
            ((HUDView)View).SetTimedEventButtonSprite(SingletonMonobehaviour<TimedEventManager>.Instance.ActiveEvent.UIAtlas,
                SingletonMonobehaviour<TimedEventManager>.Instance.ActiveEvent.ButtonSprite);
            SingletonMonobehaviour<TimedEventCollectableItemManager>.Instance.RewardUnlocked += OnNewTimedEventRewardAvailable;
        }
    }

    private void OnSaleChanged(CIGSaleManager.Sale oldSale, CIGSaleManager.Sale newSale)
    {
        var hudView = (HUDView)View;
        // Checks run in priority order. A private sale, or one with both gold and cash, shows as
        // private; then gold, cash and expansions follow. For example, Gold true and Cash false
        // gives "gold". A sale with HasSale but none of these flags leaves the label unchanged.
        if (!newSale.HasSale)
        {
            hudView.SetSale(string.Empty);
        }
        else if (newSale.Private || (newSale.Gold && newSale.Cash))
        {
            hudView.SetSale("private");
        }
        else if (newSale.Gold)
        {
            hudView.SetSale("gold");
        }
        else if (newSale.Cash)
        {
            hudView.SetSale("cash");
        }
        else if (newSale.Expansions)
        {
            hudView.SetSale("expansions");
        }

        // Stored for every sale, including one without HasSale. OnUpdate shows a countdown
        // whenever this is not DateTime.MaxValue.
        this.saleExpiration = newSale.Expiration;
    }

    /// <summary>
    /// Removes the subscriptions made in Init. Each removal sits behind a null or IsAvailable
    /// check, because Init may have returned before subscribing.
    /// </summary>
    private void OnDestroy()
    {
        if (this.achievements != null)
        {
            this.achievements.AchievementOrderChanged -= this.AchievementOrderChanged;
            this.achievements.AchievementShownChanged -= this.AchievementShownChanged;
            this.achievements.AchievementsActiveChanged -= this.AchievementsActiveChanged;
        }

        if (this.island != null)
        {
            this.island.gameState.ValueChanged -= this.GameStateValueChanged;
            var saleManager = this.island.GetComponent<CIGSaleManager>();
            if (saleManager != null)
            {
                saleManager.SaleChanged -= this.OnSaleChanged;
            }
        }

        if (SingletonMonobehaviour<CIGTimeBoostManager>.IsAvailable)
        {
            SingletonMonobehaviour<CIGTimeBoostManager>.Instance.BoostStart -= OnTimeBoostStart;
            SingletonMonobehaviour<CIGTimeBoostManager>.Instance.BoostEnd -= OnTimeBoostEnd;
            SingletonMonobehaviour<CIGTimeBoostManager>.Instance.BoostIncreaseAvailable -= OnBoostIncreaseAvailable;
        }

        if (SingletonMonobehaviour<TimedEventCollectableItemManager>.IsAvailable)
        {
            // RewardUnlocked is added only when an event was active at Init. Removing a handler
            // that was never added does nothing in C#.
            SingletonMonobehaviour<TimedEventCollectableItemManager>.Instance.RewardUnlocked -= OnNewTimedEventRewardAvailable;
        }

        if (this.cityIsland != null)
        {
            this.cityIsland.TimewarpStart -= OnTimewarpStart;
            this.cityIsland.TimewarpEnd -= OnTimewarpEnd;
        }
    }

    public override void Enter(State oldState, bool openView)
    {
        base.Enter(oldState, openView);

        // Popups are allowed only while the HUD is the current state; Leave turns this off again.
        this.manager.PopupsMayOpen = true;

        this.HideArrow();

        // restore hud which might be disabled if quitting confirm state into hud state and not closing and opening it via input manager
        if (this.inactiveGameObjects != null)
        {
            var n = this.inactiveGameObjects.Length;
            for (var i = 0; i < n; i++)
            {
                this.inactiveGameObjects[i].SetActive(true);
            }
            this.inactiveGameObjects = null;
        }

        if (openView)
        {
            // Counters are refreshed only when openView is true.
            this.UpdateAll();
        }

        ((HUDView)View).SetTutorialButton(!tutorial.IsFinished);
        // Invoke finds the method by its name string, so renaming CheckOverlappingButtons breaks
        // this call without a compile error. The check runs 0.3 seconds later rather than in the
        // same frame.
        Invoke("CheckOverlappingButtons", 0.3f);
    }

    public override void Leave(State newState, bool closeView)
    {
        this.manager.PopupsMayOpen = false;
        base.Leave(newState, false); // never close view because of confirm state (which is pushed and appears above hud)

        this.HideArrow();

        // Only a switch to HUDConfirmState hides the tagged objects, and the next Enter
        // reactivates them. FindGameObjectsWithTag returns active objects only, so the stored
        // array holds exactly the objects switched off here.
        var gameObjectsToDisableDuringConfirmState = newState is HUDConfirmState;
        if (gameObjectsToDisableDuringConfirmState)
        {
            inactiveGameObjects = GameObject.FindGameObjectsWithTag("HUDConfirmOverlap");
            foreach (var gameObject in inactiveGameObjects)
            {
                gameObject.SetActive(false);
            }
        }
    }

    protected override void OnUpdate()
    {
        base.OnUpdate();

        if (this.saleExpiration != DateTime.MaxValue)
        {
            // Turns negative once the expiration has passed, and the value goes to TimeLeftString
            // as it is. For example, an expiration 90 seconds ahead gives 90.
            var timeLeft = this.saleExpiration.Subtract(DateTime.UtcNow).TotalSeconds;
            var timeLeftString = Extensions.TimeLeftString(timeLeft);
            ((HUDView)this.View).UpdateSaleExpiration(timeLeftString);
        }
        else
        {
            ((HUDView)this.View).UpdateSaleExpiration(string.Empty);
        }

        // Pressing Escape during any update of this state quits the application at once, without
        // confirmation.
        if(Input.GetKeyDown(KeyCode.Escape))
        {
            Application.Quit();
        }
    }

    /// <summary>
    /// Re-runs UpdateAll so the counters are redrawn after a language change. The language argument
    /// itself is not read.
    /// </summary>
    public void UpdateLanguage(Language language)
    {
        this.UpdateAll();
    }

    public void UpdateAll()
    {
        // Each call passes only a key with null values. GameStateValueChanged reads the numbers
        // from gameState, so the old and new values never matter. Housing and Jobs are not sent,
        // but the Happiness, Population and Employees calls already redraw the bars that show
        // them.
        this.GameStateValueChanged("Level", null, null);
        this.GameStateValueChanged("Balance", null, null);
        this.GameStateValueChanged("Happiness", null, null);
        this.GameStateValueChanged("Population", null, null);
        this.GameStateValueChanged("Employees", null, null);
        this.GameStateValueChanged("Power", null, null);
    }

    public void AskToWatchVideo()
    {
        var timeBoostManager = SingletonMonobehaviour<CIGTimeBoostManager>.Instance;
        timeBoostManager.AskPlayerToWatchVideo();
    }

    public void OpenCurrencyPopup()
    {
        // Once PopupManager opens the shop, the callback receives its state and selects the
        // currencies tab.
        SingletonMonobehaviour<PopupManager>.Instance.RequestFirstPopup<ShopPopupState>(
            (state) =>
            {
                var shopState = (ShopPopupState)state;
                shopState.OpenShop(CIGEnums.ShopType.shop_currencies);
            });
    }

    public void OpenRewardsPopup()
    {
        SingletonMonobehaviour<PopupManager>.Instance.RequestFirstPopup<AchievementsListPopupState>();
    }

    public void OpenConfirmView()
    {
        // HUDConfirmState is the state Leave checks for when it hides the overlapping tagged
        // objects.
        _fsm.SwitchState<HUDConfirmState>();
    }

    public void OpenShopPopup()
    {
        SingletonMonobehaviour<PopupManager>.Instance.RequestFirstPopup<ShopPopupState>(
            (state) =>
            {
                // The tutorial step picks the first tab: BuildFarm opens commercial, BuildHouse
                // opens residential and BuildPark opens decorations. Any other step, or no
                // tutorial component, leaves the shop on its default tab.
                var tutorial = GameObject.Find("/Island").GetComponent<CIGTutorialManager>();
                if (tutorial != null)
                {
                    if (tutorial.state == CIGTutorialState.BuildFarm)
                    {
                        var shopState = (ShopPopupState)state;
                        shopState.OpenShop(CIGEnums.ShopType.shop_commercial);
                    }
                    else if (tutorial.state == CIGTutorialState.BuildHouse)
                    {
                        var shopState = (ShopPopupState)state;
                        shopState.OpenShop(CIGEnums.ShopType.shop_residential);
                    }
                    else if (tutorial.state == CIGTutorialState.BuildPark)
                    {
                        var shopState = (ShopPopupState)state;
                        shopState.OpenShop(CIGEnums.ShopType.shop_decorations);
                    }
                }
            });
    }

    public void OpenSocialPopup()
    {
        if (this.island != null)
        {
            var gameState = this.island.gameState;
            if (gameState != null)
            {
                // The flag is set before the popup request. If the island or its gameState is
                // null, only the flag is skipped.
                gameState.SetValue("socialPopupOpened", true);
            }
        }

        if (SingletonMonobehaviour<PopupManager>.Instance != null)
        {
            SingletonMonobehaviour<PopupManager>.Instance.RequestFirstPopup<SocialPopupState>();
        }
    }

    public void SpeedUpTime()
    {
        var gameState = this.island.gameState;
        // The click is recorded even while a speedup is active. The popup opens and is tracked as
        // a "Timewarp" screen view only when no speedup is running.
        gameState.SetValue("timewarpClicked", true);

        if (!this.cityIsland.IsTimeSpeedupActive)
        {
            SingletonMonobehaviour<PopupManager>.Instance.RequestFirstPopup<SpeedupPopupState>(
                (state) =>
                {
                    IXBEROEngine.Singleton<Trackers>.Instance.Track(new ScreenView("Timewarp"));
                });
        }
    }

    public void OpenAchievementPopup(CIGEnums.AchievementType achievement)
    {
        SingletonMonobehaviour<PopupManager>.Instance.RequestFirstPopup<AchievementPopupState>((state) =>
        {
            var achievementState = (AchievementPopupState)state;
            achievementState.Achievement = achievement;
        });
    }

    public void OpenRoadSelectionPopup()
    {
        // No popup opens here. The road prefab is read from the RoadSelectionPopupState instance
        // and road building starts on the island. The is check also fails on null, which skips the
        // call.
        var popup = _fsm.GetState<RoadSelectionPopupState>();
        if (popup is RoadSelectionPopupState)
        {
            var roadSelectionState = (RoadSelectionPopupState)popup;
            var prefab = roadSelectionState.roadPrefab;
            cityIsland.StartBuildingRoad(prefab);
        }
    }

    public void OpenSettingsPopup()
    {
        SingletonMonobehaviour<PopupManager>.Instance.RequestFirstPopup<SettingsPopupState>();
    }

    public void OpenCityAdvisorPopup()
    {
        var gameState = this.island.gameState;
        gameState.SetValue("cityAdvisorOpened", true);

        SingletonMonobehaviour<CIGCityAdvisor>.Instance.Show();
    }

    public void OpenStartersPackagePopup()
    {
        SingletonMonobehaviour<PopupManager>.Instance.RequestFirstPopup<StartersPackagePopupState>();
    }

    public void OpenTimedEventProgressPopup()
    {
        // Opening the progress popup also clears the exclamation that
        // OnNewTimedEventRewardAvailable shows.
        SingletonMonobehaviour<PopupManager>.Instance.RequestPopup<TimedEventProgressPopupState>();
        ((HUDView)View).HideTimedEventExclamation();
    }

    public void ToggleBuildingsHidden()
    {
        this.island.builder.tilesHidden = !this.island.builder.tilesHidden;
    }

    public void ToggleUpgradeLevelView()
    {
        // Reads the current global flag on UpgradableBuilding and sets its inverse, passing the
        // island grid along.
        UpgradableBuilding.SetLevelIconsHidden(!UpgradableBuilding.LevelIconsHidden, this.island.grid);
    }
    
    public void ShowStarterPackageDiamondButton(StoreProduct diamondIAP)
    {
        ((HUDView)View).ShowStarterPackageDiamondButton(diamondIAP);
    }

    public void ShowStarterPackageCashButton(StoreProduct cashIAP)
    {
        ((HUDView)View).ShowStarterPackageCashButton(cashIAP);
    }

    public void HideStarterPackageDiamondButton()
    {
        ((HUDView)View).HideStarterPackageDiamondButton();
    }

    public void HideStarterPackageCashButton()
    {
        ((HUDView)View).HideStarterPackageCashButton();
    }

    public void StartDestroying()
    {
        if (this.cityIsland != null)
        {
            this.cityIsland.StartDestroying();
        }
        else
        {
            UnityEngine.Debug.LogWarning("Have no CityIsland");
        }
    }

    private void GameStateValueChanged(string key, object oldValue, object newValue)
    {
        var gameState = this.island.gameState;
        var hudView = (HUDView)View;

        var population = gameState.Population;
        var housing = gameState.Housing;
        var employees = gameState.Employees;
        var jobs = gameState.Jobs;
        var happiness = gameState.Happiness;
        // All three bars share one scale: the largest of housing, jobs and happiness. For example,
        // housing 100, jobs 50 and happiness 80 give max 100, so happiness shows 0.8, population
        // 60 shows 0.6 and employees 40 shows 0.4.
        var max = Mathf.Max(Mathf.Max(housing, jobs), happiness);

        if (key.Equals("Level"))
        {
            hudView.UpdateLevel(gameState);
        }

        if (key.Equals("Balance"))
        {
            hudView.UpdateBalance(gameState);
        }

        // A Housing change redraws both happiness and population, because both show housing as
        // their second figure.
        if (key.Equals("Happiness") || key.Equals("Housing"))
        {
            // The max == 0 guard gives 0 instead of dividing by zero when housing, jobs and
            // happiness are all 0.
            var frac = Mathf.Min(1f, (max == 0) ? 0f : (float)happiness / max);
            hudView.UpdateHappiness(frac, happiness, housing);
        }

        if (key.Equals("Population") || key.Equals("Housing"))
        {
            // Population and employees are not clamped, so a value above max gives a fraction over
            // 1. For example, population 120 with max 100 gives 1.2.
            var frac = (max == 0) ? 0f : (float)population / max;
            hudView.UpdatePopulation(frac, population, housing);
        }

        // Jobs is the capacity shown next to employees, so a change to either redraws this bar.
        if (key.Equals("Employees") || key.Equals("Jobs"))
        {
            var frac = (max == 0) ? 0f : (float)employees / max;
            hudView.UpdateEmployees(frac, employees, jobs);
        }
    }

    /// <summary>
    /// Order changes and active-set changes both redraw the whole list from SortedAchievements.
    /// </summary>
    private void AchievementOrderChanged()
    {
        ((HUDView)this.View).UpdateAchievements(this.achievements.SortedAchievements);
    }

    private void AchievementShownChanged(AchievementDefinition achievement)
    {
        ((HUDView)this.View).AchievementShown(achievement, true);
    }

    private void AchievementsActiveChanged(IEnumerable<AchievementDefinition> changedAchievements)
    {
        ((HUDView)this.View).UpdateAchievements(this.achievements.SortedAchievements);
    }

    public void ShowArrowAboveButtonIndex(int index)
    {
        ((HUDView)View).ShowArrowAboveButtonIndex(index);
    }

    public void HideArrow()
    {
        ((HUDView)View).HideArrow();
    }

    public void OpenSalePopup()
    {
        SingletonMonobehaviour<PopupManager>.Instance.OpenShopMenu(CIGEnums.ShopType.shop_currencies);
    }

    public void QuitTutorial()
    {
        SingletonMonobehaviour<PopupManager>.Instance.ShowOkCancelPopup("option_demolish",
                                                                        Localization.Get("quit_tutorial"),
                                                                        Localization.Get("tutorial_quit_confirm"),
                                                                        () =>
                                                                        {
                                                                            // The confirm callback may run after this object is
                                                                            // destroyed, and Unity's overloaded null check on
                                                                            // this catches that. View changes happen only while
                                                                            // the HUD is still the active state.
                                                                            if (this != null && tutorial != null)
                                                                            {
                                                                                tutorial.QuitTutorial();
                                                                                if (this._isInState)
                                                                                {
                                                                                    HideArrow();
                                                                                    ((HUDView)View).SetTutorialButton(false);
                                                                                }
                                                                            }
                                                                        },
                                                                        null );
    }

    private void CheckOverlappingButtons()
    {
        var hud = View as HUDView;

        // Compares world-space bounds. On overlap, the sale icon moves down by 1.25 times the
        // local height of the progress bar's collider, so a size.y of 0.4 moves it 0.5 units. The
        // move is never undone, and a later Enter moves it again only if the two still overlap.
        var saleCollider = hud.SaleIcon.GetComponentInChildren<BoxCollider>();
        var goldProgressBarCollider = hud.GoldProgressbar.GetComponentInChildren<BoxCollider>();

        if (saleCollider.bounds.Intersects(goldProgressBarCollider.bounds))
        {
            // move it downwards
            var lp = hud.SaleIcon.gameObject.transform.localPosition;
            lp.y -= 1.25f * goldProgressBarCollider.size.y;
            hud.SaleIcon.gameObject.transform.localPosition = lp;
        }
    }

    private void OnTimeBoostStart()
    {
        ((HUDView)View).SetTimewarpVisibility(false);
        // Each BoostStart starts a new VideoTimerUpdate coroutine, which ends on its own once
        // BoostTime is no longer above 0.
        StartCoroutine(VideoTimerUpdate());
    }

    private void OnTimeBoostEnd()
    {
        ((HUDView)View).SetTimewarpVisibility(true);
    }

    private IEnumerator VideoTimerUpdate()
    {
        ((HUDView)View).SetVideoTimerVisibility(true);

        // Polls every frame. BoostTime is cast to int for display, so 59.7 shows as 59. The timer
        // hides once BoostTime is no longer above 0.
        while (SingletonMonobehaviour<CIGTimeBoostManager>.Instance.BoostTime > 0)
        {
            ((HUDView)View).UpdateVideoTimer(Formatter.FormatTimeLeft((int)SingletonMonobehaviour<CIGTimeBoostManager>.Instance.BoostTime));
            yield return null;
        }

        ((HUDView)View).SetVideoTimerVisibility(false);
    }

    private void OnTimewarpStart()
    {
        ((HUDView)View).SetVideoButtonVisibility(false);
    }

    private void OnTimewarpEnd()
    {
        ((HUDView)View).SetVideoButtonVisibility(true);
    }

    /// <summary>
    /// Sets the video exclamation straight from the flag, both for events and once from Init.
    /// </summary>
    private void OnBoostIncreaseAvailable(bool available)
    {
        if (available)
        {
            ((HUDView)View).ShowVideoExclamation();
        }
        else
        {
            ((HUDView)View).HideVideoExclamation();
        }
    }

    private void OnNewTimedEventRewardAvailable()
    {
        ((HUDView)View).ShowTimedEventExclamation();
    }

    private IEnumerator TimedEventTimerUpdate()
    {
        var eventManager = SingletonMonobehaviour<TimedEventManager>.Instance;
        // Runs every frame while the event is active, counting the seconds left against local
        // DateTime.Now. The int cast turns 10.9 seconds into 10. After the loop the timer shows 0.
        while (eventManager.EventIsActiveAtThisMoment)
        {
            var seconds = (int)(eventManager.ActiveEvent.EndTime - DateTime.Now).TotalSeconds;
            ((HUDView)View).UpdateTimedEventTimer(Formatter.RemainingTimeShort(seconds));
            yield return null;
        }
        ((HUDView)View).UpdateTimedEventTimer(Formatter.RemainingTimeShort(0));
    }
}
