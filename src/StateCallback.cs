/// <summary>
/// Enter, execute and exit callback of a StateMachineState; receives the state's name.
/// </summary>
public delegate void StateCallback(string stateName);
