/*
 * A reward popup that shows either an achievement level's reward or a given currency amount, using
 * two reward slots. Tapping the dark overlay does not close it.
 */
using IXBEROEngine;

public class ReceiveRewardPopupView : PopupBaseView
{
	public UILabel TitleLabel;
	public UISprite IconSprite;
	public UIToggleImages Currency1Toggle;
	public UILabel Reward1;
	public UIToggleImages Currency2Toggle;
	public UILabel Reward2;
	
	#region Public API
	public override void OnBlackOverlayClicked()
	{
		//no-op disable the behaviour of the parent
	}

	public void UpdateValues(CIGAchievementManager.UnlockedAchievement unlockedAchievement)
	{
		AchievementLevel level = unlockedAchievement.Definition.GetLevel(unlockedAchievement.Level);
		float scaledTarget = unlockedAchievement.Definition.ScaledTarget(unlockedAchievement.Level);

		IconSprite.spriteName = unlockedAchievement.Definition.SpriteName;
		// The scaled target picks the singular or plural title key, and is then formatted into the
		// localized text.
		string titleKey = CIGUtilities.IsSingular(scaledTarget) ? unlockedAchievement.Definition.TitleSingular : unlockedAchievement.Definition.TitlePlural;
		string title = Localization.Get(titleKey);
		TitleLabel.text = string.Format(title, scaledTarget);
		UpdateCurrencies((level != null) ? level.Reward : Currencies.Zero);
	}

	public void SetCurrencyReward(Currencies currencies)
	{
		IconSprite.spriteName = "reward_smiles";
		TitleLabel.text = Localization.Get("you_received");
		UpdateCurrencies(currencies);
	}

	private void UpdateCurrencies(Currencies currency) {
		bool hasCash = currency.HasCash();
		bool hasGold = currency.HasGold();

		// Slot 1 shows cash when there is any, otherwise gold. Slot 2 shows gold and is visible
		// only when both exist: 100 cash and 5 gold fill both slots, while 5 gold alone fills only
		// slot 1.
		Reward1.text = Formatter.GameCurrency(currency.GetValue(hasCash ? "Cash" : "Gold"));
		Currency1Toggle.Toggle(!hasCash);
		
		Reward2.text = Formatter.GameCurrency(currency.GetValue("Gold"));
		Currency2Toggle.Toggle(true);
		Reward2.enabled = Currency2Toggle.enabled = hasCash && hasGold;
	}
	#endregion
}
