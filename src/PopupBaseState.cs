using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// A popup: Enter opens and animates in its view; ClosePopup goes back to the state below (the
/// HUD or the previous popup) and then runs the callback. The back key closes it like the view's
/// back button.
/// </summary>
public class PopupBaseState : State
{
    public bool Closed { get; private set; }

    public PopupBaseState()
    {
        Closed = true;
    }

    #region Public API

    public override void Enter(State oldState, bool openView)
    {
        Closed = false;
        base.Enter(oldState, openView);
        PopupBaseView.PopupCount++;
        PopupBaseView view = View as PopupBaseView;
        if (openView && view != null)
            view.AnimateIn();
    }

    public override void Leave(State newState, bool closeView)
    {
        Closed = true;
        PopupBaseView.PopupCount = Mathf.Max(0, PopupBaseView.PopupCount - 1);
        base.Leave(newState, closeView);
    }

    public void ClosePopup()
    {
        ClosePopup(null);
    }

    public void ClosePopup(Action callback)
    {
        ClosePopup(callback, true, false);
    }

    /// <summary>
    /// Animated and not synchronous: the view's tweens play out first. A popup that is not open
    /// only leaves the history; its callback is dropped.
    /// </summary>
    public virtual void ClosePopup(Action callback, bool animate, bool synchronous)
    {
        if (!_isInState)
        {
            if (_fsm != null)
                _fsm.RemoveFromHistory(this);
            return;
        }
        if (Closed)
            return;
        Closed = true;
        PopupBaseView view = View as PopupBaseView;
        if (animate && !synchronous && view != null && view.LongestTween > 0f)
        {
            view.AnimateOut();
            StartCoroutine(CloseAfter(view.LongestTween, callback));
        }
        else
        {
            FinishClose(callback);
        }
    }

    #endregion

    protected override void OnUpdate()
    {
        base.OnUpdate();
        if (Input.GetKeyDown(KeyCode.Escape) && !Closed && View is PopupBaseView)
            ((PopupBaseView)View).OnBackClicked();
    }

    private IEnumerator CloseAfter(float seconds, Action callback)
    {
        yield return new WaitForSecondsRealtime(seconds);
        FinishClose(callback);
    }

    private void FinishClose(Action callback)
    {
        if (_isInState)
            _fsm.PopState();
        if (callback != null)
            callback();
    }
}
