/// <summary>
/// A named state of a GameStateMachine, in one sink, with its enter, execute and exit callbacks.
/// </summary>
public class StateMachineState
{
    internal readonly string Name;
    internal readonly string Sink;
    internal StateCallback OnEnter;
    internal StateCallback OnExecute;
    internal StateCallback OnExit;
    internal bool CanReEnter;

    internal StateMachineState(string name, string sink)
    {
        Name = name;
        Sink = sink;
    }

    /// <summary>
    /// Any callback may be null.
    /// </summary>
    public void SetCallbackAsMultiFunctions(StateCallback enter, StateCallback execute, StateCallback exit)
    {
        OnEnter = enter;
        OnExecute = execute;
        OnExit = exit;
    }

    /// <summary>
    /// Whether ChangeState into this state while it is current exits and enters it again (else
    /// nothing happens). Off by default.
    /// </summary>
    public void SetStateCanReEnter(bool canReEnter)
    {
        CanReEnter = canReEnter;
    }
}
