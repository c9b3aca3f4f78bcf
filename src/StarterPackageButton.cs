using IXBEROEngine;
using UnityEngine;

/// <summary>
/// A HUD starter-pack button: the pack's amount of one currency and its price. Its tap goes to
/// HUDView.
/// </summary>
public class StarterPackageButton : MonoBehaviour
{
    public UILabel AmountLabel;
    public UILabel PriceLabel;

    #region Public API

    public void Init(StoreProduct product, string currency)
    {
        AmountLabel.text = Formatter.GameCurrency(product.GetCurrencies().GetValue(currency), 0);
        PriceLabel.text = product.FormattedPrice;
    }

    #endregion
}
