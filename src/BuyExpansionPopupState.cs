/// <summary>
/// Offers a piece of land for cash or for gold; paying opens it and closes the popup.
/// </summary>
public class BuyExpansionPopupState : PopupBaseState
{
    private CIGExpansion _expansion;

    #region Public API

    public CIGExpansion Expansion
    {
        get { return _expansion; }
        set
        {
            _expansion = value;
            ((BuyExpansionPopupView)View).SetPrice(value.Price);
        }
    }

    public void BuyWith(string currency)
    {
        _expansion.Buy(currency, success =>
        {
            if (success)
                ClosePopup();
        });
    }

    #endregion
}
