/*
 * Turns popup requests into states of one state machine and opens them one at a time. A request
 * opens at once when allowed; otherwise it waits in a queue that Update drains one entry per frame
 * while PopupsMayOpen is set. RequestFirstPopup puts a request at the front of the queue. Generic
 * popups are configured by a callback from Fill that runs after the switch, and
 * ShowOrUpdateGenericPopup skips the queue whenever the machine has a current state.
 */
using System;
using System.Collections.Generic;
using IXBERO.Core;
using UnityEngine;

/// <summary>
/// Queues popups and opens them one at a time while PopupsMayOpen (the HUD is the current
/// state). A request's callback receives the state once it has been entered.
/// </summary>
public class PopupManager : SingletonMonobehaviour<PopupManager>
{
    private class Request
    {
        public Type Type;
        public Action<State> Callback;
    }

    public FiniteStateMachine fsm;

    private readonly List<Request> _queue = new List<Request>();

    public bool PopupsMayOpen { get; set; }

    private void Update()
    {
        if (PopupsMayOpen && _queue.Count > 0)
        {
            Request request = _queue[0];
            _queue.RemoveAt(0);
            Open(request);
        }
    }

    #region Public API

    public void RequestPopup<T>(Action<State> callback = null) where T : PopupBaseState
    {
        Enqueue(typeof(T), callback, false);
    }

    public void RequestFirstPopup<T>(Action<State> callback = null) where T : PopupBaseState
    {
        Enqueue(typeof(T), callback, true);
    }

    public void ShowOkPopup(string icon, string title, string body, Action okAction)
    {
        // okAction serves as both the green action and the close action, so dismissing the popup
        // also runs it.
        RequestPopup<GenericPopupState>(Fill(icon, title, body, Localization.Get("ok"), null, okAction, null, okAction));
    }

    public void ShowOkCancelPopup(string icon, string title, string body, Action okAction, Action cancelAction)
    {
        // Closing without a choice runs cancelAction.
        RequestPopup<GenericPopupState>(Fill(icon, title, body, Localization.Get("ok"), Localization.Get("cancel"), okAction, cancelAction, cancelAction));
    }

    public void ShowInfoPopup(string title, string body)
    {
        RequestPopup<GenericPopupState>(Fill(null, title, body, Localization.Get("ok"), null, null, null, null));
    }

    public void RequestFirstGenericPopup(string icon, string title, string body, string greenText, string redText,
        Action greenAction, Action redAction = null, Action closeAction = null)
    {
        RequestFirstPopup<GenericPopupState>(Fill(icon, title, body, greenText, redText, greenAction, redAction, closeAction));
    }

    /// <summary>
    /// Updates the open generic popup, or shows one at once above whatever is open (a purchase's
    /// loading and result popups); queued first only before the machine has started.
    /// </summary>
    public void ShowOrUpdateGenericPopup(string icon, string title, string body, string greenText = null, string redText = null,
        Action greenAction = null, Action redAction = null, Action closeAction = null)
    {
        Action<State> fill = Fill(icon, title, body, greenText, redText, greenAction, redAction, closeAction);
        // An open generic popup is refilled in place; any other current state is switched away
        // from without queueing.
        if (fsm.CurrentState is GenericPopupState)
            fill(fsm.CurrentState);
        else if (fsm.CurrentState != null)
            fill(fsm.SwitchState<GenericPopupState>());
        else
            RequestFirstPopup<GenericPopupState>(fill);
    }

    public void OpenShopMenu(CIGEnums.ShopType type)
    {
        RequestFirstPopup<ShopPopupState>(state => ((ShopPopupState)state).OpenShop(type));
    }

    /// <summary>Closes every open popup, back to the HUD.</summary>
    public void CloseRecursive(bool animate = false)
    {
        // Does nothing unless a popup is the current state.
        if (fsm.CurrentState is PopupBaseState)
            fsm.PopToRoot();
    }

    #endregion

    private void Enqueue(Type type, Action<State> callback, bool first)
    {
        Request request = new Request { Type = type, Callback = callback };
        // A plain request opens at once only when nothing is queued, which keeps the order. With A
        // queued, B is appended after it, while a first request opens now and leaves A waiting.
        if (PopupsMayOpen && (first || _queue.Count == 0))
            Open(request);
        else if (first)
            _queue.Insert(0, request);
        else
            _queue.Add(request);
    }

    private void Open(Request request)
    {
        State state = fsm.SwitchState(fsm.GetState(request.Type));
        // An unknown type is logged and the request is dropped along with its callback; it is not
        // put back in the queue.
        if (state == null)
            Debug.LogWarningFormat("No state {0} in the popup state machine", request.Type.Name);
        else if (request.Callback != null)
            request.Callback(state);
    }

    private static Action<State> Fill(string icon, string title, string body, string greenText, string redText,
        Action greenAction, Action redAction, Action closeAction)
    {
        // The arguments are captured in the closure; the cast throws if the target state is not a
        // GenericPopupState.
        return state => ((GenericPopupState)state).UpdateInfo(icon, null, title, body, greenText, redText, greenAction, redAction, closeAction);
    }
}
