/*
 * Base for the states a FiniteStateMachine switches between. Link attaches the machine and the
 * view, and the two-argument Enter and Leave wrap the subclass hooks with the _isInState flag and
 * the opening and closing of the view.
 */
using UnityEngine;

/// <summary>
/// One state of a FiniteStateMachine; lives on a child object of the machine, its view elsewhere.
/// </summary>
public class State : MonoBehaviour
{
    public GUIView View;

    protected FiniteStateMachine _fsm;
    protected bool _isInState;

    #region Public API


    public virtual void Init()
    {
    }

    public virtual void Enter(State oldState, bool openView)
    {
        _isInState = true;
        if (openView && View != null)
            View.Open();
        Enter(oldState);
    }

    public virtual void Enter(State oldState)
    {
    }

    public virtual void Leave(State newState, bool closeView)
    {
        // The flag clears first, but the hook runs before the view closes, so a subclass can still
        // read the open view, as in saving a scroll position.
        _isInState = false;
        Leave(newState);
        if (closeView && View != null)
            View.Close();
    }

    public virtual void Leave(State newState)
    {
    }

    #endregion

    protected virtual void OnUpdate()
    {
    }

    internal void Link(FiniteStateMachine fsm)
    {
        _fsm = fsm;
        // If no view is assigned, the first GUIView among the children is used, inactive children
        // included.
        if (View == null)
            View = GetComponentInChildren<GUIView>(true);
        if (View != null)
            View.State = this;
    }

    internal void Tick()
    {
        OnUpdate();
    }
}
