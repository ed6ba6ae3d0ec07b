/// <summary>
/// The game's general callback: event handlers (EventSystem.Bind), timer callbacks
/// (TimerManager.Launch) and ItemIcon's end callback. Arguments are positional and boxed.
/// </summary>
public delegate void CommonFunc(params object[] args);
