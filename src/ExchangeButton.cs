/*
 * Binds one exchange deal to a button, showing its price and reward and disabling the button
 * behind a lock sprite when it is not unlocked. A click on an unlocked button in an open popup
 * runs the deal's Exchange. On success, the buttons under the same parent are refreshed in order:
 * the first is unlocked, and each later one is unlocked exactly when the deal of the button before
 * it is Active.
 */
using IXBEROEngine;
using UnityEngine;

/// <summary>
/// One deal of the exchange office: what it costs and gives; open once the deal before it has been
/// used. Exchanging unlocks the next button.
/// </summary>
public class ExchangeButton : MonoBehaviour
{
    public UIPanel Panel;
    public UILabel PriceLabel;
    public UILabel RewardLabel;
    public UIButton Button;
    public GameObject LockedSprite;

    private CIGCurrencyExchangeOffice.ExchangeDeal _deal;
    private PopupBaseState _state;
    /// <summary>
    /// Checked on click as well as disabling the button.
    /// </summary>
    private bool _unlocked;

    #region Public API

    public void SetExchangeDeal(CIGCurrencyExchangeOffice.ExchangeDeal deal, PopupBaseState state, bool unlocked)
    {
        _deal = deal;
        _state = state;
        _unlocked = unlocked;
        PriceLabel.text = deal.Price.LocalizedString();
        RewardLabel.text = deal.Reward.LocalizedString();
        Button.isEnabled = unlocked;
        LockedSprite.SetActive(!unlocked);
    }

    public void OnExchangeClicked()
    {
        if (!_unlocked || _state.Closed)
            return;
        _deal.Exchange(success =>
        {
            // The check stops the refresh when the button was destroyed before the exchange
            // finished.
            if (success && this != null)
                UpdateSiblings();
        });
    }

    #endregion

    private void UpdateSiblings()
    {
        bool previousActive = true;
        Transform grid = transform.parent;
        for (int i = 0; i < grid.childCount; i++)
        {
            ExchangeButton button = grid.GetChild(i).GetComponent<ExchangeButton>();
            // Children without a button or without a deal are skipped and do not affect the chain.
            if (button == null || button._deal == null)
                continue;
            button.SetExchangeDeal(button._deal, button._state, previousActive);
            previousActive = button._deal.Active;
        }
    }
}
