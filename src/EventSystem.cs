using System;
using System.Collections.Generic;
using System.Runtime.ExceptionServices;
using System.Threading;
using UnityEngine;

namespace MEvent
{
    /// <summary>
    /// The game's event bus. Fire calls the handlers at once; FireNextFrame queues the event and
    /// OnUpdate (called every frame by LogicManager) sends it in a later frame than the one it was
    /// queued in (events are stamped with Time.frameCount), so a queued event always goes out after
    /// that frame's destroys. Dispatch runs over a snapshot of the handlers: a handler bound during it
    /// is first called by the next event, one unbound during it is no longer called. A handler whose
    /// object has been destroyed is unbound instead of called. An exception in a handler does not stop
    /// the others (see ThrowLater).
    /// </summary>
    public class EventSystem : Singleton<EventSystem>
    {
        private readonly Dictionary<eEventType, List<EventObject>> _handlers = new Dictionary<eEventType, List<EventObject>>();
        private readonly List<(int frame, eEventType type, object[] args)> _queue = new List<(int, eEventType, object[])>();

        /// <summary>
        /// Binding the same handler to the same event again returns the handle it already has (the
        /// managers bind again each time LogicManager.OnStart runs), so it is never called twice.
        /// </summary>
        public EventObject Bind(eEventType type, CommonFunc callback)
        {
            if (!_handlers.TryGetValue(type, out var list))
            {
                list = new List<EventObject>();
                _handlers.Add(type, list);
            }
            foreach (var bound in list)
            {
                if (Equals(bound.Callback, callback))
                {
                    return bound;
                }
            }
            var eo = new EventObject(type, callback);
            list.Add(eo);
            return eo;
        }

        /// <summary>
        /// Null (a handle never bound) and a handle already unbound are ignored.
        /// </summary>
        public void UnBind(EventObject eo)
        {
            if (eo == null || !eo.Bound)
            {
                return;
            }
            eo.Bound = false;
            if (_handlers.TryGetValue(eo.Type, out var list))
            {
                list.Remove(eo);
            }
        }

        public void Fire(eEventType type, params object[] args)
        {
            if (!_handlers.TryGetValue(type, out var list) || list.Count == 0)
            {
                return;
            }
            foreach (var eo in list.ToArray())
            {
                if (!eo.Bound)
                {
                    continue;
                }
                if (eo.Callback?.Target is UnityEngine.Object owner && owner == null)
                {
                    UnBind(eo);
                    continue;
                }
                try
                {
                    eo.Callback?.Invoke(args);
                }
                catch (Exception e)
                {
                    ThrowLater(e);
                }
            }
        }

        /// <summary>
        /// Throws a handler's or timer callback's exception again, alone, in the next frame (posted to the
        /// main thread's SynchronizationContext), where the engine reports it as uncaught (the host prints
        /// those even with logging off); the other handlers and the caller go on. Else it is thrown at once.
        /// </summary>
        internal static void ThrowLater(Exception e)
        {
            var fault = ExceptionDispatchInfo.Capture(e);
            var context = SynchronizationContext.Current;
            if (context == null)
            {
                fault.Throw();
            }
            context.Post(_ => fault.Throw(), null);
        }

        public void FireNextFrame(eEventType type, params object[] args)
        {
            _queue.Add((Time.frameCount, type, args));
        }

        /// <summary>
        /// Sends, in order, every queued event stamped with another frame than this one. Events queued
        /// while they are sent wait for the next frame.
        /// </summary>
        public void OnUpdate()
        {
            int frame = Time.frameCount;
            var due = _queue.FindAll(q => q.frame != frame);
            if (due.Count == 0)
            {
                return;
            }
            _queue.RemoveAll(q => q.frame != frame);
            foreach (var q in due)
            {
                Fire(q.type, q.args);
            }
        }
    }
}
