using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// States keyed by name and grouped in sinks; each sink has at most one current state, and the
/// sinks run side by side (the game uses one sink per machine). A change exits the sink's current
/// state, makes the new one current, then enters it, so an enter callback may itself change state.
/// </summary>
public class GameStateMachine
{
    private readonly List<string> _sinks = new List<string>();
    private readonly Dictionary<string, StateMachineState> _states = new Dictionary<string, StateMachineState>();
    private readonly Dictionary<string, StateMachineState> _current = new Dictionary<string, StateMachineState>();

    public void CreateSink(string sink)
    {
        if (!_sinks.Contains(sink))
        {
            _sinks.Add(sink);
        }
    }

    /// <summary>
    /// Creates the state (or returns the one of that name) in sink, creating the sink if needed.
    /// </summary>
    public StateMachineState CreateNormalState(string name, string sink)
    {
        if (!_states.TryGetValue(name, out var state))
        {
            CreateSink(sink);
            state = new StateMachineState(name, sink);
            _states.Add(name, state);
        }
        return state;
    }

    /// <summary>
    /// Moves the state's sink into it; does nothing when it is already current and cannot re-enter.
    /// </summary>
    public void ChangeState(string name)
    {
        Change(name, false);
    }

    /// <summary>
    /// Moves the state's sink into it even when it is already current (exit, then enter again).
    /// </summary>
    public void ChangeStateForce(string name)
    {
        Change(name, true);
    }

    /// <summary>
    /// Runs the execute callback of each sink's current state.
    /// </summary>
    public void Update()
    {
        foreach (var sink in _sinks.ToArray())
        {
            if (_current.TryGetValue(sink, out var state))
            {
                state.OnExecute?.Invoke(state.Name);
            }
        }
    }

    private void Change(string name, bool force)
    {
        if (name == null || !_states.TryGetValue(name, out var next))
        {
            Debug.LogError("GameStateMachine: no state " + name);
            return;
        }
        _current.TryGetValue(next.Sink, out var current);
        if (current == next && !force && !next.CanReEnter)
        {
            return;
        }
        current?.OnExit?.Invoke(current.Name);
        _current[next.Sink] = next;
        next.OnEnter?.Invoke(next.Name);
    }
}
