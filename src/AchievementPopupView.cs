/*
 * Fills an achievement popup from one AchievementDefinition. The icon is resized to fit a 175 by
 * 175 box while keeping its aspect ratio. If every level is done, the popup shows a maxed-out
 * layout with a fixed 350 background and no rewards. Otherwise it shows the title, progress bar,
 * count text and up to two reward labels for the current level. The first call records the
 * background's designed height so later calls can restore it after a maxed-out call changed it.
 */
using IXBEROEngine;
using System;
using UnityEngine;

public class AchievementPopupView : PopupBaseView
{
	public UILabel TitleLabel;

	public UISprite IconSprite;

	public UIProgressBar ProgressBar;

	public UILabel ProgressAmountLabel;

	public UIToggleImages Currency1Toggle;

	public UILabel Reward1;

	public UIToggleImages Currency2Toggle;

	public UILabel Reward2;

	public UILabel ReceiveLabel;

	public UISprite Background;

	private CIGEnums.AchievementType aType;

	/// <summary>
	/// Box the icon is fitted into, in UI pixels.
	/// </summary>
	private Rect _maxIconBounds = new Rect(0f, 0f, 175f, 175f);

	private int _backgroundHeight;

	public void UpdateValues(AchievementDefinition achievement)
	{
		IconSprite.spriteName = achievement.SpriteName;
		UISpriteData atlasSprite = IconSprite.GetAtlasSprite();
		// Padding is included so the fitted icon keeps the same proportions as its full atlas
		// cell, not just the trimmed pixels.
		Rect sizeKepperRect = new Rect(0f, 0f, atlasSprite.width + atlasSprite.paddingLeft + atlasSprite.paddingRight, atlasSprite.height + atlasSprite.paddingBottom + atlasSprite.paddingTop);
		Rect rect = CIGUtilities.KeepRectInsideBoundsWhileKeepingAspectRatio(_maxIconBounds, sizeKepperRect);
		// The int casts truncate the fitted size, so a fitted height of 87.5 becomes 87.
		IconSprite.width = (int)rect.width;
		IconSprite.height = (int)rect.height;
		// Zero means not captured yet; it is captured once so the 350 set for maxed achievements
		// never overwrites the designed height.
		if (_backgroundHeight == 0)
		{
			_backgroundHeight = Background.height;
		}
		// Level reaching the count of Levels means there is no next target to show.
		if (achievement.Level >= achievement.Levels.Count)
		{
			// The plural title is formatted with an empty string so its placeholder disappears.
			TitleLabel.text = string.Format(Localization.Get(achievement.TitlePlural), string.Empty);
			ProgressBar.value = 1f;
			ProgressAmountLabel.text = Localization.Get("maxed_out");
			Reward1.text = Reward2.text = string.Empty;
			Currency2Toggle.enabled = Currency1Toggle.enabled = ReceiveLabel.enabled = false;
			Background.height = 350;
			return;
		}
		// Re-enables what the maxed branch turned off, since the same view can be reused for
		// another achievement.
		Currency1Toggle.enabled = ReceiveLabel.enabled = true;
		Background.height = _backgroundHeight;
		float valueF = achievement.ScaledValue;
		float targetF = achievement.ScaledTarget(achievement.Level);
		// The target decides the wording, so a target of 1 picks TitleSingular and 5 picks
		// TitlePlural.
		string titleText = Localization.Get(CIGUtilities.IsSingular(targetF) ? achievement.TitleSingular : achievement.TitlePlural);
		TitleLabel.text = string.Format(titleText, targetF);
		// For example, value 30 and target 120 fill the bar to 0.25, and the text floors both, so
		// 30.7 of 120 shows "30/120".
		ProgressBar.value = valueF / targetF;
		ProgressAmountLabel.text = string.Format("{0}/{1}", Mathf.Floor(valueF), Mathf.Floor(targetF));
		Currencies rewards;
		if (achievement.Level >= achievement.Levels.Count)
		{
			rewards = Currencies.Zero;
		}
		else
		{
			rewards = achievement.Levels[achievement.Level].Reward;
		}
		// Slot 1 shows cash when the reward has any, otherwise gold, and its toggle switches to
		// the gold image when there is no cash. Slot 2 always shows gold and stays visible only
		// when the reward has both.
		bool hasCash = CIGUtilities.HasCash(rewards);
		bool hasGold = CIGUtilities.HasGold(rewards);
		Reward1.text = IXBEROEngine.Formatter.GameCurrency(rewards.GetValue(hasCash ? "Cash" : "Gold"));
		Currency1Toggle.Toggle(!hasCash);
		Reward2.text = IXBEROEngine.Formatter.GameCurrency(rewards.GetValue("Gold"));
		Currency2Toggle.Toggle(true);
		Currency2Toggle.enabled = Reward2.enabled = hasCash && hasGold;
	}
}
