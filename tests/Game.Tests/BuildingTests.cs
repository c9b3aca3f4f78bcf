/*
 * Drives building actions through a Play session that Start opens after one second of play:
 * placing, speeding up, upgrading, relocating and destroying buildings, community buildings and
 * roads, demolishing and rock removal, island expansion and timewarp. Popup and Ok tap the
 * building popup and the HUD confirm view by handler name, and each test then compares Show's
 * text, balances, achievement counters and building state with expected values. The expected cash
 * sums start from 5000 and the gold sums from 10, with one term per charge or reward.
 */
using System.Linq;
using Host;
using IXBEROEngine;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class BuildingTests
    {
        static Play Start()
        {
            var play = new Play();
            play.Player.Wait(1);
            return play;
        }

        static void Popup(Play play, string method) => play.Tap("BuildingPopupView", method);
        static void Ok(Play play) => play.Tap("HUDConfirmView", "OnOKButtonClicked");

        [Fact]
        public void BuildingPopupFollowsTheBuildingThroughEachAction()
        {
            using (var play = Start())
            {
                // Place returns the building component, kept here to read its grid position and,
                // at the end, whether it still exists.
                var park = play.Place("park");
                play.Player.Click("park");
                var screen = play.Show();
                Assert.Contains("TitleLabel: \"Park\"\n  SpeedupCashButton", screen);
                Assert.Contains("BuildingSprite: sprite park", screen);
                // Cash falls from 5000 by the two charges for placing the park and the cash
                // speedup, 300 and 500, leaving 4200, and the Speedups counter reaches 1.
                Popup(play, "OnSpeedupCashClicked");
                Assert.Equal(5000 - 300 - 500, play.Balance("Cash"));
                Assert.Equal(1, play.Get<CIGAchievementManager>().Speedups.Value);
                Assert.Contains("ActivateButton", play.Show());
                // After construction the first OnUpgradeClicked leads to a popup with
                // RelocateButton; the second starts an upgrade costing 195 cash, taking 4200 to
                // 4005.
                Popup(play, "OnUpgradeClicked");
                Assert.Contains("RelocateButton", play.Show());
                Popup(play, "OnUpgradeClicked");
                Assert.Equal(4200 - 195, play.Balance("Cash"));
                Assert.Contains("Upgrading", play.Show());
                // Sixty-one seconds are enough for the upgrade to finish at level 1 of 5.
                play.Player.Wait(61);
                Assert.Contains("Level 1 of 5", play.Show());

                // The grid position is taken before relocating and compared after OK to show that
                // the park moved.
                var (u, v) = (park.u, park.v);
                Popup(play, "OnRelocateClicked");
                Ok(play);
                Assert.NotEqual((u, v), (park.u, park.v));
                play.CloseRewards();
                play.Player.Click("park");
                Popup(play, "OnDestroyClicked");
                // Printed captures the output written during the confirm tap, where the destroy
                // action must appear with the building's label.
                Assert.Contains("Action=Destroy Label=park", Play.Printed(() => play.Tap("GenericPopupView", "OnGreenButtonClicked")));
                // Object's bool conversion is false once the park is destroyed.
                Assert.False(park);
                Assert.Empty(EngineRuntime.Exceptions);
            }
        }

        [Fact]
        public void SpeedupPaysGoldOffersVideoOnlyForShortCheapUpgradesAndNeedsTheMoney()
        {
            using (var play = Start())
            {
                var house = play.Place("house");
                play.Player.Click("house");
                // A gold speedup completes construction at once.
                Popup(play, "OnSpeedupGoldClicked");
                Assert.Equal(BuildingState.Normal, house.state);
                Assert.Equal(10 - 1 + 1 + 1, play.Balance("Gold")); // Speedups and Buildings rewards
                Popup(play, "OnUpgradeClicked");

                // Tops cash up to exactly 7500 whatever the current balance, by giving 7500 minus
                // that balance.
                play.Get<CIGGameState>().GiveCurrencies(new Currencies("Cash", 7500 - play.Balance("Cash")));
                // The upgrade time is set to 1801 seconds before the upgrade starts; at that
                // length the popup must offer no video speedup.
                house.upgradeTime = 1801;
                Popup(play, "OnUpgradeClicked");
                var screen = play.Show();
                Assert.Contains("Speed up for", screen);
                Assert.DoesNotContain("SpeedupVideoButton", screen);
                // The cash speedup cannot be paid after the upgrade, so MoreCashGoldPopupView
                // opens instead, the house keeps upgrading and the Speedups counter stays at 1.
                Popup(play, "OnSpeedupCashClicked");
                Assert.Contains("[MoreCashGoldPopupView]", play.Show());
                Assert.True(house.IsUpgrading);
                Assert.Equal(1, play.Get<CIGAchievementManager>().Speedups.Value);
                // After two more seconds of the 1801-second upgrade, the popup must offer the
                // video speedup and drop the gold one.
                play.Player.Wait(2);
                screen = play.Show();
                Assert.Contains("SpeedupVideoButton", screen);
                Assert.DoesNotContain("SpeedupGoldButton", screen);
            }
        }

        [Fact]
        public void CommunityBuildingMakesHappyOnlyWithRoadAndCostsAsTheServerSays()
        {
            // The server setting doubles community building cash costs; it is created before Start
            // and disposed after the play session ends.
            using (Play.Server("community_building_cost_cash_multiplier=2"))
            using (var play = Start())
            {
                var state = play.Get<CIGGameState>();
                // 5000 plus 2000 gives 7000, and placing the school takes 6000 of it.
                state.GiveCurrencies(new Currencies("Cash", 2000));
                play.Place("school");
                Assert.Equal(7000 - 6000, play.Balance("Cash"));
                play.Player.Click("school");
                Popup(play, "OnSpeedupCashClicked");
                Popup(play, "OnUpgradeClicked");
                // Even after the speedup and the upgrade, the school gives no happiness while it
                // has no road.
                Assert.Equal(0, state.Happiness);
                Assert.Contains("needs a road", play.Show());
                Popup(play, "OnCloseClicked");

                play.Tap("HUDView", "OnRoadsClicked");
                // Confirming the road raises happiness to 20.
                Ok(play);
                Assert.Equal(20, state.Happiness);
                play.CloseRewards();
                play.Player.Click("school");
                Assert.Equal("Happiness: 20\nLevel 0 of 5\nUpgrade to level 1 for 7,800 Cash\nHappiness +6", Player.Find<BuildingPopupView>().InfoLabel.text);

                // Happiness must be 20 again after Restart and one second of play.
                play.Restart();
                play.Player.Wait(1);
                Assert.Equal(20, play.Get<CIGGameState>().Happiness);
                Assert.Empty(EngineRuntime.Exceptions);
            }
        }

        [Fact]
        public void RoadsButtonAndRoadSelectionStartPlacingTheirRoad()
        {
            using (var play = Start())
            {
                play.Tap("HUDView", "OnRoadsClicked");
                Assert.Contains("hintLabel: \"Place the road\"", play.Show());
                play.Tap("HUDConfirmView", "OnCancelButtonClicked");
                // Cancelling must leave no CIGRoad on the grid.
                Assert.Empty(play.Get<CityIsland>().grid.Tiles.OfType<CIGRoad>());

                // Requests the road selection popup directly rather than through the HUD; one
                // second after river is chosen it must be gone, with the confirm view shown.
                PopupManager.Instance.RequestPopup<RoadSelectionPopupState>();
                play.Tap("RoadSelectionPopupView", "OnRiverClicked");
                play.Player.Wait(1);
                var screen = play.Show();
                Assert.DoesNotContain("[RoadSelectionPopupView]", screen);
                Assert.Contains("[HUDConfirmView]", screen);
                Ok(play);
                // Confirming places exactly one road, named river.
                Assert.Equal("river", play.Get<CityIsland>().grid.Tiles.OfType<CIGRoad>().Single().name);
            }
        }

        [Fact]
        public void DemolishRemovesTheTappedBuildingAndRocksGoForCash()
        {
            using (var play = Start())
            {
                var house = play.Place("house");
                // In demolish mode, tapping the house asks for confirmation, and the green button
                // destroys it.
                play.Tap("HUDView", "OnDemolishClicked");
                play.Player.Click("house");
                Assert.Contains("Action=Destroy Label=house", Play.Printed(() => play.Tap("GenericPopupView", "OnGreenButtonClicked")));
                Assert.False(house);

                play.Player.Click("rock1");
                Assert.Contains("bodyLabel: \"Remove this rock for 3,000 Cash?\"", play.Show());
                // Cash was 4500 after the 500 house; the rock costs 3000, leaving 1500.
                play.Tap("GenericPopupView", "OnGreenButtonClicked");
                Assert.Equal(4500 - 3000, play.Balance("Cash"));
                Assert.Equal(1, play.Get<CIGAchievementManager>().Remove_Rocks.Value);
                // The rock is still there 1.5 seconds after payment and gone by 2.1 seconds, and
                // by then XP lies between 5 and 25.
                play.Player.Wait(1.5f);
                Assert.NotNull(Player.FindObject("rock1"));
                play.Player.Wait(0.6f);
                Assert.Null(Player.FindObject("rock1"));
                Assert.InRange(play.Balance("XP"), 5, 25);
                Assert.Empty(EngineRuntime.Exceptions);
            }
        }

        [Fact]
        public void DemolishAsksFirstAndCancelKeepsBuildingAndRock()
        {
            using (var play = Start())
            {
                var house = play.Place("house");
                play.Tap("HUDView", "OnDemolishClicked");
                play.Player.Click("house");
                // The red button cancels: the house survives and demolish mode ends, so the next
                // tap opens its building popup.
                play.Tap("GenericPopupView", "OnRedButtonClicked");
                play.Player.Click("house");
                Assert.Contains("[BuildingPopupView]", play.Show());
                Popup(play, "OnCloseClicked");

                var rock = Player.FindObject("rock2").GetComponent<CIGScenery>();
                play.Player.Click("rock2");
                // Cancelling the rock keeps it in Normal state and charges nothing, so cash is
                // only 5000 less the 500 house.
                play.Tap("GenericPopupView", "OnRedButtonClicked");
                Assert.True(house);
                Assert.Equal(5000 - 500, play.Balance("Cash"));
                Assert.Equal(BuildingState.Normal, rock.state);
            }
        }

        [Fact]
        public void ExpansionShowsBothPricesAndPayingOpensLand()
        {
            using (var play = Start())
            {
                play.Player.Click("expansion");
                var screen = play.Show();
                Assert.Contains("GoldLabel: \"Buy for 1 gold\"", screen);
                Assert.Contains("CashLabel: \"Buy for 20,000 cash\"", screen);
                // Buying with gold costs 1 gold, offset by the Expansions reward in the gold sum,
                // widens the grid to 14 and closes the popup.
                play.Tap("BuyExpansionPopupView", "OnBuyWithGoldClicked");
                Assert.Equal(14, play.Get<CityIsland>().grid.width);
                Assert.Equal(1, play.Get<CIGAchievementManager>().Expansions.Value);
                Assert.Equal(10 - 1 + 1, play.Balance("Gold"));
                Assert.DoesNotContain("[BuyExpansionPopupView]", play.Show());
                play.CloseRewards();
                // The next expansion's cash price rises to 25,000.
                play.Player.Click("expansion");
                Assert.Contains("Buy for 25,000 cash", play.Show());
                // The width of 14 must survive Restart.
                play.Restart();
                Assert.Equal(14, play.Get<CityIsland>().grid.width);
            }
        }

        [Fact]
        public void TimewarpShowsCostAndTimeAndConfirmRunsIt()
        {
            using (var play = Start())
            {
                var island = play.Get<CityIsland>();
                // Timewarp shows a cost of 10 gold for one hour, and cancelling closes the popup
                // without any effect.
                play.Tap("HUDView", "OnSpeedUpTimeClicked");
                var screen = play.Show();
                Assert.Contains("CostLabel: \"10 Gold\"", screen);
                Assert.Contains("TimeLabel: \"1h 0m 0s\"", screen);
                play.Tap("SpeedupPopupView", "OnCancelClicked");
                Assert.DoesNotContain("[SpeedupPopupView]", play.Show());

                var house = play.Place("house");
                play.Tap("HUDView", "OnSpeedUpTimeClicked");
                // Half a second after confirming, timewarp is active, 10 gold is spent and the
                // house placed just before is already finished.
                play.Tap("SpeedupPopupView", "OnConfirmClicked");
                play.Player.Wait(0.5f);
                Assert.True(island.IsTimeSpeedupActive);
                Assert.Equal(10 - 10 + 1, play.Balance("Gold")); // the Buildings reward
                Assert.DoesNotContain("_videoButton", play.Show());
                Assert.Equal(BuildingState.Normal, house.state);
                // While timewarp runs, the HUD button opens no popup and the video button stays
                // hidden; both return once it ends within ten seconds.
                play.Tap("HUDView", "OnSpeedUpTimeClicked");
                Assert.DoesNotContain("[SpeedupPopupView]", play.Show());
                play.Player.Wait(10);
                Assert.False(island.IsTimeSpeedupActive);
                Assert.Contains("_videoButton", play.Show());
                Assert.Empty(EngineRuntime.Exceptions);
            }
        }
    }
}
