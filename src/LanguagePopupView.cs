using UnityEngine;

public class LanguagePopupView : PopupBaseView
{
    public LanguagePopupView()
    {
    }

    /// <summary>
    /// Clicks on objects without a LanguageItem are ignored.
    /// </summary>
    public void OnLanguageSelected(GameObject go)
    {
        LanguageItem component = go.GetComponent<LanguageItem>();
        if (component != null)
        {
            (base.State as LanguagePopupState).SelectLanguage(Language.Get(component.language));
        }
    }

    public override void Open()
    {
        base.Open();
        // The grid is repositioned on every open. A missing grid is allowed.
        UIGridPivot componentInChildren = base.GetComponentInChildren<UIGridPivot>();
        if (componentInChildren != null)
        {
            componentInChildren.Reposition();
        }
    }
}
