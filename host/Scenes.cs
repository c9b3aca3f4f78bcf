using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using IXBERO.Promo;
using IXBERO.Scheduling;
using IXBEROEngine;
using UnityEngine;

namespace Host
{
    // The three scenes, built in code as Unity would load them, with the values an inspector would set.
    public static class Scenes
    {
        public const float SplashLength = 2f;

        public static void Register()
        {
            // Each scene says when it loads, as the screen would show it.
            foreach (var (name, build) in new (string, Action)[] { ("Splash", BuildSplash), ("LoadingScreen", BuildLoadingScreen), ("Game", BuildGame) })
                EngineRuntime.RegisterScene(name, () => { Console.WriteLine("scene " + name); build(); });
        }

        static void BuildSplash()
        {
            Prefab.Make("Splash", null, typeof(SplashSparkling), typeof(SplashAnimation));
        }

        static void BuildLoadingScreen()
        {
            Prefab.Make("LoadingScreen", null, typeof(CIGLoadingScreen));
        }

        static Sprite Blank(string name)
        {
            var sprite = Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), new Vector2(0.5f, 0.5f));
            sprite.name = name;
            return sprite;
        }

        public static void BuildGame()
        {
            // Everything is built under inactive roots and switched on at the end, so Awake sees the inspector values.
            var roots = new List<GameObject>();
            GameObject Root(string name, params Type[] components)
            {
                var go = new GameObject(name);
                go.SetActive(false);
                foreach (var c in components) Prefab.Fill(go.AddComponent(c));
                roots.Add(go);
                return go;
            }

            Root("Scheduler", typeof(Scheduler));
            Root("FPSLimiter", typeof(FPSLimiter));
            Root("AudioManager", typeof(AudioManager));
            Root("IconManager", typeof(IconManager));
            Root("CIGWebService", typeof(CIGWebService));
            Root("CIGVariables", typeof(CIGVariables));
            Root("CIGTimeBoostManager", typeof(CIGTimeBoostManager));
            Root("CIGCityAdvisor", typeof(CIGCityAdvisor));
            Root("SparkSocGamesPopupScheduler", typeof(SparkSocGamesPopupScheduler));
            Root("CIGSessionRestarter", typeof(CIGSessionRestarter));
            Root("CIGPurchaseVerificationManager", typeof(CIGPurchaseVerificationManager));
            Prefab.Set(Root("RequestRatingTriggerer", typeof(RequestRatingTriggerer)).GetComponent<RequestRatingTriggerer>(), "invokeInterval", 120);

            var buildings = BuildBuildings();
            var island = BuildIsland(Root("Island"), buildings);
            BuildTimedEvents(Root, island, buildings);
            BuildUI(Root, island.gameObject);

            foreach (var root in roots) root.SetActive(true);
            CIGStorageFix.DiskFullListener.Subscribe();
        }

        static GameObject Building<T>(string name, Action<T> set) where T : CIGBuilding
        {
            var go = Prefab.Make(name, Prefab.Assets, typeof(SpriteRenderer));
            go.GetComponent<SpriteRenderer>().sprite = Blank(name);
            var building = go.AddComponent<T>();
            building.nameKey = name;
            (building.levelIcon = Prefab.Make("levelIcon", go.transform, typeof(SpriteRenderer))).SetActive(false);
            set(building);
            return go;
        }

        static List<GameObject> BuildBuildings()
        {
            return new List<GameObject>
            {
                Building<CIGResidentialBuilding>("house", b => { b.cashCost = 500; b.constructionTime = 10; b.maxPeople = 10; }),
                Building<CIGResidentialBuilding>("apartment", b => { b.cashCost = 4000; b.unlockLevel = 3; b.constructionTime = 60; b.maxPeople = 40; }),
                Building<CIGCommercialBuilding>("farm", b => { b.cashCost = 1000; b.constructionTime = 20; b.jobs = 5; b.profit = 100; }),
                Building<CIGCommercialBuilding>("bakery", b => { b.goldCost = 5; b.unlockLevel = 2; b.constructionTime = 30; b.jobs = 8; b.profit = 300; }),
                Building<CIGCommunityBuilding>("school", b => { b.cashCost = 3000; b.unlockLevel = 2; b.constructionTime = 60; b.baseHappinessValue = 20; }),
                Building<CIGDecoration>("park", b => { b.cashCost = 300; b.constructionTime = 5; b.baseHappinessValue = 5; b.checkForRoad = false; }),
                Building<CIGDecoration>("christmas_tree", b => { b.unlockLevel = 99; b.constructionTime = 5; b.baseHappinessValue = 30; b.checkForRoad = false; }),
                Building<CIGTradingCenter>("trading_center", b => { b.cashCost = 8000; b.unlockLevel = 5; b.constructionTime = 120; }),
                Building<CIGCurrencyExchangeOffice>("exchange_office", b =>
                {
                    b.cashCost = 2000; b.constructionTime = 30;
                    b.deals = new[]
                    {
                        new CIGCurrencyExchangeOffice.ExchangeDeal(5, 10000),
                        new CIGCurrencyExchangeOffice.ExchangeDeal(10, 22000),
                        new CIGCurrencyExchangeOffice.ExchangeDeal(25, 60000),
                    };
                }),
            }.Concat(new[] { "road", "walkway", "river", "rail" }.Select(n => Prefab.Make(n, Prefab.Assets, typeof(SpriteRenderer), typeof(CIGRoad)))).ToList();
        }

        static CityIsland BuildIsland(GameObject go, List<GameObject> buildings)
        {
            var grid = go.AddComponent<IXBEROEngine.Grid>();
            grid.width = 12;
            grid.height = 12;
            var island = go.AddComponent<CityIsland>();
            island.grid = grid;
            island.islandCamera = Prefab.Make("IslandCamera", go.transform, typeof(Camera)).GetComponent<Camera>();
            var state = go.AddComponent<CIGGameState>();
            state.Levels = Enumerable.Range(0, 20).Select(i => new CIGGameState.LevelEntry(i == 0 ? 0 : 50L * i * (i + 1),
                i % 2 == 0 ? new Currencies("Gold", 1 + i / 4) : new Currencies("Cash", 1000 * i))).ToArray();
            go.AddComponent<CIGGameStats>();
            var achievements = go.AddComponent<CIGAchievementManager>();
            achievements.Achievements = Achievements();
            var store = go.AddComponent<CIGStore>();
            Prefab.Set(store, "_androidIAPFallback", TextAsset.FromFile(Path.Combine(AppContext.BaseDirectory, "Resources", "IAPFallback.txt")));
            go.AddComponent<CIGSaleManager>();
            go.AddComponent<CIGTutorialManager>().shopButtonIndex = 0;
            Prefab.Fill(go.AddComponent<CIGFeedbackManager>());
            go.AddComponent<BuildingManager>().buildings = buildings.ToArray();

            int n = 0;
            foreach (var (u, v) in new[] { (1, 10), (3, 10), (10, 2) })
            {
                var rock = Prefab.Make("rock" + ++n, go.transform, typeof(SpriteRenderer)).AddComponent<CIGScenery>();
                rock.u = u; rock.v = v; rock.grid = grid;
            }
            Prefab.Make("expansion", go.transform, typeof(CIGExpansion));
            for (var i = 1; i <= 3; i++)
                Prefab.Make("car" + i, go.transform, typeof(CIGFeedbackManager.VehicleWithMission)).transform.localPosition = new Vector3(2 * i, i, 0);
            return island;
        }

        static List<AchievementDefinition> Achievements()
        {
            var list = new List<AchievementDefinition>();
            foreach (CIGEnums.AchievementType type in Enum.GetValues(typeof(CIGEnums.AchievementType)))
            {
                var key = type.ToString();
                var targets = type == CIGEnums.AchievementType.Population || type == CIGEnums.AchievementType.Employees
                    ? new long[] { 25, 100, 500, 2000 } : new long[] { 1, 5, 20, 50 };
                list.Add(new AchievementDefinition
                {
                    Key = key,
                    SpriteName = "achievement_" + key.ToLowerInvariant(),
                    TitleSingular = "achievement_" + key.ToLowerInvariant() + "_singular",
                    TitlePlural = "achievement_" + key.ToLowerInvariant() + "_plural",
                    Levels = targets.Select((t, i) => new AchievementLevel(t, new Currencies("Gold", i + 1))).ToList(),
                    // Gifts are a campaign: while active, citizens carry only gift balloons (CIGBalloon).
                    active = type != CIGEnums.AchievementType.CitizenGifts,
                });
            }
            return list;
        }

        static void BuildTimedEvents(Func<string, Type[], GameObject> root, CityIsland island, List<GameObject> buildings)
        {
            var item = Prefab.Make("collectable", Prefab.Assets, typeof(SpriteRenderer), typeof(Clickable), typeof(TimedEventCollectableItem));
            var collectable = item.GetComponent<TimedEventCollectableItem>();
            Prefab.Set(collectable, "_spriteRenderer", item.GetComponent<SpriteRenderer>());
            Prefab.Set(collectable, "_clickHandler", item.GetComponent<Clickable>());
            var collection = Activator.CreateInstance(typeof(TimedEventCollectableItem).GetNestedType("SpriteCollection", System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic));
            Prefab.Set(collection, "_sprites", new[] { Blank("present") });
            var collections = Array.CreateInstance(collection.GetType(), 1);
            collections.SetValue(collection, 0);
            Prefab.Set(collectable, "_spriteCollections", collections);
            // The host's island is 12 units wide: speeds in units per second; pooled items wait inactive.
            item.GetComponent<SpriteRenderer>().sprite = Blank("present");
            Prefab.Set(Prefab.Get(collectable, "_animation"), "_spriteRenderer", item.GetComponent<SpriteRenderer>());
            Prefab.Set(collectable, "_newMovementspeed", new MinMaxRange(0.5f, 1.5f));
            item.SetActive(false);

            var flyer = Prefab.Make("sleigh", Prefab.Assets, typeof(SpriteRenderer), typeof(Clickable), typeof(AudioSource), typeof(TimedEventMovingObject));
            var moving = flyer.GetComponent<TimedEventMovingObject>();
            Prefab.Set(moving, "_animatedObjectSpriteRenderer", flyer.GetComponent<SpriteRenderer>());
            Prefab.Set(moving, "_clickHandler", flyer.GetComponent<Clickable>());
            Prefab.Set(moving, "_objectAudioSource", flyer.GetComponent<AudioSource>());
            Prefab.Set(moving, "_collectableItemPrefab", collectable);
            Prefab.Set(moving, "_randomAudioClips", new AudioClip[0]);
            Prefab.Set(moving, "_clickSound", new AudioClip { length = 1f });
            Prefab.Set(moving, "_movementSpeed", new Vector2(-2f, 0.5f));
            flyer.GetComponent<SpriteRenderer>().sprite = Blank("sleigh");

            var christmas = ScriptableObject.CreateInstance<ChristmasEvent>();
            var atlas = Prefab.Make("EventAtlas", Prefab.Assets, typeof(UIAtlas)).GetComponent<UIAtlas>();
            var values = new Dictionary<string, object>
            {
                { "_priority", 1 }, { "_uiAtlas", atlas }, { "_buttonSprite", "christmas_button" }, { "_giftIconSprite", "christmas_gift" },
                { "_communityBuildings", new CIGCommunityBuilding[0] }, { "_residentialBuildings", new CIGResidentialBuilding[0] },
                { "_commercialBuildings", new CIGCommercialBuilding[0] }, { "_decorationOverrides", new CIGDecoration[0] },
                { "_movingObject", moving },
                { "_collectableMinSpawnTimeSeconds", 1f }, { "_collectableMaxSpawnTimeSeconds", 3f },
                { "_movingObjectMinSpawnTimeSeconds", 20f }, { "_movingObjectMaxSpawnTimeSeconds", 40f },
                { "_movingObjectMaxLevelReachedMinSpawnTimeSeconds", 30f }, { "_movingObjectMaxLevelReachedMaxSpawnTimeSeconds", 60f },
                { "_rewardClicks", new[] { 3, 8, 15 } }, { "_rewards", new[] { 5, 10, 20 } },
                { "_rewardsBuildingClicks", 25 }, { "_rewardsBuilding", "christmas_tree" },
                { "_nameLocalizationKey", "christmas_event_name" }, { "_collectableLocalizationKey", "christmas_collectable_name" },
            };
            foreach (var pair in values) Prefab.Set(christmas, pair.Key, pair.Value);

            var manager = root("TimedEventManager", new Type[0]);
            Prefab.Set(manager.AddComponent<TimedEventManager>(), "_timedEvents", new TimedEvent[] { christmas });
            var items = root("TimedEventCollectableItemManager", new[] { typeof(Serializing) });
            Prefab.Set(items.AddComponent<TimedEventCollectableItemManager>(), "_serializing", items.GetComponent<Serializing>());
            Prefab.Set(root("TimedEventMovingObjectManager", new[] { typeof(TimedEventMovingObjectManager) })
                .GetComponent<TimedEventMovingObjectManager>(), "_island", island);
        }

        static readonly Dictionary<string, Type> ItemPrefabs = new Dictionary<string, Type>
        {
            { "AchievementItemPrefab", typeof(AchievementItem) }, { "ExchangeCurrencyButtonPrefab", typeof(ExchangeButton) },
            { "PaymentButtonPrefab", typeof(BuyMoreCurrencyButton) }, { "OtherGameItemPrefab", typeof(OtherGameItem) },
            { "_rewardStepPrefab", typeof(TimedEventRewardStep) },
        };

        static void FillItemPrefabs(Component component)
        {
            foreach (var pair in ItemPrefabs)
            {
                object value;
                try { value = Prefab.Get(component, pair.Key); } catch (ArgumentException) { continue; }
                if (value is GameObject prefab && prefab.GetComponent(pair.Value) == null)
                    Prefab.Fill(prefab.AddComponent(pair.Value));
            }
        }

        static void BuildUI(Func<string, Type[], GameObject> root, GameObject island)
        {
            var ui = root("UI", new Type[0]);
            var fsm = ui.AddComponent<FiniteStateMachine>();
            var manager = Prefab.Make("PopupManager", ui.transform, typeof(PopupManager)).GetComponent<PopupManager>();
            manager.fsm = fsm;

            var states = typeof(State).Assembly.GetTypes()
                .Where(t => typeof(State).IsAssignableFrom(t) && !t.IsAbstract && t != typeof(State) && t != typeof(PopupBaseState))
                .OrderBy(t => t == typeof(HUDState) ? 0 : 1).ThenBy(t => t.Name);
            foreach (var type in states)
            {
                var stateObject = Prefab.Make(type.Name, ui.transform);
                var state = (State)stateObject.AddComponent(type);
                var viewType = typeof(State).Assembly.GetType(type.Name.Substring(0, type.Name.Length - "State".Length) + "View");
                if (viewType != null)
                {
                    var viewObject = Prefab.Make(viewType.Name, stateObject.transform);
                    if (typeof(PopupBaseView).IsAssignableFrom(viewType)) viewObject.AddComponent<UIPanel>();
                    var view = (GUIView)viewObject.AddComponent(viewType);
                    state.View = view;
                    Prefab.Fill(view);
                    FillItemPrefabs(view);
                    SetUpView(view);
                }
                Prefab.Fill(state);
                FillItemPrefabs(state);
                if (state is HUDState) fsm.startState = state;
                if (state is RoadSelectionPopupState roads)
                {
                    var prefabs = island.GetComponent<BuildingManager>();
                    roads.roadPrefab = prefabs.GetBuilding("road"); roads.walkwayPrefab = prefabs.GetBuilding("walkway");
                    roads.riverPrefab = prefabs.GetBuilding("river"); roads.railPrefab = prefabs.GetBuilding("rail");
                }
            }

            var starter = fsm.GetComponentInChildren<StartersPackagePopupState>(true);
            Prefab.Set(starter, "_tutorialManager", island.GetComponent<CIGTutorialManager>());
            Prefab.Set(starter, "_store", island.GetComponent<CIGStore>());
            Prefab.Set(starter, "_serializing", starter.gameObject.AddComponent<Serializing>());
            Prefab.Set(starter, "_hudState", fsm.GetComponentInChildren<HUDState>(true));
            Prefab.Set(starter, "_languageState", fsm.GetComponentInChildren<LanguagePopupState>(true));
            var others = fsm.GetComponentInChildren<OtherGamesPopupState>(true);
            ((Component)Prefab.Get(others, "Grid")).transform.SetParent(((OtherGamesPopupView)others.View).Scrollview.transform, false);
            var hudView = fsm.GetComponentInChildren<HUDView>(true);
            Prefab.Set(hudView, "_achievementManager", island.GetComponent<CIGAchievementManager>());
            Prefab.Set(hudView, "_grid", island.GetComponent<IXBEROEngine.Grid>());

            var more = Prefab.Make("MoreCashGoldPopup", ui.transform, typeof(MoreCashGoldPopupState));
            var moreView = Prefab.Make("MoreCashGoldPopupView", more.transform, typeof(MoreCashGoldPopupView)).GetComponent<MoreCashGoldPopupView>();
            moreView.State = more.GetComponent<MoreCashGoldPopupState>();
            moreView.State.View = moreView;
            Prefab.Fill(moreView);
            FillItemPrefabs(moreView);
        }

        static void SetUpView(GUIView view)
        {
            switch (view)
            {
                case HUDView hud:
                    hud.AchievementButtons = Enum.GetValues(typeof(CIGEnums.AchievementType)).Cast<CIGEnums.AchievementType>().Select(type =>
                    {
                        var button = Prefab.Make("Achievement" + type, hud.Grid.transform, typeof(AchievementButton)).GetComponent<AchievementButton>();
                        button.Achievement = type;
                        button.gameObject.AddComponent<UIButton>().normalSprite = "achievement_" + type.ToString().ToLowerInvariant();
                        ((GameObject)Prefab.Get(button, "_mark")).AddComponent<UISprite>().spriteName = "mark";
                        return button;
                    }).ToArray();
                    hud.SaleIcon.gameObject.AddComponent<BoxCollider>();
                    hud.GoldProgressbar.gameObject.AddComponent<BoxCollider>();
                    foreach (var name in new[] { "_starterPackageCashButton", "_starterPackageDiamondButton" })
                        ((Component)Prefab.Get(hud, name)).gameObject.SetActive(false);
                    var eventButton = ((Component)Prefab.Get(hud, "_timedEventButtonSprite")).transform;
                    foreach (var name in new[] { "_timedEventButton", "_timedEventTimerLabel", "_timedEventExclamation" })
                        ((Component)Prefab.Get(hud, name)).transform.SetParent(eventButton, false);
                    var exclamation = (TweenScale)Prefab.Get(hud, "_timedEventExclamation");
                    exclamation.from = Vector3.zero;
                    exclamation.gameObject.AddComponent<UISprite>().spriteName = "exclamation";
                    exclamation.gameObject.SetActive(false);
                    hud.TutorialButtons = new[] { Prefab.Make("ShopButton", hud.transform, typeof(UIWidget)).GetComponent<UIWidget>() };
                    break;
                case AchievementPopupView popup:
                    var atlas = popup.IconSprite.gameObject.AddComponent<UIAtlas>();
                    foreach (CIGEnums.AchievementType type in Enum.GetValues(typeof(CIGEnums.AchievementType)))
                        atlas.spriteList.Add(new UISpriteData { name = "achievement_" + type.ToString().ToLowerInvariant(), width = 64, height = 64 });
                    popup.IconSprite.atlas = atlas;
                    break;
                case ShopPopupView menu:
                    foreach (var tab in new[] { "Residential", "Commercial", "Community", "Decorations", "Currencies" })
                        Prefab.Make(tab, menu.transform, typeof(UIButton)).GetComponent<UIButton>().normalSprite = "shop_" + tab.ToLowerInvariant();
                    menu._saleIcon.spriteName = "sale";
                    break;
                case LevelUpPopupView levelUp:
                    // Each building's icon and label sit in a slot that PrepareIcon shows or hides.
                    for (var i = 1; i <= 2; i++)
                    {
                        var slot = Prefab.Make("Building" + i, levelUp.transform).transform;
                        ((Component)Prefab.Get(levelUp, "_buildingIcon" + i)).transform.SetParent(slot, false);
                        ((Component)Prefab.Get(levelUp, "_buildingLabel" + i)).transform.SetParent(slot, false);
                    }
                    break;
                case TimedEventProgressPopupView progress:
                    var step = (TimedEventRewardStep)((GameObject)Prefab.Get(progress, "_rewardStepPrefab")).GetComponent(typeof(TimedEventRewardStep));
                    ((UIButton)Prefab.Get(progress, "_collectSpecialBuildingButton")).normalSprite = "collect";
                    ((GameObject)Prefab.Get(step, "_rewardCollectedSprite")).AddComponent<UISprite>().spriteName = "collected";
                    ((GameObject)Prefab.Get(progress, "_buildingCollectedSprite")).AddComponent<UISprite>().spriteName = "collected";
                    break;
                case ShopItemsPopupView shop:
                    shop.RecyclerView.scrollView = Prefab.Make("ScrollView", shop.transform, typeof(UIPanel), typeof(UIScrollView)).GetComponent<UIScrollView>();
                    shop.RecyclerView.itemPrefab = Prefab.Make("ShopItem", Prefab.Assets, typeof(ShopItem));
                    shop.LoadingLabel.AddComponent<UILabel>().text = Localization.Get("social_loading");
                    break;
                case CurrencyExchangeOfficePopupView exchange:
                    exchange.ExchangeCurrencyButtonPrefab.GetComponent<ExchangeButton>().LockedSprite.AddComponent<UISprite>().spriteName = "locked";
                    break;
                case OtherGamesPopupView others:
                    others.Scrollview.gameObject.AddComponent<UIPanel>();
                    break;
                case LanguagePopupView languages:
                    var grid = Prefab.Make("Grid", languages.transform, typeof(UIGridPivot));
                    foreach (var language in Language.All)
                    {
                        var item = Prefab.Make(language.Name, grid.transform, typeof(LanguageItem), typeof(UISprite));
                        item.GetComponent<LanguageItem>().language = language.Name;
                        item.GetComponent<UISprite>().spriteName = language.FlagSprite;
                    }
                    break;
            }
        }
    }

    // The splash animation: when it has played, its animation event calls FinishedPlaying.
    public class SplashAnimation : MonoBehaviour
    {
        void Start() { Invoke("Finished", Scenes.SplashLength); }
        void Finished() { GetComponent<SplashSparkling>().FinishedPlaying(); }
    }
}
