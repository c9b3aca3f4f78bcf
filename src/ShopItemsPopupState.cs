/*
 * Acts as data source for a recycled list that shows either one tab's buildings or the store's
 * currency packs. Reload refills the list that matches _type and reloads the view; the view then
 * calls GetNumberOfItems and SetupItem for each row. Enter, ShowShop and store product changes all
 * lead to Reload. Before the tab changes or the state is left, the scroll position is saved under
 * the current tab.
 */
using System.Collections.Generic;
using IXBERO.Core;
using IXBERO.Storage;
using IXBEROEngine;
using UnityEngine;

/// <summary>
/// One shop tab: the buildings of its kind (by unlock level) or the store's currency packs. A
/// building opens BuyBuildingPopupState, a pack is bought through the store.
/// </summary>
public class ShopItemsPopupState : PopupBaseState, IUnityRecyclerViewDataSource
{
    private CIGEnums.ShopType _type;
    private CIGStore _store;
    private CIGGameState _gameState;
    /// <summary>
    /// Only one of these two lists is filled at a time, because Reload clears both and then refills
    /// the one that matches _type.
    /// </summary>
    private readonly List<CIGBuilding> _buildings = new List<CIGBuilding>();
    private readonly List<StoreProduct> _products = new List<StoreProduct>();

    private ShopItemsPopupView ItemsView { get { return (ShopItemsPopupView)View; } }

    /// <summary>
    /// The handler is added here and removed in OnDestroy, so product updates that arrive while the
    /// popup is hidden still reach OnProductsChanged.
    /// </summary>
    public override void Init()
    {
        base.Init();
        GameObject island = GameObject.Find("/Island");
        _store = island.GetComponent<CIGStore>();
        _gameState = island.GetComponent<CIGGameState>();
        _store.ProductsChanged += OnProductsChanged;
        ItemsView.RecyclerView.DataSource = this;
    }

    /// <summary>
    /// _store is null if Init never ran, so this check keeps teardown from failing in that case.
    /// </summary>
    private void OnDestroy()
    {
        if (_store != null)
            _store.ProductsChanged -= OnProductsChanged;
    }

    #region Public API

    public override void Enter(State oldState)
    {
        base.Enter(oldState);
        Reload();
    }

    public override void Leave(State newState)
    {
        ItemsView.SaveScrollPosition(_type);
        base.Leave(newState);
    }

    /// <summary>
    /// The position is saved under the old tab before _type changes, so each tab later restores its
    /// own position.
    /// </summary>
    public void ShowShop(CIGEnums.ShopType type)
    {
        ItemsView.SaveScrollPosition(_type);
        _type = type;
        Reload();
    }

    public void GoToBank()
    {
        ShowShop(CIGEnums.ShopType.shop_currencies);
    }

    public int GetNumberOfItems()
    {
        return _type == CIGEnums.ShopType.shop_currencies ? _products.Count : _buildings.Count;
    }

    public void SetupItem(GameObject item, int index)
    {
        ShopItem shopItem = item.GetComponent<ShopItem>();
        if (_type == CIGEnums.ShopType.shop_currencies)
        {
            StoreProduct product = _products[index];
            Currencies currencies = product.GetCurrencies();
            bool gold = currencies.ContainsPositive("Gold");
            item.name = product.Identifier;
            // The closure captures this row's product, so each row buys its own pack.
            shopItem.SetInfo(currencies.LocalizedString(), product.FormattedPrice, null, gold ? "gold_pack1" : "cash", () => BuyProduct(product));
            return;
        }
        CIGBuilding building = _buildings[index];
        item.name = building.name;
        // A locked building gets a null action, so ShopItem.OnClicked does nothing. For example,
        // unlockLevel 5 at player level 3 shows the unlock text with 5.
        if (building.unlockLevel > _gameState.Level)
        {
            shopItem.SetInfo(building.LocalName, string.Format(Localization.Get("unlocks_at_level"), building.unlockLevel), building.Icon, null, null);
            return;
        }
        shopItem.SetInfo(building.LocalName, building.PurchasePrice.LocalizedString(), building.Icon, null, () =>
        {
            ((BuyBuildingPopupState)_fsm.SwitchState<BuyBuildingPopupState>()).Building = building;
        });
    }

    #endregion

    private void Reload()
    {
        ShopItemsPopupView view = ItemsView;
        view.SetContent(_type.ToString());
        view.SetCurrency(Formatter.GameCurrency(_gameState.Balance.GetValue("Cash"), 0), Formatter.GameCurrency(_gameState.Balance.GetValue("Gold"), 0));
        _buildings.Clear();
        _products.Clear();
        if (_type == CIGEnums.ShopType.shop_currencies)
        {
            CIGSaleManager.Sale sale = SingletonMonobehaviour<CIGSaleManager>.Instance.CurrentSale;
            foreach (StoreProduct product in _store.Products)
            {
                // Starter packs have their own popup; during a sale only sale packs show, else only regular ones.
                object category = product.GetValue("ProductCategory");
                // GetValue returns an object, so a product with a missing or non-int category is
                // kept.
                if (category is int && (int)category == (int)CIGEnums.IapCategory.StarterPack)
                    continue;
                Currencies currencies = product.GetCurrencies();
                // A pack must match the sale flag of each currency it holds. During a cash sale
                // (sale.Cash true), a cash pack with IsSale false is skipped, and a pack holding
                // both currencies must match both flags.
                if (currencies.ContainsApproximate("Cash") && product.IsSale() != sale.Cash)
                    continue;
                if (currencies.ContainsApproximate("Gold") && product.IsSale() != sale.Gold)
                    continue;
                _products.Add(product);
            }
        }
        else
        {
            foreach (CIGBuilding building in SingletonMonobehaviour<BuildingManager>.Instance.AllBuildings)
            {
                if (IsOfType(building, _type))
                    _buildings.Add(building);
            }
            _buildings.Sort(CIGUtilities.SortByUnlockASC);
        }
        // The check uses the store's full product list: only an empty store shows the spinner,
        // while a list whose packs are all filtered out shows empty.
        if (_type == CIGEnums.ShopType.shop_currencies && _store.Products.Count == 0)
            view.ShowLoading();
        else
            view.HideLoading();
        view.WillUpdateScrollviewContent();
        view.RecyclerView.ReloadData();
        view.RestoreScrollPosition(_type);
    }

    /// <summary>
    /// The commercial tab also takes trading centres and exchange offices; any other tab, including
    /// the currency tab, matches nothing.
    /// </summary>
    private static bool IsOfType(CIGBuilding building, CIGEnums.ShopType type)
    {
        switch (type)
        {
            case CIGEnums.ShopType.shop_residential: return building is CIGResidentialBuilding;
            case CIGEnums.ShopType.shop_commercial: return building is CIGCommercialBuilding || building is CIGTradingCenter || building is CIGCurrencyExchangeOffice;
            case CIGEnums.ShopType.shop_community: return building is CIGCommunityBuilding;
            case CIGEnums.ShopType.shop_decorations: return building is CIGDecoration;
            default: return false;
        }
    }

    /// <summary>
    /// The two product lists are unused because Reload reads _store.Products directly.
    /// </summary>
    private void OnProductsChanged(List<StoreProduct> oldProducts, List<StoreProduct> newProducts)
    {
        if (_isInState && _type == CIGEnums.ShopType.shop_currencies)
            Reload();
    }

    private void BuyProduct(StoreProduct product)
    {
        PopupManager popups = SingletonMonobehaviour<PopupManager>.Instance;
        popups.ShowOrUpdateGenericPopup(null, null, Localization.Get("social_loading"));
        _store.PurchaseProduct(product, (success, orderId) =>
        {
            if (!success)
            {
                popups.ShowOrUpdateGenericPopup(null, Localization.Get("build_purchase_failed_title"), Localization.Get("build_purchase_failed_message"), Localization.Get("ok"));
                return;
            }
            // The currencies are granted before the purchase record for orderId is removed, and
            // the save comes after both.
            Currencies purchased = product.GetCurrencies();
            _gameState.GiveCurrencies(purchased);
            PurchaseDatabase.RemovePurchase(orderId);
            Storage.SaveAll(false);
            popups.ShowOrUpdateGenericPopup(null, Localization.Get("build_purchase_succeeded_title"),
                string.Format(Localization.Get("build_purchase_succeeded_message"), purchased.LocalizedString()), Localization.Get("ok"));
        });
    }
}
