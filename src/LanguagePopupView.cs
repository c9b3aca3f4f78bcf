/*
 * Language list popup. A clicked item's LanguageItem is resolved through Language.Get and handed
 * to LanguagePopupState, and a clicked object without a LanguageItem is ignored. Open runs the
 * base opening first, then lays out the child grid if there is one.
 */
using UnityEngine;

public class LanguagePopupView : PopupBaseView
{
    public void OnLanguageSelected(GameObject go)
    {
        LanguageItem languageItem = go.GetComponent<LanguageItem>();
        if (languageItem != null)
        {
            (base.State as LanguagePopupState).SelectLanguage(Language.Get(languageItem.language));
        }
    }

    public override void Open()
    {
        base.Open();
        UIGridPivot grid = base.GetComponentInChildren<UIGridPivot>();
        if (grid != null)
        {
            grid.Reposition();
        }
    }
}
