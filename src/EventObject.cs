namespace MEvent
{
    /// <summary>
    /// The handle EventSystem.Bind returns: one bound (event, handler) pair. Pass it to UnBind to stop
    /// receiving the event; once unbound it stays dead.
    /// </summary>
    public class EventObject
    {
        internal readonly eEventType Type;
        internal readonly CommonFunc Callback;
        internal bool Bound = true;

        internal EventObject(eEventType type, CommonFunc callback)
        {
            Type = type;
            Callback = callback;
        }
    }
}
