/// <summary>
/// The exchange office's popup; the office fills its view with DisplayDeals when it opens it.
/// </summary>
public class CurrencyExchangeOfficePopupState : PopupBaseState
{
}
