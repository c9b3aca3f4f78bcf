/*
 * Shows a promoted game's image at its pixel size and forwards taps on the image to the promo
 * state. A null game or a null image leaves the previous texture in place.
 */
using IXBERO.Promo;
using UnityEngine;

public class PromoPopupView : PopupBaseView
{

    [SerializeField]
    private UITexture promoImage;

    public void SetPromoGame(SparkSocGame game)
    {
        if (game != null && game.PromoImage != null) 
        {
            this.promoImage.mainTexture = game.PromoImage;
            this.promoImage.MakePixelPerfect();
        }
    }

    public void OnPromoClicked()
    {
        ((PromoPopupState)State).OpenPromoInStore();
    }
}
