/*
 * Shown when a purchase costs more than the player holds. ShowPopup works out the shortfall, picks
 * the cheapest store product that covers the larger missing currency, builds payment buttons (an
 * in-app purchase and, if allowed, gold in place of cash), and hands them to the view. Every
 * payment path ends in ClosePopup, which hides the popup, reports through the stored callback via
 * FirePurchaseDone, and then clears it. The fields set in ShowPopup (price, offer, callback) are
 * read later by BuyIAP and the closing path, so ShowPopup must run before either.
 */
using IXBERO.Core;
using IXBEROEngine;
using System;
using UnityEngine;

public class MoreCashGoldPopupState : SingletonMonobehaviour<MoreCashGoldPopupState>
{
    public MoreCashGoldPopupView View;

    /// <summary>
    /// Looked up from "/Island" in Start; ShowPopup and BuyIAP use them without null checks, so
    /// Start must have run first.
    /// </summary>
    private CIGStore store;
    private CIGSaleManager sales;
    private CIGGameState gamestate;

    /// <summary>
    /// Kept so that FirePurchaseDone can spend the original price after a successful in-app
    /// purchase.
    /// </summary>
    private Currencies purchasePrice;
    /// <summary>
    /// Set by the gold payment options, passed to the callback as what was actually paid, then
    /// reset to null.
    /// </summary>
    private Currencies spentCurrency;
    private StoreProduct currentOffer;
    /// <summary>
    /// Receives success and the currencies paid; ClosePopup clears it after each report.
    /// </summary>
    private Action<bool, Currencies> purchaseCallback;

    void Start()
    {
        GameObject island = GameObject.Find("/Island");
        store = island.GetComponent<CIGStore>();
        sales = island.GetComponent<CIGSaleManager>();
        gamestate = island.GetComponent<CIGGameState>();
        // Hides the popup on startup; no callback is stored yet, so FirePurchaseDone reports
        // nothing.
        ClosePopup(false, false);
    }

    public void ShowPopup(Currencies purchasePrice, bool enableGoldAsAlternativeForCash, Action<bool, Currencies> purchaseCallback)
    {
        gameObject.SetActive(true);
        View.gameObject.SetActive(true);
        
        this.purchasePrice = purchasePrice;
        this.purchaseCallback = purchaseCallback;

        // The missing amounts are rounded to whole numbers, and the larger shortfall decides the
        // currency, with ties going to Gold. Example: missing Gold 3 and Cash 500 gives currency
        // Cash and amountMissing 500.
        Currencies missingCurrencies = gamestate.Balance.MissingCurrencies(purchasePrice);
        int gold = Mathf.RoundToInt(missingCurrencies.Contains("Gold") ? (float)missingCurrencies.GetValue("Gold") : 0);
        int cash = Mathf.RoundToInt(missingCurrencies.Contains("Cash") ? (float)missingCurrencies.GetValue("Cash") : 0);
        string currency = gold >= cash ? "Gold" : "Cash";
        int amountMissing = gold >= cash ? gold : cash;

        // we simply select the first product that has a higher amount of the missing currency. In the store the products are ordered by price (ascending)
        // the currency for a sale will always be 'ceiled' so it's always ok(?) to select a product based on price
        currentOffer = null;
        CIGSaleManager.Sale onSale = sales.CurrentSale;
        for (int i = 0, n = store.Products.Count; i < n; ++i)
        {
            StoreProduct p = store.Products[i];
            Currencies currencies = p.GetCurrencies();
            bool onCashSale = p.IsSale();
            // A product is skipped when its own sale flag differs from the current sale state for
            // the currency it contains, so sale and regular packs never show together.
            if (currencies.ContainsApproximate("Cash") && onCashSale != onSale.Cash)
                continue;
            if (currencies.ContainsApproximate("Gold") && onCashSale != onSale.Gold)
                continue;
            // The amount must be strictly greater than the shortfall, and the smallest such amount
            // wins. Example: missing 500 Cash with packs of 400, 1000 and 2500 picks 1000.
            if (currencies.ContainsPositive(currency) && currencies.GetValue(currency) > amountMissing)
            {
                if (currentOffer == null || (currencies.GetValue(currency) < currentOffer.GetCurrencies().GetValue(currency)))
                    currentOffer = p;
            }
        }

        var paymentOptions = new System.Collections.Generic.List<BuyMoreCurrencyButton.BuyMoreCurrency>();

        // If no product qualifies, this text stays and no purchase button is added.
        string productText = "We don't have any offers for you.";
        if (currentOffer != null)
        {
            productText = string.Format("{0} ({1})", Formatter.GameCurrency(currentOffer.GetCurrencies().GetValue(currency), 0), currentOffer.FormattedPrice);
            paymentOptions.Add(new BuyMoreCurrencyButton.BuyMoreCurrency(currentOffer.GetCurrencies(), paymentOption => { BuyIAP(); }, string.Format(" ({0})", currentOffer.FormattedPrice)));
        }

        // Gold can stand in for cash only when the price includes Cash and the caller allows it.
        if (purchasePrice.Contains("Cash") && enableGoldAsAlternativeForCash)
        {
            decimal cashBalance = gamestate.Balance.GetValue("Cash");
            // The whole cash balance is used only if it is at least GoldToCashRatio; otherwise it
            // counts as 0. Example: a balance of 30 with a ratio of 50 gives useCash 0.
            decimal useCash = (cashBalance < 0 || cashBalance < SingletonMonobehaviour<CIGVariables>.Instance.GoldToCashRatio) ? 0 : cashBalance;
            // Gold for the part of the price not covered by cash, never less than 1; the all-gold
            // amount below is never less than this.
            decimal equalsGoldAmount = Math.Max(1, SingletonMonobehaviour<CIGVariables>.Instance.TranslateCashToGold(purchasePrice.GetValue("Cash") - useCash));
            decimal onlyGoldAmount = Math.Max(equalsGoldAmount, SingletonMonobehaviour<CIGVariables>.Instance.TranslateCashToGold(purchasePrice.GetValue("Cash")));

            // The mixed offer appears only when some cash is actually used and the player holds
            // enough gold for the rest.
            if (useCash > 0 && equalsGoldAmount <= gamestate.Balance.GetValue("Gold"))
            {
                paymentOptions.Add(new BuyMoreCurrencyButton.BuyMoreCurrency(new Currencies("Gold", equalsGoldAmount) + new Currencies("Cash", useCash), paymentOption =>
                {
                    // The chosen mix is spent here, so closing with spendCurrencies false makes
                    // FirePurchaseDone pass spentCurrency instead of spending purchasePrice again.
                    gamestate.SpendCurrencies(paymentOption.Currency, true, null);
                    spentCurrency = paymentOption.Currency;
                    ClosePopup(true, false);
                }, string.Empty));
            }
            if (onlyGoldAmount <= gamestate.Balance.GetValue("Gold"))
            {
                paymentOptions.Add(new BuyMoreCurrencyButton.BuyMoreCurrency(new Currencies("Gold", onlyGoldAmount), paymentOption =>
                {
                    gamestate.SpendCurrencies(paymentOption.Currency, true, null);
                    spentCurrency = paymentOption.Currency;
                    ClosePopup(true, false);
                }, string.Empty));
            }
        }

        // Uses the same tie rule as the currency choice above, so ties open the gold variant.
        if (gold >= cash)
            OpenGoldPopup(productText, paymentOptions.ToArray());
        else
            OpenCashPopup(productText, paymentOptions.ToArray());
    }

    void OpenCashPopup(string productText, BuyMoreCurrencyButton.BuyMoreCurrency[] paymentOptions)
    {
        View.UpdateInfo(Localization.Get("you_need_more_cash"), "cash", productText, paymentOptions);
    }

    void OpenGoldPopup(string productText, BuyMoreCurrencyButton.BuyMoreCurrency[] paymentOptions)
    {
        View.UpdateInfo(Localization.Get("you_need_more_diamonds"), "gold", productText, paymentOptions);
    }

    public void BuyIAP()
    {
        // Shows a loading message while the store handles the purchase.
        PopupManager.Instance.ShowOrUpdateGenericPopup(null, null, Localization.Get("social_loading"), null, null, null, null, null);
        store.PurchaseProduct(currentOffer, delegate(bool success, string orderId)
        {
            // ClosePopup at the end runs only when this stays false: when PopupManager was
            // unavailable and the purchase was credited straight to the game state.
            bool openedPopup = PopupManager.IsAvailable;
            if (success)
            {
                Currencies purchased = currentOffer.GetCurrencies();
                // Without a live GameState, the purchased currencies are written to permanent
                // storage under "UnprocessedPurchase" instead of being given now.
                if (SingletonMonobehaviour<GameState>.IsAvailable)
                    SingletonMonobehaviour<GameState>.InstanceAs<CIGGameState>().GiveCurrencies(purchased);
                else
                {
                    // Needs save.
                    IXBERO.Storage.Storage.Get(IXBERO.Storage.StorageLifecycle.Forever).Root["UnprocessedPurchase"] = purchased;
                    openedPopup = true;
                }
                // Drops the pending order record and saves all storage, so the purchase is stored
                // before any result popup appears.
                PurchaseDatabase.RemovePurchase(orderId);
                IXBERO.Storage.Storage.SaveAll(false);

                if (PopupManager.IsAvailable)
                    PopupManager.Instance.ShowOrUpdateGenericPopup(null, Localization.Get("build_purchase_succeeded_title"),
                        string.Format(Localization.Get("build_purchase_succeeded_message"), purchased.LocalizedString()),
                        Localization.Get("ok"), null, null, null, null);
            }
            else
            {
                if (PopupManager.IsAvailable)
                    PopupManager.Instance.ShowOrUpdateGenericPopup(null, Localization.Get("build_purchase_failed_title"),
                        Localization.Get("build_purchase_failed_message"),
                        Localization.Get("ok"), null, null, null, null);
            }
            // On success this closes with spendCurrencies true, so FirePurchaseDone then spends
            // purchasePrice and hands the callback on to SpendCurrencies.
            if (!openedPopup)
                ClosePopup(success, true);
        });
    }

    public void OpenBank()
    {
        // Reports failure to the caller before switching to the currency shop.
        ClosePopup(false, false);
        PopupManager.Instance.OpenShopMenu(CIGEnums.ShopType.shop_currencies);
    }

    /// <summary>
    /// Three outcomes: success with spending spends purchasePrice and passes the callback on;
    /// success without spending reports spentCurrency and clears it; failure reports false with
    /// null.
    /// </summary>
    private void FirePurchaseDone(bool succes, bool spendCurrencies)
    {
        if (purchaseCallback != null)
        {
            if (succes && spendCurrencies)
                SingletonMonobehaviour<GameState>.InstanceAs<CIGGameState>().SpendCurrencies(purchasePrice, false, purchaseCallback);
            else if (succes)
            {
                purchaseCallback(true, spentCurrency);
                spentCurrency = null;
            }
            else
                purchaseCallback(false, null);
        }
    }

    /// <summary>
    /// Hides first, then reports, then clears the callback, so a close with no pending request
    /// reports nothing.
    /// </summary>
    public void ClosePopup(bool purchaseSuccesfull, bool spendCurrencies)
    {
        gameObject.SetActive(false);
        View.gameObject.SetActive(false);
        FirePurchaseDone(purchaseSuccesfull, spendCurrencies);
        purchaseCallback = null;
    }
}
