/*
 * Tests the video-reward features by driving a Play session through HUD and popup taps: the time
 * boost and its timer, boost extension up to a cap, declined or unavailable videos, the upgrade
 * speedup video, and interstitial ads on level-ups. The constructor and Dispose both push
 * VideoRewards2Manager's last reward time ten minutes into the past, so each test starts, and
 * leaves the next one, able to claim a reward. Each test ends by asserting that the engine
 * recorded no exceptions.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using Host;
using IXBEROEngine;
using IXBEROEngine.Ads;
using TestAds;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class VideoTests : IDisposable
    {
        // The spacing between video rewards outlives the engine's reset.
        static void LastRewardAgo(double minutes) => Prefab.Set(Singleton<VideoRewards2Manager>.Instance, "_lastRewardTime", DateTime.UtcNow.AddMinutes(-minutes));

        public VideoTests() => LastRewardAgo(10);

        public void Dispose() => LastRewardAgo(10);

        /// <summary>
        /// Opens the video offer from the HUD and answers the popup; the default accepts it, and
        /// OnRedButtonClicked declines.
        /// </summary>
        static void Watch(Play play, string answer = "OnGreenButtonClicked")
        {
            play.Tap("HUDView", "OnVideoClicked");
            play.Tap("GenericPopupView", answer);
        }

        [Fact]
        public void VideoBoostsTimeShowsItsTimerAndHidesTimewarpUntilItEnds()
        {
            using var play = new Play();
            play.Tap("HUDView", "OnVideoClicked");
            Assert.Contains("bodyLabel: \"Watch a video to make time run 2x faster for 15:00?\"", play.Show());
            play.Tap("GenericPopupView", "OnGreenButtonClicked");
            var screen = play.Show();
            Assert.Contains("_videoTimerLabel: \"14:59\"", screen);
            Assert.DoesNotContain("timewarpButton", screen);
            Assert.Equal(2f, CityIsland.TimeMultiplier);
            // Waiting 900 seconds uses up the 15:00 boost, so the timer label goes away, the
            // timewarp button returns and the multiplier drops back to 1.
            play.Player.Wait(900);
            screen = play.Show();
            Assert.DoesNotContain("_videoTimerLabel", screen);
            Assert.Contains("timewarpButton", screen);
            Assert.Equal(1f, CityIsland.TimeMultiplier);
            Assert.Empty(EngineRuntime.Exceptions);
        }

        [Fact]
        public void BoostExtendsWithinItsMaximumAndWithoutAVideoNothingStarts()
        {
            using var play = new Play();
            var boost = play.Get<CIGTimeBoostManager>();
            // Declining the offer must not start a boost.
            Watch(play, "OnRedButtonClicked");
            Assert.False(boost.BoostIsActive);
            var videos = Singleton<CrashWatchingVideoManager>.Instance;
            IVideoProvider[] providers = { Singleton<Test1VideoProvider>.Instance, Singleton<Test2VideoProvider>.Instance };
            bool? shown = null;
            // Both test providers are marked unavailable only for the ShowVideo call, so its
            // callback reports false; they are then restored for the rest of the test.
            foreach (var p in providers) videos.OnVideoAvailabilityChanged(p, false);
            videos.ShowVideo(ok => shown = ok);
            foreach (var p in providers) videos.OnVideoAvailabilityChanged(p, true);
            Assert.False(shown);

            // With 60 seconds per video and a 100 second cap, the first watch gives 60 and the
            // second offer reports no video. After a 21 second wait 39 seconds are left, and the
            // next watch adds 60 for 99; the range allows for timing slack.
            Prefab.Set(boost, "_boostSecondsPerVideo", 60f);
            Prefab.Set(boost, "_maxBoostSeconds", 100f);
            Watch(play);
            play.Tap("HUDView", "OnVideoClicked");
            Assert.Contains("bodyLabel: \"No video available right now.\"", play.Show());
            play.Tap("GenericPopupView", "OnGreenButtonClicked");
            play.Player.Wait(21);
            Watch(play);
            Assert.InRange(boost.BoostTime, 98, 100);
            Assert.Empty(EngineRuntime.Exceptions);
        }

        [Fact]
        public void SpeedupVideoFinishesTheUpgradeAndTheNextVideoRewardWaits()
        {
            using var play = new Play();
            play.Place("park");
            play.Player.Wait(6);
            play.Tap("ReceiveRewardPopupView", "OnCloseClicked");
            play.Player.Click("park");
            play.Tap("BuildingPopupView", "OnUpgradeClicked");
            play.Tap("BuildingPopupView", "OnUpgradeClicked");
            Assert.Contains("SpeedupVideoButton", play.Show());
            play.Tap("BuildingPopupView", "OnSpeedupVideoClicked");
            // The speedup video finishes the upgrade at once, and counts one speedup.
            Assert.Equal(1, play.Get<CityIsland>().grid.Tiles.OfType<CIGBuilding>().Single().CurrentLevel);
            Assert.Equal(1, play.Get<CIGAchievementManager>().Speedups.Value);
            Assert.False(Singleton<VideoRewards2Manager>.Instance.CanGetVideoRewardNow());
            // Five minutes after the last reward, a video reward is allowed again.
            LastRewardAgo(5);
            Assert.True(Singleton<VideoRewards2Manager>.Instance.CanGetVideoRewardNow());
            Assert.Empty(EngineRuntime.Exceptions);
        }

        [Fact]
        public void InterstitialOnEverySecondLevelUpFromLevelFive()
        {
            using var play = new Play();
            var log = "";
            // The first 600 XP must bring no interstitial, which the second pass checks; the 2200
            // that follow bring the total to 2800.
            foreach (var xp in new[] { 600, 2800 - 600 })
            {
                Assert.DoesNotContain("interstitial", log);
                log += Play.Printed(() =>
                {
                    play.Get<CIGGameState>().EarnCurrencies(new Currencies("XP", xp));
                    while (Player.Find<LevelUpPopupView>() != null) play.Tap("LevelUpPopupView", "OnCloseClicked");
                });
            }
            // Levels 5 to 8: every second one, whichever the count so far.
            var ads = Regex.Matches(log, @"interstitial ad shown: level_up_(\d)").Select(m => int.Parse(m.Groups[1].Value)).ToArray();
            // Either parity is accepted, since only the spacing of every second level is fixed.
            Assert.True(ads.SequenceEqual(new[] { 5, 7 }) || ads.SequenceEqual(new[] { 6, 8 }));
            Assert.Empty(EngineRuntime.Exceptions);
        }
    }
}
