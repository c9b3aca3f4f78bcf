/*
 * Shows the shop's category menu and keeps its sale icon and video button in step with the sale
 * and time boost managers. Init subscribes to both managers' events and OnDestroy unsubscribes;
 * Enter pushes the current values through the same handlers.
 */
using IXBERO.Core;

/// <summary>
/// The shop's category menu: each category opens ShopItemsPopupState on that tab.
/// </summary>
public class ShopPopupState : PopupBaseState
{
    public override void Init()
    {
        base.Init();
        SingletonMonobehaviour<CIGSaleManager>.Instance.SaleChanged += OnSaleChanged;
        SingletonMonobehaviour<CIGTimeBoostManager>.Instance.BoostIncreaseAvailable += OnBoostIncreaseAvailable;
    }

    private void OnDestroy()
    {
        // Each manager may already be gone at teardown, so IsAvailable is checked before
        // unsubscribing.
        if (SingletonMonobehaviour<CIGSaleManager>.IsAvailable)
            SingletonMonobehaviour<CIGSaleManager>.Instance.SaleChanged -= OnSaleChanged;
        if (SingletonMonobehaviour<CIGTimeBoostManager>.IsAvailable)
            SingletonMonobehaviour<CIGTimeBoostManager>.Instance.BoostIncreaseAvailable -= OnBoostIncreaseAvailable;
    }

    #region Public API

    public override void Enter(State oldState)
    {
        base.Enter(oldState);
        // The handlers are called with the current values so the view is right on each entry.
        OnSaleChanged(null, SingletonMonobehaviour<CIGSaleManager>.Instance.CurrentSale);
        OnBoostIncreaseAvailable(SingletonMonobehaviour<CIGTimeBoostManager>.Instance.BoostIncreaseIsAvailable);
    }

    public void OpenShop(CIGEnums.ShopType type)
    {
        ((ShopItemsPopupState)_fsm.SwitchState<ShopItemsPopupState>()).ShowShop(type);
    }

    /// <summary>The popups close first so the time boost's question shows at once.</summary>
    public void AskToWatchVideo()
    {
        SingletonMonobehaviour<PopupManager>.Instance.CloseRecursive(false);
        SingletonMonobehaviour<CIGTimeBoostManager>.Instance.AskPlayerToWatchVideo();
    }

    #endregion

    private void OnSaleChanged(CIGSaleManager.Sale oldSale, CIGSaleManager.Sale newSale)
    {
        ((ShopPopupView)View).SetSaleIcon(newSale.HasSale);
    }

    private void OnBoostIncreaseAvailable(bool available)
    {
        ((ShopPopupView)View).SetVideoButtonVisibility(available);
    }
}
