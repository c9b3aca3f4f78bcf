/*
 * A shop category menu. Each category button passes its shop type to the shop state, and the
 * watch-video button asks the state to offer a video. Setters show or hide the sale icon and the
 * video button.
 */
using UnityEngine;

public class ShopPopupView : PopupBaseView
{
    [SerializeField]
    public UISprite _saleIcon;
    [SerializeField]
    private GameObject _videoButton;

    #region Public API
    public void SetSaleIcon(bool state)
    {
        // Disabling the sprite hides only the icon, whereas the video button below deactivates its
        // whole object.
        _saleIcon.enabled = state;
    }

    public void OnCurrenciesClicked()
    {
        ((ShopPopupState)State).OpenShop(CIGEnums.ShopType.shop_currencies);
    }

    public void OnResidentialClicked()
    {
        ((ShopPopupState)State).OpenShop(CIGEnums.ShopType.shop_residential);
    }

    public void OnCommercialClicked()
    {
        ((ShopPopupState)State).OpenShop(CIGEnums.ShopType.shop_commercial);
    }

    public void OnCommunityClicked()
    {
        ((ShopPopupState)State).OpenShop(CIGEnums.ShopType.shop_community);
    }

    public void OnDecorationsClicked()
    {
        ((ShopPopupState)State).OpenShop(CIGEnums.ShopType.shop_decorations);
    }

    public void OnWathVideoClicked()
    {
        ((ShopPopupState)State).AskToWatchVideo();
    }

    public void SetVideoButtonVisibility(bool visible)
    {
        _videoButton.SetActive(visible);
    }
    #endregion
}
