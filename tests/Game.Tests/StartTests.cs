/*
 * Covers start-up from the splash screen to the HUD, the back key quitting from the HUD, and the
 * popup shown when saving fails. The full-disk test links the temporary save file to /dev/full so
 * writes fail for lack of space, and the popup's OK button must quit.
 */
using System.IO;
using Xunit;

namespace Game.Tests
{
    public class StartTests
    {
        [Fact]
        public void SplashThenLoadingScreenThenIslandWithHud()
        {
            using (var play = new Play("Splash"))
            {
                Assert.Contains(UnityEngine.EngineRuntime.AllObjects, o => o.GetComponent<SplashSparkling>() != null);
                play.Player.Wait(5);
                var screen = play.Show();
                Assert.Contains("[HUDView]", screen);
                Assert.Contains("LevelLabel: \"1\"", screen);
                Assert.Contains("MoneyLabel: \"5,000\"", screen);
                Assert.Empty(UnityEngine.EngineRuntime.Exceptions);
            }
        }

        [Fact]
        public void BackKeyOnHudEndsTheGame()
        {
            using (var play = new Play())
            {
                play.Player.Wait(1);
                play.Player.Back();
                Assert.True(UnityEngine.EngineRuntime.HasQuit);
            }
        }

        [Fact]
        public void FullDiskShowsOkPopupWhoseOkEndsTheGame()
        {
            using (var play = new Play())
            {
                // Writes to /dev/full fail with a no-space error, so saving the temporary file
                // fails.
                File.CreateSymbolicLink(Path.Combine(play.SaveDir, "storage_Game.dat.tmp"), "/dev/full");
                UnityEngine.EngineRuntime.SetPaused(true);
                // Eleven seconds lets a save be attempted and the failure popup appear.
                play.Player.Wait(11);
                Assert.Contains("titleLabel: \"Storage full\"", play.Show());
                play.Tap("GenericPopupView", "OnGreenButtonClicked");
                Assert.True(UnityEngine.EngineRuntime.HasQuit);
            }
        }
    }
}
