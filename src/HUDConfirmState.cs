using System;
using UnityEngine;

/// <summary>
/// Confirms a placement above the HUD with OK, cancel and flip. The placing code calls Begin (or
/// switches here and subscribes); leaving goes back to the state below (the HUD).
/// </summary>
public class HUDConfirmState : State
{
    /// <summary>
    /// OK calls the handlers in order; one that returns false stops there and the state stays (e.g.
    /// the spot is taken, or payment is pending: click OK again later). When all return true the
    /// events are cleared and the state ends.
    /// </summary>
    public event Func<bool> OKEvent;
    public event Action CancelEvent;
    /// <summary>The flip button shows while this has a handler.</summary>
    public event Action FlipEvent;

    [SerializeField] private string _hintKey = "confirm_placement_hint";

    private string _hint;

    #region Public API

    /// <summary>
    /// Enters with the placement's handlers first in line (others may subscribe after). A null
    /// hint shows the default one; a null onFlip hides the flip button.
    /// </summary>
    public void Begin(string hint, Func<bool> onOk, Action onCancel, Action onFlip)
    {
        OKEvent = onOk;
        CancelEvent = onCancel;
        FlipEvent = onFlip;
        _hint = hint;
        if (_isInState)
            UpdateView();
        else
            _fsm.SwitchState(this);
    }

    public override void Enter(State oldState, bool openView)
    {
        base.Enter(oldState, openView);
        if (string.IsNullOrEmpty(_hint))
            _hint = Localization.Get(_hintKey);
        UpdateView();
    }


    public void OKClicked()
    {
        if (OKEvent != null)
        {
            foreach (Func<bool> handler in OKEvent.GetInvocationList())
            {
                if (!handler())
                    return;
            }
        }
        End();
    }

    public void CancelClicked()
    {
        if (CancelEvent != null)
            CancelEvent();
        End();
    }

    public void FlipClicked()
    {
        if (FlipEvent != null)
            FlipEvent();
    }

    #endregion

    protected override void OnUpdate()
    {
        base.OnUpdate();
        if (Input.GetKeyDown(KeyCode.Escape))
            CancelClicked();
    }

    private void End()
    {
        OKEvent = null;
        CancelEvent = null;
        FlipEvent = null;
        _hint = null;
        if (_isInState)
            _fsm.PopState();
    }

    private void UpdateView()
    {
        HUDConfirmView view = (HUDConfirmView)View;
        if (string.IsNullOrEmpty(_hint))
            view.HideHint();
        else
            view.SetHintText(_hint);
        view.SetFlipButtonVisible(FlipEvent != null);
    }
}
