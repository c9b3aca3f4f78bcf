/*
 * Settings popup: each toggle flips a CIGSettings flag and refreshes its button's text and green
 * or red sprite, and Enter refreshes all of them. The events toggle and a confirmed new game
 * reload the loading-screen scene. Languages and other games switch the state machine to their own
 * popup states.
 */
using UnityEngine;

public class SettingsPopupState : PopupBaseState {
    /// <summary>
    /// Scene reloaded after the events toggle and after a confirmed new game.
    /// </summary>
    const string LoadingScreenScene = "LoadingScreen";
    /// <summary>
    /// Sprite names for the on and off button states.
    /// </summary>
    const string GreenButton = "GreenButton";
    const string RedButton = "RedButton";

    public override void Enter(State oldState, bool openView) {
        base.Enter(oldState, openView);
        UpdateAllText();
        // UpdateLanguage sets the view's language and runs UpdateAllText again.
        UpdateLanguage(CIGSettings.Instance.Language);
    }

    public void ToggleMusic() {
        CIGSettings.Instance.MusicEnabled = !CIGSettings.Instance.MusicEnabled;
        CheckMusicButton();
    }

    public void ToggleSoundEffects() {
        CIGSettings.Instance.SoundEffectsEnabled = !CIGSettings.Instance.SoundEffectsEnabled;
        CheckSoundEffectsButton();
    }

    public void ToggleNotifications() {
        CIGSettings.Instance.NotificationsEnabled = !CIGSettings.Instance.NotificationsEnabled;
        CheckNotificationsButton();
    }

    public void ToggleEvents() {
        CIGSettings.Instance.TimedEventsEnabled = !CIGSettings.Instance.TimedEventsEnabled;
        // The popup closes first, and the scene then reloads to apply the changed events setting.
        ClosePopup(() => { UnityEngine.SceneManagement.SceneManager.LoadScene(LoadingScreenScene); });
    }

    public void OpenLanguages() {
        _fsm.SwitchState<LanguagePopupState>();
    }

    private void NewGameConfirmed() {
        // Marked before the scene load, so the loading screen starts a new game.
        CIGLoadingScreen.MarkNewGame();
        UnityEngine.SceneManagement.SceneManager.LoadScene(LoadingScreenScene);
    }

    public void NewGame() {
        // The confirmation is opened only after this popup has closed, with NewGameConfirmed
        // passed as its action.
        ClosePopup(() => {
            PopupManager.Instance.RequestFirstGenericPopup("option_demolish", Localization.Get("option_start_new_game"), Localization.Get("option_start_new_game_confirm"),
            Localization.Get("ok"), Localization.Get("cancel"), NewGameConfirmed);
        });
    }

    public void OpenOtherGames()
    {
        _fsm.SwitchState<OtherGamesPopupState>();
    }

    public void UpdateLanguage(Language language) {
        ((SettingsPopupView)View).SetLanguage(language);
        UpdateAllText();
    }

    void UpdateAllText() {
        // Refreshes the version line and all four toggle buttons from current settings.
        ShowVersionInfo();
        CheckMusicButton();
        CheckSoundEffectsButton();
        CheckNotificationsButton();
        CheckEventButton();
    }

    void ShowVersionInfo() {
        ((SettingsPopupView)View).SetVersionText(string.Format(Localization.Get("game_version"), CityIsland.VersionString));
    }

    /// <summary>
    /// Each Check method picks the on or off text key and the green or red sprite from the current
    /// flag.
    /// </summary>
    void CheckMusicButton() {
        if (CIGSettings.Instance.MusicEnabled) {
            ((SettingsPopupView)View).SetMusicText(Localization.Get("option_music_on"));
            ((SettingsPopupView)View).SetButtonSpriteColor(CIGEnums.CIGSettingsType.Music, GreenButton);
        }
        else {
            ((SettingsPopupView)View).SetMusicText(Localization.Get("option_music_off"));
            ((SettingsPopupView)View).SetButtonSpriteColor(CIGEnums.CIGSettingsType.Music, RedButton);
        }
    }

    void CheckSoundEffectsButton() {
        if (CIGSettings.Instance.SoundEffectsEnabled) {
            ((SettingsPopupView)View).SetEffectsText(Localization.Get("option_sfx_on"));
            ((SettingsPopupView)View).SetButtonSpriteColor(CIGEnums.CIGSettingsType.Sfx, GreenButton);
        }
        else {
            ((SettingsPopupView)View).SetEffectsText(Localization.Get("option_sfx_off"));
            ((SettingsPopupView)View).SetButtonSpriteColor(CIGEnums.CIGSettingsType.Sfx, RedButton);
        }
    }

    void CheckNotificationsButton() {
        if (CIGSettings.Instance.NotificationsEnabled) {
            ((SettingsPopupView)View).SetNotificationsText(Localization.Get("option_push_notifications_on"));
            ((SettingsPopupView)View).SetButtonSpriteColor(CIGEnums.CIGSettingsType.Notifications, GreenButton);
        }
        else {
            ((SettingsPopupView)View).SetNotificationsText(Localization.Get("option_push_notifications_off"));
            ((SettingsPopupView)View).SetButtonSpriteColor(CIGEnums.CIGSettingsType.Notifications, RedButton);
        }
    }

    void CheckEventButton() {
        if (CIGSettings.Instance.TimedEventsEnabled) {
            ((SettingsPopupView)View).SetEventText(Localization.Get("option_special_events_on"));
            ((SettingsPopupView)View).SetButtonSpriteColor(CIGEnums.CIGSettingsType.SpecialEvents, GreenButton);
        }
        else {
            ((SettingsPopupView)View).SetEventText(Localization.Get("option_special_events_off"));
            ((SettingsPopupView)View).SetButtonSpriteColor(CIGEnums.CIGSettingsType.SpecialEvents, RedButton);
        }
    }
}
