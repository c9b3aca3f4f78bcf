/*
 * A starter package popup that offers a cash pack and a diamond pack side by side with a live
 * countdown. Open goes ahead only while the state reports time left in the current deal; it then
 * starts a coroutine that rewrites the countdown label each second, and Close stops it.
 * UpdateDealOffers fills both packs' labels from their store products. SetPackageAvailable enables
 * or disables a pack's buttons, shows its sold overlay, and greys it out once.
 */
using System.Collections;
using IXBEROEngine;
using UnityEngine;

public class StartersPackagePopupView : PopupBaseView
{
	/// <summary>
	/// Suffix appended to sprite names to select their greyed variants.
	/// </summary>
	private const string GreyedOutKey = "_grey";
	
	[SerializeField]
	private UILabel _offerTimeLeftLabel;
	
	[SerializeField]
	[Header("Diamond deal details")]
	private GameObject _diamondPackObject;
	
	[SerializeField]
	private UILabel _diamondTitleLabel;
	
	[SerializeField]
	private UILabel _diamondValueLabel;
	
	[SerializeField]
	private UILabel _diamondBonusPercentageLabel;

	[SerializeField]
	private UILabel _diamondBonusTextLabel;
	
	[SerializeField]
	private UILabel _diamondExperienceAmountLabel;
	
	[SerializeField]
	private UILabel _diamondPriceLabel;
	
	[SerializeField]
	private GameObject _diamondSoldObject;
	
	[SerializeField]
	private UIButton _diamondWindowBackground;
	
	[SerializeField]
	private UISprite _diamondSprite;
	
	[SerializeField]
	private UISprite _diamondChestSprite;
	
	[SerializeField]
	private UISprite _diamondBonusSprite;
	
	[SerializeField]
	private UIButton _diamondGreenButton;
	
	
	[SerializeField]
	[Header("Cash deal details")]
	private GameObject _cashPackObject;
	
	[SerializeField]
	private UILabel _cashTitleLabel;
	
	[SerializeField]
	private UILabel _cashValueLabel;
	
	[SerializeField]
	private UILabel _cashBonusPercentageLabel;
	
	[SerializeField]
	private UILabel _cashBonusTextLabel;
	
	[SerializeField]
	private UILabel _cashExperienceAmountLabel;
	
	[SerializeField]
	private UILabel _cashPriceLabel;
	
	[SerializeField]
	private GameObject _cashSoldObject;
	
	[SerializeField]
	private UIButton _cashWindowBackground;
	
	[SerializeField]
	private UISprite _cashSprite;
	
	[SerializeField]
	private UISprite _cashPileSprite;
	
	[SerializeField]
	private UISprite _cashBonusSprite;
	
	[SerializeField]
	private UIButton _cashGreenButton;
	
	/// <summary>
	/// Handle of the running countdown so Close can stop it; it is null when no countdown runs.
	/// </summary>
	private Coroutine _countDownTimerRoutine;

	/// <summary>
	/// Set once a pack has been greyed, so the suffix is appended only once; a second pass would
	/// otherwise request names carrying the suffix twice.
	/// </summary>
	private bool _diamondGreyedOut;
	private bool _cashGreyedOut;

	/// <summary>
	/// Grey tones, adjustable in the inspector, that are applied when a pack is greyed out. Both
	/// defaults are fully opaque.
	/// </summary>
	[SerializeField]
	[Header("Grey out colors")]
	[Tooltip("Used for BonusPercentageLabels, BonusTextLabels and PriceLabels")]
	private Color32 _lightGrey = new Color32(197, 197, 197, 255);

	[SerializeField]
	[Tooltip("Used for TitleLabels, ValueLabels and ExperienceAmountLabels")]
	private Color32 _darkGrey = new Color32(99, 99, 99, 255);
	
	#region Public API
	public override void Open()
	{
	    // With no time left, the popup stays closed and no timer starts.
	    if (!(((StartersPackagePopupState)State).TimeLeftInCurrentDeal.TotalSeconds > 0f))
	        return;

		// Deal is still running -> Open Popup
		base.Open();
		
		// Start timer
		_countDownTimerRoutine = StartCoroutine(CountDownTimer());
	}

	public override void Close()
	{
		if (_countDownTimerRoutine != null)
		{
			StopCoroutine(_countDownTimerRoutine);
			_countDownTimerRoutine = null;
		}
		base.Close();
	}

    public void UpdateDealOffers(StoreProduct cashIAP, StoreProduct diamondIAP)
    {
        // Both products are required. If either is null, no label changes and a warning is logged.
        if (cashIAP == null || diamondIAP == null)
        {
            Debug.LogWarning("Could not setup StartersPackage View because one or both IAPs are null!");
            return;
        }

        _diamondValueLabel.text = Formatter.GameCurrency(diamondIAP.GetCurrencies().GetValue("Gold"));
        _diamondBonusPercentageLabel.text = string.Format(Localization.Get("percentage"), diamondIAP.BonusValue.ToString());
        _diamondExperienceAmountLabel.text = string.Format(Localization.Get("plus_x_xp_exclamation"), Formatter.GameCurrency(diamondIAP.GetCurrencies().GetValue("XP")));
        _diamondPriceLabel.text = diamondIAP.FormattedPrice;
        // The bonus text format receives an empty string, so only its fixed localized wording
        // shows.
        _diamondBonusTextLabel.text = string.Format(Localization.Get("purchase_bonus"), string.Empty);

        _cashValueLabel.text = Formatter.GameCurrency(cashIAP.GetCurrencies().GetValue("Cash"));
        _cashBonusPercentageLabel.text = string.Format(Localization.Get("percentage"), cashIAP.BonusValue.ToString());
        _cashExperienceAmountLabel.text = string.Format(Localization.Get("plus_x_xp_exclamation"), Formatter.GameCurrency(cashIAP.GetCurrencies().GetValue("XP")));
        _cashPriceLabel.text = cashIAP.FormattedPrice;
        _cashBonusTextLabel.text = string.Format(Localization.Get("purchase_bonus"), string.Empty);
    }
	
    public void OnDiamondPackClick()
    {
        ((StartersPackagePopupState) State).PurchaseDiamondPack();
    }

    public void OnCashPackClick()
    {
        ((StartersPackagePopupState) State).PurchaseCashPack();
    }

    public void SetPackageAvailable(CIGEnums.CurrencyType currencyType, bool isAvailable)
    {	
		GameObject objectToSetActive;
		GameObject objectToSetInactive;
		
        // Cash selects the cash pack objects; every other currency type selects the diamond pack.
        if (currencyType == CIGEnums.CurrencyType.Cash)
        {
			objectToSetActive = _cashPackObject;
			objectToSetInactive = _cashSoldObject;
			
			// Check if we need to save grey colors flag
			if (!isAvailable && !_cashGreyedOut)
			{
				// Greying switches the window background, the pack icons and the buy button to
				// suffixed sprite names. It recolors the labels too: light grey for bonus and
				// price, dark grey for title, value and XP.
				_cashWindowBackground.normalSprite += GreyedOutKey;
				_cashSprite.spriteName += GreyedOutKey;
				_cashPileSprite.spriteName += GreyedOutKey;
				_cashBonusSprite.spriteName += GreyedOutKey;
				
				_cashGreenButton.normalSprite += GreyedOutKey;
				
				_cashBonusPercentageLabel.color = _cashBonusTextLabel.color = _cashPriceLabel.color = _lightGrey;
				
				_cashValueLabel.color = _cashExperienceAmountLabel.color = _cashTitleLabel.color = _darkGrey;
				
				_cashGreyedOut = true;
			}
        }
        else
        {
			objectToSetActive = _diamondPackObject;
			objectToSetInactive = _diamondSoldObject;
			
			// Check if we need to save grey colors flag
			if (!isAvailable && !_diamondGreyedOut)
			{
				_diamondWindowBackground.normalSprite += GreyedOutKey;
				_diamondSprite.spriteName += GreyedOutKey;
				_diamondChestSprite.spriteName += GreyedOutKey;
				_diamondBonusSprite.spriteName += GreyedOutKey;
				
				_diamondGreenButton.normalSprite += GreyedOutKey;
				
				_diamondBonusPercentageLabel.color = _diamondBonusTextLabel.color = _diamondPriceLabel.color = _lightGrey;
				
				_diamondValueLabel.color = _diamondExperienceAmountLabel.color = _diamondTitleLabel.color = _darkGrey;
				
				_diamondGreyedOut = true;
			}
        }

        // The active UIButtons under the pack object follow availability, and the sold overlay
        // shows exactly when the pack is unavailable.
        var buttons = objectToSetActive.GetComponentsInChildren<UIButton>();
        for (int i = 0; i < buttons.Length; i++) 
        {
            buttons[i].isEnabled = isAvailable;
        }
		
		objectToSetInactive.SetActive(!isAvailable);
    }

    private IEnumerator CountDownTimer()
    {
        // The remaining time is read again on each pass, so changes in the state show up within a
        // second. The loop ends at zero, leaving the last positive value on the label.
        while (true)
        {
            var timeLeft = ((StartersPackagePopupState)State).TimeLeftInCurrentDeal;

            if (timeLeft.TotalSeconds > 0f)
            {
                _offerTimeLeftLabel.text = timeLeft.TotalSeconds.TimeLeftString();
                // Waits one second of scaled game time between label updates.
                yield return new WaitForSeconds(1f);
            }
            else
            {
                break;
            }
        }
    }

    #endregion
}
