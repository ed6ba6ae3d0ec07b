// Stand-in for UnityEngine.Events: the listener delegates and the runtime listener lists of UnityEvent.
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public delegate void UnityAction<T0>(T0 arg0);

    /// <summary>
    /// Runtime listeners only. Invoke calls the listeners present when it starts, so a listener may add or remove
    /// listeners (itself included) while it runs; the change takes effect from the next Invoke.
    /// </summary>
    public class UnityEvent
    {
        List<UnityAction> _calls;

        public void AddListener(UnityAction call)
        {
            (_calls ??= new List<UnityAction>()).Add(call);
        }

        public void RemoveListener(UnityAction call)
        {
            _calls?.Remove(call);
        }

        public void RemoveAllListeners()
        {
            _calls?.Clear();
        }

        public void Invoke()
        {
            if (_calls == null || _calls.Count == 0)
                return;
            foreach (var call in _calls.ToArray())
                call();
        }
    }

    /// <summary>The one-argument form of <see cref="UnityEvent"/>, with the same rules.</summary>
    public class UnityEvent<T0>
    {
        List<UnityAction<T0>> _calls;

        public void AddListener(UnityAction<T0> call)
        {
            (_calls ??= new List<UnityAction<T0>>()).Add(call);
        }

        public void RemoveListener(UnityAction<T0> call)
        {
            _calls?.Remove(call);
        }

        public void RemoveAllListeners()
        {
            _calls?.Clear();
        }

        public void Invoke(T0 arg0)
        {
            if (_calls == null || _calls.Count == 0)
                return;
            foreach (var call in _calls.ToArray())
                call(arg0);
        }
    }
}
