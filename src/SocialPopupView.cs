/*
 * A social popup that sends the redeem field's current text, and taps on Facebook and Twitter, to
 * the social state. It also shows the player's friend code.
 */
using UnityEngine;

public class SocialPopupView : PopupBaseView
{
    public UIInput RedeemInputbox;
    public UILabel FriendcodeLabel;
    public UIButton RedeemButton;
    public GameObject facebookButton;
    public GameObject twitterButton;
    public UIWidget panelBackground;

    #region Public API
    public override void Open()
    {
        base.Open();
    }

    public void OnRedeemClicked()
    {
        ((SocialPopupState)State).RedeemCode(RedeemInputbox.value);
    }

    public void OnFacebookClicked()
    {
        ((SocialPopupState)State).OpenFacebook();
    }

    public void OnTwitterClicked()
    {
        ((SocialPopupState)State).OpenTwitter();
    }

    public void SetFriendCode(string code)
    {
        // For example, code ABC becomes the localized prefix, a space, then ABC.
        FriendcodeLabel.text = Localization.Get("social_your_friendcode") + " " + code;
    }
    #endregion
}
