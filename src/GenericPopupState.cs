using System;
using UnityEngine;

/// <summary>
/// Message popup with up to two buttons. A button or a close runs its action after the popup has
/// gone; closing without a button runs the close action.
/// </summary>
public class GenericPopupState : PopupBaseState
{
    /// <summary>True when the popup has no red (cancel) choice: a tap beside it closes it.</summary>
    public bool overlayDismisses = true;

    private Action _greenAction;
    private Action _redAction;
    private Action _closeAction;

    #region Public API

    public void UpdateInfo(string nguiIcon, Sprite icon, string title, string body, string greenText, string redText,
        Action greenAction, Action redAction, Action closeAction)
    {
        _greenAction = greenAction;
        _redAction = redAction;
        _closeAction = closeAction;
        overlayDismisses = string.IsNullOrEmpty(redText);
        ((GenericPopupView)View).UpdateInfo(nguiIcon, icon, title, body, greenText, redText);
    }

    public void GreenButton()
    {
        _closeAction = _greenAction;
        ClosePopup();
    }

    public void RedButton()
    {
        _closeAction = _redAction;
        ClosePopup();
    }

    public override void ClosePopup(Action callback, bool animate, bool synchronous)
    {
        if (Closed)
            return;
        Action action = _closeAction;
        _greenAction = _redAction = _closeAction = null;
        base.ClosePopup(() =>
        {
            if (action != null)
                action();
            if (callback != null)
                callback();
        }, animate, synchronous);
    }

    #endregion
}
