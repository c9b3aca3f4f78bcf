/*
 * Shows a friend code kept in forever-lifetime storage and redeems codes through the web service.
 * When a code is valid, its reward is granted and saved, the input box is cleared, and the reward
 * popup is either switched to or queued.
 */
using System;
using IXBERO.Core;
using IXBERO.Storage;
using IXBEROEngine;

/// <summary>
/// Friend code, redeem codes (a good one pays its reward and shows it) and the social pages.
/// </summary>
public class SocialPopupState : PopupBaseState
{
    private const string FriendCodeKey = "FriendCode";
    private const string CodeCharacters = "ABCDEFGHJKLMNPQRSTUVWXYZ23456789";

    #region Public API

    public override void Enter(State oldState)
    {
        base.Enter(oldState);
        ((SocialPopupView)View).SetFriendCode(FriendCode);
    }

    /// <summary>Made once from random letters and digits and kept for good.</summary>
    public string FriendCode
    {
        get
        {
            var root = Storage.Get(StorageLifecycle.Forever).Root;
            // The code is made and saved only on the first read; each of its 8 characters is
            // picked by a random index into CodeCharacters.
            if (!root.ContainsKey(FriendCodeKey))
            {
                Random random = new Random();
                char[] code = new char[8];
                for (int i = 0; i < code.Length; i++)
                    code[i] = CodeCharacters[random.Next(CodeCharacters.Length)];
                root[FriendCodeKey] = new string(code);
                Storage.SaveAll(false);
            }
            return (string)root[FriendCodeKey];
        }
    }

    public void RedeemCode(string code)
    {
        // Input that is blank or only whitespace returns before any request is made.
        if (string.IsNullOrEmpty(code) || string.IsNullOrEmpty(code.Trim()))
            return;
        SingletonMonobehaviour<CIGWebService>.Instance.RedeemCode(code, reward =>
        {
            // A null reward means the code was refused.
            if (reward == null)
            {
                SingletonMonobehaviour<PopupManager>.Instance.ShowOrUpdateGenericPopup(null, Localization.Get("social_redeem_title"),
                    Localization.Get("social_redeem_invalid"), Localization.Get("ok"));
                return;
            }
            SingletonMonobehaviour<GameState>.InstanceAs<CIGGameState>().GiveCurrencies(reward);
            Storage.SaveAll(false);
            ((SocialPopupView)View).RedeemInputbox.value = string.Empty;
            Action<State> show = state => ((ReceiveRewardPopupState)state).SetCurrencyReward(reward);
            // If the player left this popup while the request ran, the reward popup is queued with
            // PopupManager instead; both paths run the same show action.
            if (_isInState)
                show(_fsm.SwitchState<ReceiveRewardPopupState>());
            else
                SingletonMonobehaviour<PopupManager>.Instance.RequestFirstPopup<ReceiveRewardPopupState>(show);
        });
    }

    public void OpenFacebook()
    {
        SocialMediaLinks.OpenGameFacebook();
    }

    public void OpenTwitter()
    {
        SocialMediaLinks.OpenTwitter();
    }

    #endregion
}
