/*
 * Shows an expansion's price in gold and in cash. A buy click on an open popup passes the chosen
 * currency key, "Cash" or "Gold", to BuyExpansionPopupState.
 */
using UnityEngine;

public class BuyExpansionPopupView : PopupBaseView
{
    public UILabel GoldLabel;

    public UILabel CashLabel;

    public void OnBuyWithCashClicked()
    {
        if (!base.PopupState.Closed)
        {
            (base.State as BuyExpansionPopupState).BuyWith("Cash");
        }
    }

    public void OnBuyWithGoldClicked()
    {
        if (!base.PopupState.Closed)
        {
            (base.State as BuyExpansionPopupState).BuyWith("Gold");
        }
    }

    /// <summary>
    /// Reads both amounts from one Currencies value, using the same keys the buy handlers pass, so
    /// each label matches the purchase its button makes.
    /// </summary>
    public void SetPrice(IXBEROEngine.Currencies price)
    {
        string goldPrice = IXBEROEngine.Formatter.GameCurrency(price.GetValue("Gold"));
        string cashPrice = IXBEROEngine.Formatter.GameCurrency(price.GetValue("Cash"));
        this.GoldLabel.text = string.Format(Localization.Get("buy_with_diamonds"), goldPrice);
        this.CashLabel.text = string.Format(Localization.Get("buy_with_cash"), cashPrice);
    }
}
