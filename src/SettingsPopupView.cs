/*
 * A settings popup view. Its click handlers cast the state to the settings state and forward the
 * toggle, language, new-game and other-games actions. Its setters let the state write the button
 * labels, the version text, the language flag and each toggle button's normal sprite. The view
 * keeps no settings of its own; every value comes from the state.
 */
using System;
using UnityEngine;

public class SettingsPopupView : PopupBaseView
{
    /// <summary>
    /// Labels that the state fills with the current setting texts through the Set methods.
    /// </summary>
    [SerializeField]
    private UILabel _musicButtonText;
    [SerializeField]
    private UILabel _effectsButtonText;
    [SerializeField]
    private UILabel _notificationsButtonText;
    [SerializeField]
    private UILabel _eventButtonText;
    [SerializeField]
    private UILabel _languageButtonText;
    [SerializeField]
    private UISprite _languageIcon;

    [SerializeField]
    private UILabel _versionText;

    /// <summary>
    /// One button per setting type, each with a normal sprite that SetButtonSpriteColor swaps.
    /// </summary>
    [SerializeField]
    [Space(10)]
    private UIButton _musicButton;
    [SerializeField]
    private UIButton _effectsButton;
    [SerializeField]
    private UIButton _notificationsButton;
    [SerializeField]
    private UIButton _specialEventsButton;


    #region Public API

    public void OnMusicClicked()
    {
        ((SettingsPopupState)State).ToggleMusic();
    }

    public void OnEffectsClicked()
    {
        ((SettingsPopupState)State).ToggleSoundEffects();
    }

    public void OnNotificationsClicked()
    {
        ((SettingsPopupState)State).ToggleNotifications();
    }

    public void OnLanguageClicked()
    {
        ((SettingsPopupState)State).OpenLanguages();
    }

    public void OnNewGameClicked()
    {
        ((SettingsPopupState)State).NewGame();
    }

    public void OnOtherGamesClicked()
    {
        ((SettingsPopupState)State).OpenOtherGames();
    }

    public void OnEventsClicked()
    {
        ((SettingsPopupState)State).ToggleEvents();
    }

    public void SetEventText(string text)
    {
        _eventButtonText.text = text;
    }

    public void SetMusicText(string text)
    {
        _musicButtonText.text = text;
    }

    public void SetNotificationsText(string text)
    {
        _notificationsButtonText.text = text;
    }

    public void SetEffectsText(string text)
    {
        _effectsButtonText.text = text;
    }

    public void SetVersionText(string text)
    {
        _versionText.text = text;
    }

    public void SetLanguage(Language language)
    {
        // With no language, the flag sprite is cleared; in both cases the label comes from the
        // localized current language name.
        if (language == null)
        {
            _languageButtonText.text = Localization.Get("current_language_name");
            _languageIcon.spriteName = null;
        }
        else
        {
            _languageButtonText.text = Localization.Get("current_language_name");
            _languageIcon.spriteName = language.FlagSprite;
        }
    }

    /// <summary>
    /// Chooses the button for one of the four setting types and sets its normal sprite to the given
    /// name. Any other type throws ArgumentOutOfRangeException.
    /// </summary>
    public void SetButtonSpriteColor(CIGEnums.CIGSettingsType settingsType, string spriteName)
    {
        UIButton button = null;

        if (settingsType == CIGEnums.CIGSettingsType.Music)
        {
            button = _musicButton;
        }
        else if (settingsType == CIGEnums.CIGSettingsType.Sfx)
        {
            button = _effectsButton;
        }
        else if (settingsType == CIGEnums.CIGSettingsType.Notifications)
        {
            button = _notificationsButton;
        }
        else if (settingsType == CIGEnums.CIGSettingsType.SpecialEvents)
        {
            button = _specialEventsButton;
        }
        else
        {
            throw new ArgumentOutOfRangeException("settingsType", settingsType, @"There is no such setting in the enum CIGSettingsType.");
        }
        
        // Check if we have a valid button we can switch.
        if (button == null)
        {
            // A setting whose button field is unassigned in the inspector is skipped without
            // error.
            return;
        }
        SwitchButtonSprite(button, spriteName);
        
    }
    #endregion

    private void SwitchButtonSprite(UIButton button, string spriteName)
    {
		// Only the idle sprite changes; the button's other state sprites stay as they are.
		button.normalSprite = spriteName;
    }
}
