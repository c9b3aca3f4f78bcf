/*
 * Records in PlayerPrefs that a language was chosen explicitly, applies it to the settings,
 * refreshes the settings and HUD texts, then closes the popup.
 */
using UnityEngine;

using IXBERO.Core;

public class LanguagePopupState : PopupBaseState
{
    public void SelectLanguage(Language language)
    {
        PlayerPrefs.SetInt("ExplicitlySetALanguage", 1);
        CIGSettings.Instance.Language = language;
        this._fsm.GetComponentInChildren<SettingsPopupState>().UpdateLanguage(language);
        this._fsm.GetComponentInChildren<HUDState>().UpdateLanguage(language);
        ClosePopup();
    }
}
