/*
 * Runs a time-limited offer of two in-app products, a cash pack and a diamond pack, through four
 * states: idle before the tutorial, active after the tutorial, idle waiting for the server, and
 * active after a server call. Tutorial completion, store product changes and web-service pulls all
 * call TryShowDeal. TryShowDeal checks the requested state, sets the deal's start and end times,
 * requests the popup and starts a one-second countdown that stops the deal when its end time
 * passes. Purchases go through BuyPack and HandlePackBought, and buying both packs ends the deal.
 * The state, times and bought flags are saved through the Serializing component, and the HUD
 * buttons follow them.
 */
using IXBERO.Core;
using IXBERO.Storage;
using IXBEROEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(Serializing))]
public class StartersPackagePopupState : PopupBaseState
{
	/// <summary>
	/// Values are stored as ints and compared with &lt; in HandlePullRequest, so their order
	/// matters: both tutorial states sort below IdleBeforeServerCall.
	/// </summary>
	public enum StarterPackageState
	{
		IdleBeforeTutorial,
		ActiveAfterTutorial = 20,
		IdleBeforeServerCall = 30,
		ActiveAfterServerCall = 50
	}

	[SerializeField]
	private CIGTutorialManager _tutorialManager;

	[SerializeField]
	private CIGStore _store;

	[SerializeField]
	private Serializing _serializing;

	[SerializeField]
	private HUDState _hudState;

	[SerializeField]
	private LanguagePopupState _languageState;

	private bool _boughtDiamondPackage;

	private bool _boughtCashPackage;

	private StoreProduct _diamondPackIAP;

	private StoreProduct _cashPackIAP;

	private StarterPackageState _currentState;

	private Coroutine _dealCountDownTimer;

	/// <summary>
	/// Length in seconds used when the tutorial finishes or products change; 14400 (four hours)
	/// until the server's first-deal value replaces it.
	/// </summary>
	private double _dealDuration = DefaultOfferDuration;

	private const double DefaultOfferDuration = 14400.0;

	private const string StarterPackDealSecondsServerKey = "startersPackageDealSeconds";

	private const string FirstStarterPackDealSecondsServerKey = "starterpack_duration_seconds";

	private const string DiamondIapName = ".starterdiamonds";

	private const string CashIapName = ".startercash";

	private const string DealAlreadyDoneOnceKey = "starter_pack_done_once";

	private const string DealTimeStartKey = "starter_pack_time_start";

	private const string DealTimeEndKey = "starter_pack_time_end";

	private const string ActivatedAfterTutorialKey = "activatedAfterTutorial";

	private const string CurrentStateKey = "currentState";

	private const string DiamondPackageBoughtKey = "diamond_package_bought";

	private const string CashPackageBoughtKey = "cash_package_bought";

	/// <summary>
	/// MinValue marks no deal times; StopDeal resets both dates to it.
	/// </summary>
	private DateTime _dealInitializedDate = DateTime.MinValue;

	private DateTime _dealEndingDate = DateTime.MinValue;

	/// <summary>
	/// Makes OnDeserialize schedule the delayed replay at most once per instance.
	/// </summary>
	private bool _firstRunOfSession = true;

	private bool Expired
	{
		get
		{
			// Only an active state can expire, so after StopDeal the deal never counts as expired,
			// even though its dates are MinValue.
			if ((_currentState == StarterPackageState.ActiveAfterTutorial || _currentState == StarterPackageState.ActiveAfterServerCall) && _dealEndingDate <= DateTime.UtcNow)
			{
				return true;
			}
			return false;
		}
	}

	private void OnDestroy()
	{
		if (SingletonMonobehaviour<CIGWebService>.IsAvailable)
		{
			SingletonMonobehaviour<CIGWebService>.Instance.PullRequestCompleted -= HandlePullRequest;
		}
		if (_tutorialManager != null)
		{
			_tutorialManager.TutorialFinishedEvent -= HandleTutorialFinished;
		}
		if (_store != null)
		{
			_store.ProductsChanged -= HandleProductsChanged;
		}
	}

	public override void Init()
	{
		base.Init();
		_hudState.HideStarterPackageCashButton();
		_hudState.HideStarterPackageDiamondButton();
		// These handlers are added before the expiry check, so they stay attached even when Init
		// returns early.
		SingletonMonobehaviour<CIGWebService>.Instance.PullRequestCompleted += HandlePullRequest;
		_store.ProductsChanged += HandleProductsChanged;
		if (Expired)
		{
			return;
		}
		// A player who finished the tutorial before any deal skips straight to waiting for the
		// server deal.
		if (_currentState == StarterPackageState.IdleBeforeTutorial && _tutorialManager.IsFinished)
		{
			SetCurrentState(StarterPackageState.IdleBeforeServerCall);
		}
		if (!_tutorialManager.IsFinished)
		{
			_tutorialManager.TutorialFinishedEvent += HandleTutorialFinished;
		}
		RetrieveIAPProducts();
	}

	public override void Enter(State oldState)
	{
		base.Enter(oldState);
		UpdateStartersPackageView();
	}

	public void PurchaseCashPack()
	{
		BuyPack(_cashPackIAP, HandlePackBought);
	}

	public void PurchaseDiamondPack()
	{
		BuyPack(_diamondPackIAP, HandlePackBought);
	}

	public TimeSpan TimeLeftInCurrentDeal
	{
		get
		{
			// Zero after the end time and when no deal is set, because the end is then MinValue.
			if (_dealEndingDate > DateTime.UtcNow)
			{
				return _dealEndingDate - DateTime.UtcNow;
			}
			return TimeSpan.Zero;
		}
	}

	private void BuyPack(StoreProduct currentProduct, Action<bool, StoreProduct> action = null)
	{
		// A loading popup appears first; the store callback then replaces it with the success or
		// failure popup.
		SingletonMonobehaviour<PopupManager>.Instance.ShowOrUpdateGenericPopup(null, null, Localization.Get("social_loading"));
		_store.PurchaseProduct(currentProduct, delegate(bool success, string orderId)
		{
			Action reportResult = delegate
			{
				if (action != null)
				{
					action(success, currentProduct);
				}
			};
			if (success)
			{
				Currencies currencies = currentProduct.GetCurrencies();
				CIGGameState gameState = SingletonMonobehaviour<GameState>.InstanceAs<CIGGameState>();
				// Without a game state, the bought currencies are kept in forever storage under
				// UnprocessedPurchase. The order is then removed from the purchase database and
				// all storage is saved before the popup shows.
				if (gameState != null)
				{
					gameState.GiveCurrencies(currencies);
				}
				else
				{
					Storage.Get(StorageLifecycle.Forever).Root["UnprocessedPurchase"] = currencies;
				}
				PurchaseDatabase.RemovePurchase(orderId);
				Storage.SaveAll(false);
				if (SingletonMonobehaviour<PopupManager>.IsAvailable)
				{
					// reportResult is passed as every popup callback, so the caller's action runs
					// however the popup closes. If PopupManager is unavailable, no popup opens and
					// the action is not called.
					SingletonMonobehaviour<PopupManager>.Instance.ShowOrUpdateGenericPopup(null, Localization.Get("build_purchase_succeeded_title"), string.Format(Localization.Get("build_purchase_succeeded_message"), currencies.LocalizedString()), Localization.Get("ok"), null, reportResult, reportResult, reportResult);
				}
			}
			else if (SingletonMonobehaviour<PopupManager>.IsAvailable)
			{
				SingletonMonobehaviour<PopupManager>.Instance.ShowOrUpdateGenericPopup(null, Localization.Get("build_purchase_failed_title"), Localization.Get("build_purchase_failed_message"), Localization.Get("ok"), null, reportResult, reportResult, reportResult);
			}
		});
	}

	private bool RetrieveIAPProducts()
	{
		if (_store == null)
		{
			UnityEngine.Debug.LogWarning("Could not assemble IAP products because store is not found. Closing starterspackage deal now!");
			return false;
		}
		// Products are matched by a substring of their identifier. The method returns true only
		// when both are found, and SetCurrentState needs that to enter an active state.
		_diamondPackIAP = _store.GetProductByContainingString(DiamondIapName);
		_cashPackIAP = _store.GetProductByContainingString(CashIapName);
		if (_diamondPackIAP != null && _cashPackIAP != null)
		{
			return true;
		}
		if (_diamondPackIAP == null)
		{
			UnityEngine.Debug.LogWarning("Could not get the Diamond Pack IAP for Starterspackage");
		}
		if (_cashPackIAP == null)
		{
			UnityEngine.Debug.LogWarning("Could not get the Cash Pack IAP for Starterspackage");
		}
		return false;
	}

	/// <summary>
	/// Replays the saved deal with its saved length, but only when both dates are set and the end
	/// is after the start.
	/// </summary>
	private IEnumerator ShowDealInSeconds(StarterPackageState newState, float waitTime)
	{
		yield return new WaitForSeconds(waitTime);
		if (_dealInitializedDate > DateTime.MinValue && _dealEndingDate > _dealInitializedDate)
		{
			TryShowDeal((_dealEndingDate - _dealInitializedDate).TotalSeconds, newState);
		}
	}

	private bool TryShowDeal(double offerTimeSeconds, StarterPackageState newState)
	{
		bool dealStarted = true;
		// Idle targets and expired deals are rejected before anything changes.
		if ((newState != StarterPackageState.ActiveAfterTutorial && newState != StarterPackageState.ActiveAfterServerCall) || Expired)
		{
			return false;
		}
		if (newState == StarterPackageState.ActiveAfterTutorial)
		{
			// Only a fresh tutorial deal from IdleBeforeTutorial starts the clock. An already
			// active tutorial deal that is replayed clears dealStarted, so it keeps its saved
			// times and bought flags.
			if (_currentState == StarterPackageState.IdleBeforeTutorial)
			{
				_dealInitializedDate = DateTime.UtcNow;
				_dealEndingDate = _dealInitializedDate.AddSeconds(offerTimeSeconds);
				_serializing.Serialize();
			}
			else
			{
				dealStarted = false;
			}
		}
		switch (_currentState)
		{
		case StarterPackageState.IdleBeforeTutorial:
			if (newState != StarterPackageState.IdleBeforeTutorial && newState != StarterPackageState.ActiveAfterTutorial)
			{
				return false;
			}
			break;
		case StarterPackageState.ActiveAfterServerCall:
			// A running server deal is not replaced by a shorter offer: with a current length of
			// 3600 s, an offer of 1800 returns false, while 7200 restarts the deal from now and
			// clears both bought flags.
			if (_dealInitializedDate > DateTime.MinValue && _dealEndingDate > DateTime.MinValue && offerTimeSeconds < (_dealEndingDate - _dealInitializedDate).TotalSeconds)
			{
				return false;
			}
			break;
		}
		if (dealStarted)
		{
			_dealInitializedDate = DateTime.UtcNow;
			_dealEndingDate = _dealInitializedDate.AddSeconds(offerTimeSeconds);
			_boughtDiamondPackage = false;
			_boughtCashPackage = false;
		}
		// The popup is requested only when the state was set. The view refresh, timer restart and
		// save still run, and the method returns true either way.
		if (SetCurrentState(newState))
		{
			SingletonMonobehaviour<PopupManager>.Instance.RequestFirstPopup<StartersPackagePopupState>();
		}
		UpdateStartersPackageView();
		ResetCountDownTimer();
		_serializing.Serialize();
		return true;
	}

	private void StopDeal()
	{
		// Returning to IdleBeforeServerCall leaves room for a later server pull to start a new
		// deal.
		SetCurrentState(StarterPackageState.IdleBeforeServerCall);
		_dealEndingDate = DateTime.MinValue;
		_dealInitializedDate = DateTime.MinValue;
		_hudState.HideStarterPackageCashButton();
		_hudState.HideStarterPackageDiamondButton();
		_serializing.Serialize();
		ClosePopup();
	}

	private void UpdateStartersPackageView()
	{
		((StartersPackagePopupView)View).UpdateDealOffers(_cashPackIAP, _diamondPackIAP);
		((StartersPackagePopupView)View).SetPackageAvailable(CIGEnums.CurrencyType.Cash, !_boughtCashPackage);
		((StartersPackagePopupView)View).SetPackageAvailable(CIGEnums.CurrencyType.Gold, !_boughtDiamondPackage);
		if (_boughtCashPackage || Expired)
		{
			_hudState.HideStarterPackageCashButton();
		}
		else
		{
			_hudState.ShowStarterPackageCashButton(_cashPackIAP);
		}
		if (_boughtDiamondPackage || Expired)
		{
			_hudState.HideStarterPackageDiamondButton();
		}
		else
		{
			_hudState.ShowStarterPackageDiamondButton(_diamondPackIAP);
		}
	}

	private bool SetCurrentState(StarterPackageState newState)
	{
		// Setting the same state succeeds without side effects. Idle targets always succeed and
		// close the popup. Active targets succeed only when both products are found, and the view
		// is refreshed before the state changes.
		if (newState == _currentState)
		{
			return true;
		}
		switch (newState)
		{
		case StarterPackageState.IdleBeforeTutorial:
		case StarterPackageState.IdleBeforeServerCall:
			_currentState = newState;
			ClosePopup();
			return true;
		case StarterPackageState.ActiveAfterTutorial:
		case StarterPackageState.ActiveAfterServerCall:
			if (RetrieveIAPProducts())
			{
				UpdateStartersPackageView();
				_currentState = newState;
				return true;
			}
			return false;
		default:
			return false;
		}
	}

	private void OnLocalizationLanguageChanged(string newLanguage)
	{
		UpdateStartersPackageView();
	}

	private void HandleProductsChanged(List<StoreProduct> oldProducts, List<StoreProduct> newProducts)
	{
		// Refreshes the cached product references, which may have been missing before, then offers
		// the tutorial deal once the tutorial is done.
		RetrieveIAPProducts();
		if (_tutorialManager.IsFinished)
		{
			TryShowDeal(_dealDuration, StarterPackageState.ActiveAfterTutorial);
		}
	}

	private void HandlePullRequest()
	{
		// During the tutorial phases the server's first-deal length replaces _dealDuration. If a
		// deal has already started, its end is recalculated from its start: a deal started at
		// 10:00 with 7200 seconds now ends at 12:00.
		if (_currentState < StarterPackageState.IdleBeforeServerCall)
		{
			double dealEndingDateInSeconds;
			if (double.TryParse(SingletonMonobehaviour<CIGWebService>.Instance.GetApiProperty(FirstStarterPackDealSecondsServerKey), out dealEndingDateInSeconds))
			{
				_dealDuration = dealEndingDateInSeconds;
				if (_dealInitializedDate > DateTime.MinValue)
				{
					_dealEndingDate = _dealInitializedDate.AddSeconds(dealEndingDateInSeconds);
				}
				_serializing.Serialize();
			}
			// IdleBeforeTutorial stops here; an active tutorial deal goes on to the server-deal
			// check below.
			if (_currentState != StarterPackageState.ActiveAfterTutorial)
			{
				return;
			}
		}
		double dealDurationInSeconds;
		// A missing or unparsable property leaves everything unchanged.
		if (double.TryParse(SingletonMonobehaviour<CIGWebService>.Instance.GetApiProperty(StarterPackDealSecondsServerKey), out dealDurationInSeconds))
		{
			TryShowDeal(dealDurationInSeconds, StarterPackageState.ActiveAfterServerCall);
		}
	}

	private void HandleTutorialFinished()
	{
		// Unsubscribes first so this runs only once per subscription.
		_tutorialManager.TutorialFinishedEvent -= HandleTutorialFinished;
		if (_currentState == StarterPackageState.IdleBeforeTutorial)
		{
			TryShowDeal(_dealDuration, StarterPackageState.ActiveAfterTutorial);
		}
		else
		{
			UnityEngine.Debug.LogError("Something has gone wrong, a tutorial cannot be finished twice or more!");
		}
	}

	private void HandlePackBought(bool success, StoreProduct package)
	{
		if (success)
		{
			// The pack is identified by the same identifier substring used to find it. After both
			// packs are bought the whole deal stops; otherwise only that pack's HUD button is
			// hidden. Failed purchases change nothing.
			if (package.Identifier.Contains(DiamondIapName))
			{
				((StartersPackagePopupView)View).SetPackageAvailable(CIGEnums.CurrencyType.Gold, false);
				_boughtDiamondPackage = true;
				if (_boughtCashPackage)
				{
					StopDeal();
				}
				else
				{
					_hudState.HideStarterPackageDiamondButton();
				}
			}
			else if (package.Identifier.Contains(CashIapName))
			{
				((StartersPackagePopupView)View).SetPackageAvailable(CIGEnums.CurrencyType.Cash, false);
				_boughtCashPackage = true;
				if (_boughtDiamondPackage)
				{
					StopDeal();
				}
				else
				{
					_hudState.HideStarterPackageCashButton();
				}
			}
			_serializing.Serialize();
		}
	}

	private void ResetCountDownTimer()
	{
		// Stops any earlier countdown so only one runs at a time.
		if (_dealCountDownTimer != null)
		{
			StopCoroutine(_dealCountDownTimer);
			_dealCountDownTimer = null;
		}
		_dealCountDownTimer = StartCoroutine(DealCountDownTimer());
	}

	private IEnumerator DealCountDownTimer()
	{
		while (true)
		{
			yield return new WaitForSeconds(1f);
			// Checks once a second; when the end time has passed, it stops the deal and clears the
			// handle.
			if (_dealEndingDate <= DateTime.UtcNow)
			{
				break;
			}
		}
		StopDeal();
		_dealCountDownTimer = null;
	}

	private void OnApplicationQuit()
	{
		_serializing.Serialize();
	}

	/// <summary>
	/// Saves when the app goes into the background, not when it resumes.
	/// </summary>
	private void OnApplicationPause(bool pause)
	{
		if (pause)
		{
			_serializing.Serialize();
		}
	}

	protected void OnSerialize(Dictionary<string, object> values)
	{
		// Dates are stored as ToBinary longs, which keep the DateTimeKind, and the state as its
		// int value.
		values[DealTimeStartKey] = _dealInitializedDate.ToBinary();
		values[DealTimeEndKey] = _dealEndingDate.ToBinary();
		values[CurrentStateKey] = (int)_currentState;
		values[DiamondPackageBoughtKey] = _boughtDiamondPackage;
		values[CashPackageBoughtKey] = _boughtCashPackage;
	}

	protected void OnDeserialize(Dictionary<string, object> values)
	{
		object value;
		// Each key applies only if present with the exact type. The order matters: the end date
		// and the state load before the bought flags, so the HUD choices and the Expired checks
		// below use the loaded values.
		if (values.TryGetValue(DealTimeEndKey, out value) && value is long)
		{
			_dealEndingDate = DateTime.FromBinary((long)value);
		}
		if (values.TryGetValue(DealTimeStartKey, out value) && value is long)
		{
			_dealInitializedDate = DateTime.FromBinary((long)value);
		}
		if (values.TryGetValue(CurrentStateKey, out value) && value is int)
		{
			_currentState = (StarterPackageState)(int)value;
		}
		if (values.TryGetValue(DiamondPackageBoughtKey, out value) && value is bool)
		{
			_boughtDiamondPackage = (bool)value;
			if (_currentState == StarterPackageState.ActiveAfterTutorial || _currentState == StarterPackageState.ActiveAfterServerCall)
			{
				if (_boughtDiamondPackage || Expired)
				{
					_hudState.HideStarterPackageDiamondButton();
				}
				else
				{
					_hudState.ShowStarterPackageDiamondButton(_diamondPackIAP);
				}
			}
			else
			{
				_hudState.HideStarterPackageDiamondButton();
			}
		}
		if (values.TryGetValue(CashPackageBoughtKey, out value) && value is bool)
		{
			_boughtCashPackage = (bool)value;
			if (_currentState == StarterPackageState.ActiveAfterTutorial || _currentState == StarterPackageState.ActiveAfterServerCall)
			{
				if (_boughtCashPackage || Expired)
				{
					_hudState.HideStarterPackageCashButton();
				}
				else
				{
					_hudState.ShowStarterPackageCashButton(_cashPackIAP);
				}
			}
			else
			{
				_hudState.HideStarterPackageCashButton();
			}
		}
		// After load, schedules a replay one second later unless both packs were bought or the
		// deal has expired.
		if (_firstRunOfSession && (!_boughtCashPackage || !_boughtDiamondPackage) && !Expired)
		{
			_firstRunOfSession = false;
			StartCoroutine(ShowDealInSeconds(_currentState, 1f));
		}
	}
}
