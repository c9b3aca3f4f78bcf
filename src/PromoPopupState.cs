/*
 * Keeps one promo game preloaded and shows its popup when the scheduler raises ShowPromoPopup, but
 * only if the conditions are met. Closing the popup clears the promo and loads another, and
 * OnDestroy unsubscribes from the scheduler.
 */
using IXBERO.Core;
using IXBERO.Promo;
using IXBEROEngine;
using UnityEngine;

public class PromoPopupState : PopupBaseState
{
	[SerializeField] SparkSocGames ssGames;

	private SparkSocGame promoGame = null;
	private INativeBindings native;

	public override void Init()
	{
		base.Init();
		native = Singleton<MultiplatformManager>.Instance.NativeBindings;
		ssGames.Initialise("YOUR_APP_BUNDLE_ID", native.OpenAppInStore, native.IsAppInstalled);

		PreloadPromo();
		SingletonMonobehaviour<SparkSocGamesPopupScheduler>.Instance.ShowPromoPopup += TryShowPromoPopup;
	}

	public void OnDestroy()
	{
		if(SingletonMonobehaviour<SparkSocGamesPopupScheduler>.IsAvailable)
			SingletonMonobehaviour<SparkSocGamesPopupScheduler>.Instance.ShowPromoPopup -= TryShowPromoPopup;
	}

	public void TryShowPromoPopup()
	{
		CIGGameState gameState = SingletonMonobehaviour<GameState>.InstanceAs<CIGGameState>();
		// Needs a loaded promo, more than 10 seconds since the level loaded, and player level 10
		// or higher.
		if(IsPreloaded && Time.timeSinceLevelLoad > 10.0f && gameState != null && gameState.Level >= 10)
		{
			PopupManager.Instance.RequestPopup<PromoPopupState>();
			// Tells the scheduler the promo was shown.
			SingletonMonobehaviour<SparkSocGamesPopupScheduler>.Instance.DidShowPromo();
		}
	}

	public override void Enter(State oldState, bool openView)
	{
		base.Enter(oldState, openView);
		((PromoPopupView)View).SetPromoGame(promoGame);
	}

	public override void ClosePopup(System.Action callback, bool animate, bool synchronous)
	{
		base.ClosePopup(callback, animate, synchronous);
		// The new promo arrives later, so IsPreloaded stays false until the callback runs.
		PreloadPromo(); // Preload another one
	}

	public void OpenPromoInStore()
	{
		if(promoGame != null)
			promoGame.OpenInAppStore();
	}

	private void PreloadPromo()
	{
		// Cleared first so no stale promo is shown; the lambda parameter hides the field, hence
		// this.promoGame below.
		promoGame = null;
		ssGames.GetPromoItem(promoGame =>
		{
			this.promoGame = promoGame;
		});
	}

	public bool IsPreloaded
	{
		get { return promoGame != null; }
	}
}
