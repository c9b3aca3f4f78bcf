/*
 * Binds a payment option to a button. Setting Data writes the option's amount and suffix to the
 * label, and a click hands that same option back to its action.
 */
using System;
using IXBEROEngine;
using UnityEngine;

/// <summary>
/// One payment option of the short-of-money popup: what it pays or gives, and its action.
/// </summary>
public class BuyMoreCurrencyButton : MonoBehaviour
{
    public class BuyMoreCurrency
    {
        public Currencies Currency { get; private set; }
        public Action<BuyMoreCurrency> Action { get; private set; }
        public string Suffix { get; private set; }

        public BuyMoreCurrency(Currencies currency, Action<BuyMoreCurrency> action, string suffix)
        {
            Currency = currency;
            Action = action;
            Suffix = suffix;
        }
    }

    public UILabel Label;

    private BuyMoreCurrency _data;

    #region Public API

    public BuyMoreCurrency Data
    {
        get { return _data; }
        set
        {
            _data = value;
            Label.text = value.Currency.LocalizedString() + value.Suffix;
        }
    }

    public void OnClicked()
    {
        // The option is passed to its own action, so a single handler can tell which of several
        // buttons was pressed.
        _data.Action(_data);
    }

    #endregion
}
