/*
 * Checks achievements and the speech balloons on vehicles by driving a Play session. Each test
 * opens one in a using block, taps view handlers by name, advances time and clicks scene objects
 * through play.Player, and compares the text dump from Show, currency balances and counters on
 * game components with expected values. Screen normalizes line endings for multi-line matches, and
 * Carrying lists the vehicles whose Mission is set, which the balloon tests treat as cars showing
 * a balloon. Each test ends by requiring that EngineRuntime recorded no exception.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Host;
using UnityEngine;
using Xunit;
using B = CIGEnums.SpeechBaloonType;

namespace Game.Tests
{
    public class AchievementTests
    {
        /// <summary>
        /// Removing \r lets the expected multi-line strings, written with \n only, match whatever
        /// line endings Show emits.
        /// </summary>
        static string Screen(Play play) => play.Show().Replace("\r", "");

        /// <summary>
        /// Scans every engine object for a VehicleWithMission whose Mission is set; a car drops out
        /// of this list once clicking it clears its Mission.
        /// </summary>
        static List<CIGFeedbackManager.VehicleWithMission> Carrying() => EngineRuntime.AllObjects
            .Select(o => o.GetComponent<CIGFeedbackManager.VehicleWithMission>()).Where(v => v != null && v.Mission != null).ToList();

        [Fact]
        public void AchievementShowsProgressAndAReachedLevelPaysWithAPopupAndAMarkUntilSeen()
        {
            using var play = new Play();
            play.Tap("HUDView", "OnProgressRemoveRocksClicked");
            Assert.Contains("TitleLabel: \"Remove 1 rock\"\n  IconSprite: sprite achievement_remove_rocks\n  ProgressBar: bar 0.00\n  ProgressAmountLabel: \"0/1\"\n  Reward1: \"1\"", Screen(play));
            play.Player.Back();
            // Sixty seconds of play complete the first minutes-played level: its reward popup
            // opens, gold reaches 11, and the HUD button gets a mark.
            play.Player.Wait(60);
            var screen = Screen(play);
            Assert.Contains("[ReceiveRewardPopupView]\n  TitleLabel: \"Play 1 minute\"", screen);
            Assert.Equal(11, play.Balance("Gold"));
            Assert.Contains("3MinutesPlayed: button achievement_minutesplayed\n  _mark: sprite mark", screen);
            play.Tap("ReceiveRewardPopupView", "OnCloseClicked");
            // Opening the achievement clears the mark, and the popup moves on to the next level,
            // Play 5 minutes, counting the minute already played as 1/5 with a reward of 2.
            play.Tap("HUDView", "OnProgressHoursPlayedClicked");
            screen = Screen(play);
            Assert.Contains("TitleLabel: \"Play 5 minutes\"", screen);
            Assert.Contains("ProgressAmountLabel: \"1/5\"\n  Reward1: \"2\"", screen);
            Assert.DoesNotContain("_mark", screen);
            Assert.Empty(EngineRuntime.Exceptions);
        }

        [Fact]
        public void ListShowsActiveOnesAndEveryPassedLevelPaysUpToMaxedOutKeptOverARestart()
        {
            using var play = new Play();
            play.Tap("HUDView", "OnRewardsClicked");
            // On a fresh game nine entries in the rewards list show a progress label starting with
            // 0/.
            Assert.Equal(9, Regex.Matches(Screen(play), "ProgressLabel: \"0/").Count);
            play.Player.Back();
            // Adding 50 upgrades at once passes four levels, and each one pays: 10 gold at start
            // plus rewards of 1, 2, 3 and 4 gives 20.
            play.Get<CIGAchievementManager>().Upgrades.Add(50);
            Assert.Equal(10 + 1 + 2 + 3 + 4, play.Balance("Gold"));
            var titles = new List<string>();
            // Each close reveals the next queued reward popup; the loop stops when Player.Find
            // returns null, so titles holds one entry per paid level in the order shown.
            for (ReceiveRewardPopupView v; (v = Player.Find<ReceiveRewardPopupView>()) != null; play.Tap("ReceiveRewardPopupView", "OnCloseClicked"))
                titles.Add(v.TitleLabel.text);
            Assert.Equal(new[] { "Upgrade 1 time", "Upgrade 5 times", "Upgrade 20 times", "Upgrade 50 times" }, titles);
            play.Tap("HUDView", "OnRewardsClicked");
            Assert.Contains("ProgressLabel: \"Maxed out!\"", Screen(play));
            // The maxed-out level has to survive Restart.
            play.Restart();
            // This height is read before any achievement popup is opened in the restarted session
            // and is the reference the in-progress popup must match at the end.
            var height = play.Get<AchievementPopupView>().Background.height;
            play.Tap("HUDView", "OnProgressUpgradesClicked");
            var screen = Screen(play);
            Assert.Contains("ProgressAmountLabel: \"Maxed out!\"", screen);
            Assert.DoesNotContain("ReceiveLabel", screen);
            // One still in progress gets the full background back.
            play.Player.Back();
            play.Tap("HUDView", "OnProgressRemoveRocksClicked");
            Assert.Equal(height, play.Get<AchievementPopupView>().Background.height);
            Assert.Empty(EngineRuntime.Exceptions);
        }

        [Fact]
        public void EachBalloonClickGivesItsRewardWithAPling()
        {
            using var play = new Play();
            var state = play.Get<CIGGameState>();
            var smiles = play.Get<CIGAchievementManager>().CitizenSmiles;
            var plings = new Dictionary<B, string> { { B.Smile, "Smiley" }, { B.XP, "XP" }, { B.Cash, "Cash_Green" }, { B.Diamond, "Gold" } };
            var kinds = plings.Keys.ToHashSet();
            // Maps a balloon type to the counter its click raises: the smiles counter for Smile,
            // and the Gold, Cash or XP balance for Diamond, Cash and XP.
            decimal Count(B type) => type == B.Smile ? smiles.Value : state.Balance.GetValue(type == B.Diamond ? "Gold" : type == B.Cash ? "Cash" : "XP");
            // Runs at most 40 rounds of 15 seconds, 600 seconds in all, and stops early once every
            // kind has been clicked; a kind never seen fails the final Assert.Empty.
            for (var i = 0; i < 40 && kinds.Count > 0; i++)
            {
                play.Player.Wait(15);
                foreach (var car in Carrying())
                {
                    var type = car.Mission.MissionType;
                    Assert.Contains("balloon " + type + " on " + car.name, play.Show());
                    var before = Count(type);
                    play.Player.Click(car.name);
                    // The pling must show exactly the gain, the counter read after the click minus
                    // the one read before it, under the asset name from plings.
                    Assert.Contains("pling: " + plings[type] + " " + (Count(type) - before), play.Show());
                    Assert.Null(car.Mission);
                    kinds.Remove(type);
                    // Reward popups opened by the click are closed before the next car is clicked.
                    play.CloseRewards();
                }
            }
            Assert.Empty(kinds);
            Assert.Empty(EngineRuntime.Exceptions);
        }

        [Fact]
        public void BalloonsFollowTheirRulesAndAGiftCampaignLeavesOnlyGifts()
        {
            using var play = new Play();
            var state = play.Get<CIGGameState>();
            var names = new[] { "_smileBalloon", "_xpBalloon", "_giftBalloon", "_cashBalloon", "_diamondBalloon" };
            // Fetches, through Prefab.Get, the balloon named by one of the strings in names from
            // the CIGFeedbackManager.
            CIGSpeechBalloon Balloon(string name) => (CIGSpeechBalloon)Prefab.Get(play.Get<CIGFeedbackManager>(), name);
            // Lists the available balloons in the order of names, so the expected strings follow
            // that order.
            string Available() => string.Join(",", names.Where(n => Balloon(n).IsAvailable));
            Assert.False(new CIGGiftBalloon().IsAvailable); // read before its Start
            // First minute: no smiles, the diamond waits for its timer, gifts only in a campaign.
            Assert.Equal("_xpBalloon,_cashBalloon", Available());
            // After 55 seconds every car with a mission must carry an XP or Cash balloon, the only
            // two kinds available so far.
            play.Player.Wait(55);
            Assert.All(Carrying(), v => Assert.Contains(v.Mission.MissionType, new[] { B.XP, B.Cash }));
            // Ten more seconds pass the first minute, and the smile and diamond balloons become
            // available.
            play.Player.Wait(10);
            Assert.Equal("_smileBalloon,_xpBalloon,_cashBalloon,_diamondBalloon", Available());
            // Adding 100 housing takes the smile balloon away and adding 105 happiness brings it
            // back, so its availability follows both values.
            state.AddHousing(100);
            Assert.DoesNotContain("_smile", Available());
            state.AddHappiness(105);
            Assert.Contains("_smile", Available());

            // A clicked diamond comes back after 2 to 7 minutes.
            var car = Carrying().First();
            var diamond = Balloon("_diamondBalloon");
            diamond.OnIconClicked(car);
            var waited = 0;
            // Waits in one-second steps; if the diamond never comes back, waited ends at the 420
            // cap, just outside the accepted range.
            for (; waited < 420 && !diamond.IsAvailable; waited++) play.Player.Wait(1);
            Assert.InRange(waited, 120, 419);

            play.Get<CIGAchievementManager>().CitizenGifts.IsActive = true;
            Assert.Equal("_giftBalloon", Available());
            // Clicking every current car clears their missions, so after 16 seconds exactly one
            // new balloon car must exist, and Single fails on zero or several.
            foreach (var v in Carrying()) play.Player.Click(v.name);
            play.Player.Wait(16);
            var gift = Carrying().Single();
            Assert.Equal(B.Gift, gift.Mission.MissionType);
            play.Player.Click(gift.name);
            Assert.Equal(1, play.Get<CIGAchievementManager>().CitizenGifts.Value);
            Assert.Contains("pling: Gift 1", play.Show());
            Assert.Empty(EngineRuntime.Exceptions);
        }
    }
}
