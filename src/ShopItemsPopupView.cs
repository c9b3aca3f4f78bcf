/*
 * A shop list popup built around a recycler view. It shows the title, cash and gold, and a loading
 * indicator. It remembers one scroll offset per shop type so that switching tabs can return to an
 * earlier position. While open it holds an unlimited frame-rate request.
 */
using System.Collections.Generic;
using IXBEROEngine;
using IXBERO.Core;
using UnityEngine;

public class ShopItemsPopupView : PopupBaseView
{
    public UnityRecyclerView RecyclerView;

    [SerializeField]
    private UIPanel ClippingPanel;

    public UILabel TitleLabel;
    public UILabel GoldLabel;
    public UILabel CashLabel;

    public GameObject LoadingLabel;

    private Dictionary<CIGEnums.ShopType, float> _storedPositions = new Dictionary<CIGEnums.ShopType, float>();

    #region Public API

    public override void Open()
    {
        base.Open();
        // This is set after base.Open so the clipping panel sits one depth above the popup's
        // already offset depth.
        ClippingPanel.depth = popupPanel.depth + 1;
        SingletonMonobehaviour<FPSLimiter>.Instance.PushUnlimitedFPSRequest(this);
    }

    public override void Close()
    {
        SingletonMonobehaviour<FPSLimiter>.Instance.PopUnlimitedFPSRequest(this);
        base.Close();
    }

    public override void OnBlackOverlayClicked ()
    {
        // Tapping outside acts as back and closes just this popup, while the close button closes
        // the whole chain through CloseRecursive.
        OnBackClicked();
    }

    public override void  OnCloseClicked ()
    {
        SingletonMonobehaviour<PopupManager>.Instance.CloseRecursive(true);
    }

    public void SetContent(string titleLocaKey)
    {
        TitleLabel.text = Localization.Get(titleLocaKey);
    }

    public void SetCurrency(string cashAmount, string goldAmount)
    {
        CashLabel.text = cashAmount;
        GoldLabel.text = goldAmount;
    }

    public void OnAddCurrencyClicked()
    {
        ((ShopItemsPopupState) State).GoToBank();
    }

    public void ShowLoading()
    {
        LoadingLabel.SetActive(true);
    }

    public void HideLoading()
    {
        LoadingLabel.SetActive(false);
    }

    public void SaveScrollPosition(CIGEnums.ShopType type) {
        // Saving again for a type overwrites the earlier offset. Restoring a type that was never
        // saved leaves the scroll where it is.
        _storedPositions[type] = RecyclerView.ScrollPosition;
    }

    public void RestoreScrollPosition(CIGEnums.ShopType type) {
        if (_storedPositions.ContainsKey(type)) {
            RecyclerView.ScrollPosition = _storedPositions[type];
        }
    }

    public void WillUpdateScrollviewContent() {
        // Make sure we are at the top of the scrollview.
        RecyclerView.scrollView.ResetPosition();
    }
    #endregion
}
