/*
 * Confirmation bar whose OK, cancel and flip clicks go straight to HUDConfirmState, with an
 * optional hint label above it. SetHintText shows the hint, HideHint hides it, and
 * SetFlipButtonVisible toggles only the flip button.
 */
using UnityEngine;

public class HUDConfirmView : GUIView
{
    public UILabel hintLabel;

    public UIButton okButton;

    public UIButton cancelButton;

    public UIButton flipButton;

    public override void Close()
    {
        base.Close();
    }

    public void HideHint()
    {
        this.hintLabel.gameObject.SetActive(false);
    }

    public override void Init()
    {
        base.Init();
    }

    public void OnCancelButtonClicked()
    {
        (base.State as HUDConfirmState).CancelClicked();
    }

    public void OnFlipButtonClicked()
    {
        (base.State as HUDConfirmState).FlipClicked();
    }

    public void OnOKButtonClicked()
    {
        (base.State as HUDConfirmState).OKClicked();
    }

    public override void Open()
    {
        base.Open();
    }

    public void SetFlipButtonVisible(bool visible)
    {
        this.flipButton.gameObject.SetActive(visible);
    }

    /// <summary>
    /// The label is activated before its text is set, so a hint shows again even after HideHint.
    /// </summary>
    public void SetHintText(string text)
    {
        this.hintLabel.gameObject.SetActive(true);
        this.hintLabel.text = text;
    }
}
