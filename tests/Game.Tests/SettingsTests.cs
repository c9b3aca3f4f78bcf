/*
 * Drives the settings popup through the Play harness and asserts on the text dump that play.Show
 * returns, where each view field appears as a "name: value" line. Taps name a view and a handler,
 * so each step runs the same code a real button would. Most tests change a setting, call Restart
 * and open settings again to check that the choice was saved and read back on the next start. The
 * last test sets CIGSettings.Instance directly and checks that the timed event manager and audio
 * sources follow it. Tests that end with EngineRuntime.Exceptions being empty require that no
 * engine exception was recorded anywhere in the run.
 */
using System;
using Host;
using IXBERO.Core;
using IXBERO.Storage;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class SettingsTests
    {
        // An event that is on whatever the date.
        class NowEvent : ChristmasEvent
        {
            public override bool ActiveAtDateTime(DateTime date) => true;
        }

        /// <summary>
        /// Clicks the rock, confirms with the green button and waits three seconds. Callers then
        /// close a ReceiveRewardPopupView, and the cancelled new game test reads 2,000 cash
        /// afterwards against the 5,000 of a fresh game, so the removal leaves a visible change in
        /// the city.
        /// </summary>
        static void RemoveRock(Play play)
        {
            play.Player.Click("rock1");
            play.Tap("GenericPopupView", "OnGreenButtonClicked");
            play.Player.Wait(3);
        }

        [Fact]
        public void TogglesTurnButtonsAndAudioAndAreRememberedOnNextStart()
        {
            // The events flag passed to Play is what makes the special events button start green
            // in this test.
            using (var play = new Play(events: true))
            {
                play.Tap("HUDView", "OnSettingsClicked");
                var screen = play.Show();
                // Every toggle reads "on" and is green before any tap, so the later "off" and red
                // checks can only come from the taps.
                Assert.Contains("_musicButtonText: \"Music: on\"", screen);
                Assert.Contains("_musicButton: button GreenButton", screen);
                Assert.Contains("_versionText: \"Version " + CityIsland.VersionString + "\"", screen);
                Assert.Contains("audio _musicSource: playing", screen);
                // Each handler is tapped once, turning music, sound and notifications from on to
                // off; the special events toggle is not tapped and stays green.
                play.Tap("SettingsPopupView", "OnMusicClicked");
                play.Tap("SettingsPopupView", "OnEffectsClicked");
                play.Tap("SettingsPopupView", "OnNotificationsClicked");
                screen = play.Show();
                Assert.Contains("_musicButtonText: \"Music: off\"", screen);
                Assert.Contains("_musicButton: button RedButton", screen);
                Assert.Contains("_effectsButtonText: \"Sound: off\"", screen);
                Assert.Contains("_effectsButton: button RedButton", screen);
                Assert.Contains("_notificationsButtonText: \"Notifications: off\"", screen);
                Assert.Contains("_notificationsButton: button RedButton", screen);
                Assert.Contains("_specialEventsButton: button GreenButton", screen);
                // The music source is stopped and the effects source muted before any restart, so
                // audio follows the setting at once.
                Assert.Contains("audio _musicSource: stopped", screen);
                Assert.Contains("audio _sfxSource: muted", screen);

                // Restart starts the game again from saved storage, so the red buttons and silent
                // sources below must come from saved settings.
                play.Restart();
                play.Tap("HUDView", "OnSettingsClicked");
                screen = play.Show();
                Assert.Contains("_musicButton: button RedButton", screen);
                Assert.Contains("_effectsButton: button RedButton", screen);
                Assert.Contains("_notificationsButtonText: \"Notifications: off\"", screen);
                Assert.Contains("audio _musicSource: stopped", screen);
                Assert.Contains("audio _sfxSource: muted", screen);
                Assert.Empty(EngineRuntime.Exceptions);
            }
        }

        [Fact]
        public void EventsToggleClosesPopupAndReloadsThroughLoadingScreen()
        {
            using (var play = new Play(events: true))
            {
                play.Tap("HUDView", "OnSettingsClicked");
                // The events toggle closes the settings popup and reloads the game behind a
                // loading screen instead of updating in place.
                play.Tap("SettingsPopupView", "OnEventsClicked");
                Assert.DoesNotContain("[SettingsPopupView]", play.Show());
                Assert.NotNull(Player.Find<CIGLoadingScreen>());
                // Two seconds is enough for the loading screen to finish and the HUD to come back.
                play.Player.Wait(2);
                Assert.Null(Player.Find<CIGLoadingScreen>());
                Assert.Contains("[HUDView]", play.Show());
                // With the setting off the manager must hold no active event, even though the Play
                // was built with events on.
                Assert.False(CIGSettings.Instance.TimedEventsEnabled);
                Assert.Null(SingletonMonobehaviour<TimedEventManager>.Instance.ActiveEvent);
                play.Tap("HUDView", "OnSettingsClicked");
                Assert.Contains("_specialEventsButton: button RedButton", play.Show());
                Assert.Empty(EngineRuntime.Exceptions);
            }
        }

        [Fact]
        public void ChosenLanguageChangesTextsAndNumbersAtOnceAndOnNextStart()
        {
            using (var play = new Play())
            {
                play.Tap("HUDView", "OnSettingsClicked");
                play.Tap("SettingsPopupView", "OnLanguageClicked");
                var screen = play.Show();
                Assert.Contains("English: sprite flag_en", screen);
                Assert.Contains("Deutsch: sprite flag_de", screen);
                // The language is chosen by its item's label, "Deutsch", which must match the
                // label shown in the list.
                play.Tap("LanguagePopupView", "OnLanguageSelected", "Deutsch");
                screen = play.Show();
                Assert.DoesNotContain("[LanguagePopupView]", screen);
                Assert.Contains("_musicButtonText: \"Musik: an\"", screen);
                Assert.Contains("_languageIcon: sprite flag_de", screen);
                // The money label switches to German grouping at once, so the starting 5,000 reads
                // "5.000".
                Assert.Contains("MoneyLabel: \"5.000\"", screen);

                // After the restart the German number format and the language button text must
                // still hold, which shows the language was saved.
                play.Restart();
                play.Tap("HUDView", "OnSettingsClicked");
                screen = play.Show();
                Assert.Contains("MoneyLabel: \"5.000\"", screen);
                Assert.Contains("_languageButtonText: \"Deutsch\"", screen);
                Assert.Empty(EngineRuntime.Exceptions);
            }
        }

        [Fact]
        public void NewGameConfirmedStartsFreshCityKeepingSettingsAndForeverData()
        {
            using (var play = new Play())
            {
                // Removing the rock changes the city, so the reset can be seen later when rock1 is
                // back.
                RemoveRock(play);
                play.Tap("ReceiveRewardPopupView", "OnCloseClicked");
                play.Tap("HUDView", "OnSettingsClicked");
                // Music is turned off before the new game to show that settings survive the reset.
                play.Tap("SettingsPopupView", "OnMusicClicked");
                // A marker key in the Forever store must still be there after the reset and the
                // restart below.
                Storage.Get(StorageLifecycle.Forever).Root["kept"] = true;
                play.Tap("SettingsPopupView", "OnNewGameClicked");
                Assert.Contains("titleLabel: \"New game\"", play.Show());
                // The green button confirms the "New game" dialog; the two-second wait lets the
                // reload finish before the HUD is read.
                play.Tap("GenericPopupView", "OnGreenButtonClicked");
                play.Player.Wait(2);
                Assert.Contains("MoneyLabel: \"5,000\"", play.Show());

                play.Restart();
                // Level 1, 5,000 cash and rock1 present again are the values of a fresh city.
                var state = play.Get<CIGGameState>();
                Assert.Equal(1, state.Level);
                Assert.Equal(5000, state.Balance.GetValue("Cash"));
                Assert.NotNull(Player.FindObject("rock1"));
                Assert.False(CIGSettings.Instance.MusicEnabled);
                Assert.True(Storage.Get(StorageLifecycle.Forever).Root.ContainsKey("kept"));
                Assert.Empty(EngineRuntime.Exceptions);
            }
        }

        [Fact]
        public void OtherGamesOpensItsPopupAndCloseReturnsToSettings()
        {
            using (var play = new Play())
            {
                play.Tap("HUDView", "OnSettingsClicked");
                play.Tap("SettingsPopupView", "OnOtherGamesClicked");
                // The popup manager's state machine is checked directly, because the popup's state
                // type is not part of the dump.
                Assert.IsType<OtherGamesPopupState>(PopupManager.Instance.fsm.CurrentState);
                play.Tap("OtherGamesPopupView", "OnCloseClicked");
                // Closing the other games popup returns to the settings popup, not to the HUD.
                Assert.Contains("[SettingsPopupView]", play.Show());
                Assert.Empty(EngineRuntime.Exceptions);
            }
        }

        [Fact]
        public void NewGameCancelledOrLanguageTapMissedKeepsEverything()
        {
            using (var play = new Play())
            {
                RemoveRock(play);
                play.Tap("ReceiveRewardPopupView", "OnCloseClicked");
                play.Tap("HUDView", "OnSettingsClicked");
                play.Tap("SettingsPopupView", "OnNewGameClicked");
                // The red button cancels: no loading screen appears and money stays at the 2,000
                // left after the rock removal.
                play.Tap("GenericPopupView", "OnRedButtonClicked");
                play.Player.Wait(2);
                Assert.Null(Player.Find<CIGLoadingScreen>());
                Assert.Contains("MoneyLabel: \"2,000\"", play.Show());

                play.Tap("HUDView", "OnSettingsClicked");
                play.Tap("SettingsPopupView", "OnLanguageClicked");
                // "Grid" is not a language item, so the tap selects nothing, the language popup
                // stays open and both Localization and CIGSettings keep English.
                play.Tap("LanguagePopupView", "OnLanguageSelected", "Grid");
                Assert.Contains("[LanguagePopupView]", play.Show());
                Assert.Equal("English", Localization.language);
                Assert.Equal(Language.English, CIGSettings.Instance.Language);
                Assert.Empty(EngineRuntime.Exceptions);
            }
        }

        [Fact]
        public void SettingsReachTheEventManagerAndTheMovingObject()
        {
            using (var play = new Play())
            {
                // The event is created in code, not loaded, so its private decoration overrides
                // are set to an empty array before the manager uses it.
                var now = ScriptableObject.CreateInstance<NowEvent>();
                Prefab.Set(now, "_decorationOverrides", new CIGDecoration[0]);
                var manager = SingletonMonobehaviour<TimedEventManager>.Instance;
                // The manager's event list is replaced by this single event, so nothing but
                // NowEvent can become active.
                Prefab.Set(manager, "_timedEvents", new TimedEvent[] { now });
                // Turning the setting off clears the active event. Turning it on picks NowEvent,
                // because its date check always passes, and initializes it.
                CIGSettings.Instance.TimedEventsEnabled = false;
                Assert.Null(manager.ActiveEvent);
                CIGSettings.Instance.TimedEventsEnabled = true;
                Assert.Same(now, manager.ActiveEvent);
                Assert.True(now.Initialized);

                // A copy of the sleigh object supplies an AudioSource that is already playing when
                // sound effects are turned off.
                var flyer = UnityEngine.Object.Instantiate(Player.FindObject("sleigh")).GetComponent<AudioSource>();
                flyer.Play();
                // Turning sound effects off stops that source and sets its volume to 0.
                CIGSettings.Instance.SoundEffectsEnabled = false;
                Assert.False(flyer.isPlaying);
                Assert.Equal(0f, flyer.volume);
                var audio = SingletonMonobehaviour<AudioManager>.Instance;
                // A five-second clip does not bring the effects source to "playing" while effects
                // are off, but it does once they are on again.
                var clip = new AudioClip { length = 5 };
                audio.PlayClip(clip);
                Assert.DoesNotContain("audio _sfxSource: playing", play.Show());
                CIGSettings.Instance.SoundEffectsEnabled = true;
                audio.PlayClip(clip);
                Assert.Contains("audio _sfxSource: playing", play.Show());
            }
        }
    }
}
