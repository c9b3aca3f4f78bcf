using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Holds the State components of its child objects. Switching remembers where it came from, so
/// PopState goes back (a popup back to the popup or HUD below it).
/// </summary>
public class FiniteStateMachine : MonoBehaviour
{
    /// <summary>The state entered on the first frame; the first child state when not set.</summary>
    public State startState;

    private State[] _states = new State[0];
    private readonly List<State> _history = new List<State>();
    private bool _initialised;

    public State CurrentState { get; private set; }

    private void Start()
    {
        Initialise();
    }

    private void Update()
    {
        Initialise();
        if (CurrentState == null && (startState != null || _states.Length > 0))
            SwitchState(startState != null ? startState : _states[0]);
        if (CurrentState != null)
            CurrentState.Tick();
    }

    private void Initialise()
    {
        if (_initialised)
            return;
        _initialised = true;
        _states = GetComponentsInChildren<State>(true);
        foreach (State state in _states)
        {
            state.Link(this);
            if (state.View != null)
            {
                state.View.Init();
                state.View.Close();
            }
        }
        foreach (State state in _states)
            state.Init();
    }

    #region Public API

    public State SwitchState<T>() where T : State
    {
        return SwitchState(GetState<T>());
    }

    public State GetState<T>() where T : State
    {
        return GetState(typeof(T));
    }

    public State GetState(Type type)
    {
        Initialise();
        foreach (State state in _states)
        {
            if (type.IsInstanceOfType(state))
                return state;
        }
        return null;
    }

    /// <summary>
    /// Leaves the current state and enters the given one. A state that is already below in the
    /// history is returned to, dropping what was above it.
    /// </summary>
    public State SwitchState(State newState)
    {
        if (newState == null || newState == CurrentState)
            return newState;
        int index = _history.IndexOf(newState);
        if (index >= 0)
            _history.RemoveRange(index, _history.Count - index);
        else if (CurrentState != null)
            _history.Add(CurrentState);
        return Change(newState);
    }

    /// <summary>Goes back to the state the current one was entered from.</summary>
    public State PopState()
    {
        if (_history.Count == 0)
            return CurrentState;
        State previous = _history[_history.Count - 1];
        _history.RemoveAt(_history.Count - 1);
        return Change(previous);
    }

    /// <summary>Goes back to the bottom of the history (the HUD below every popup).</summary>
    public State PopToRoot()
    {
        if (_history.Count == 0)
            return CurrentState;
        State root = _history[0];
        _history.Clear();
        return Change(root);
    }

    public void RemoveFromHistory(State state)
    {
        _history.Remove(state);
    }

    #endregion

    private State Change(State newState)
    {
        State oldState = CurrentState;
        CurrentState = newState;
        if (oldState != null)
            oldState.Leave(newState, true);
        newState.Enter(oldState, true);
        return newState;
    }
}
