/*
 * Shows six localized ad-explanation lines and a button that counts down in seconds. The button
 * stays disabled until the count reaches zero, and until then clicks on the dark overlay do not
 * close the popup.
 */
using System;
using UnityEngine;

[Obsolete]
public class AdInfoPopupView : PopupBaseView
{
	public UIButton button;

	public UISprite buttonSprite;

	public UILabel buttonLabel;

	public UILabel mainTextLabel;

	private string InfoTextFormat = "ads_explain_{0}";

	private string SecondsFormat = "({0})";

	private string ContinueKey = "continue_message";

	public override void Init()
	{
		base.Init();
		button.isEnabled = false;
	}

	public override void OnBlackOverlayClicked()
	{
		// The overlay closes the popup only once the countdown has enabled the button.
		if (button.isEnabled)
		{
			base.OnBlackOverlayClicked();
		}
	}

	public void DidEnterState()
	{
		string mainText = string.Empty;
		// Reads keys ads_explain_1 through ads_explain_6 and joins them with newlines.
		for (int i = 1; i <= 6; i++)
		{
			if (mainText.Length > 0)
			{
				mainText += "\n";
			}
			mainText += Localization.Get(string.Format(InfoTextFormat, i));
		}
		mainTextLabel.text = mainText;
	}

	public void UpdateSeconds(int seconds)
	{
		// For example, 5 shows "(5)"; zero or less shows the continue text and enables the button.
		if (seconds > 0)
		{
			buttonLabel.text = string.Format(SecondsFormat, seconds);
			button.isEnabled = false;
		}
		else
		{
			buttonLabel.text = Localization.Get(ContinueKey);
			button.isEnabled = true;
		}
	}
}
