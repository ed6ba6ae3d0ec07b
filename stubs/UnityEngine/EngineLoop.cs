// Stand-in for Unity's player loop: the live objects, the script life cycle by name, destroys, and one frame in Unity's order.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;

namespace UnityEngine
{
    /// <summary>
    /// Life cycle, once per script: Awake then OnEnable when it is added to an object active in the hierarchy (outside a
    /// DeferWake scope) or when its object first becomes active; OnEnable/OnDisable on later changes; Start before its
    /// first Update; OnDestroy (only if woken) when it or its object is destroyed. Templates never wake.
    /// </summary>
    internal static class EngineLoop
    {
        /// <summary>Once per fixed step, right after the scripts' FixedUpdate.</summary>
        internal static event Action PhysicsStep;

        /// <summary>Once a frame, after coroutines resume and before LateUpdate.</summary>
        internal static event Action TweenUpdate;

        /// <summary>Raised by EngineHost.Reset: everything with static state clears it.</summary>
        internal static event Action OnReset;

        /// <summary>Live root objects (templates excluded), in the order they became roots.</summary>
        internal static readonly List<GameObject> roots = new List<GameObject>();

        /// <summary>The object whose component is being constructed (read by Component's constructor).</summary>
        internal static GameObject constructing;

        /// <summary>What Destroy asked for: destroyed at the end of the frame.</summary>
        internal static readonly List<Object> Doomed = new List<Object>();

        private static readonly List<MonoBehaviour> Woken = new List<MonoBehaviour>();
        private static readonly List<MonoBehaviour> Deferred = new List<MonoBehaviour>();
        private static readonly Dictionary<(Type, string), MethodInfo> Methods = new Dictionary<(Type, string), MethodInfo>();
        private static readonly string[] LoopNames = { "FixedUpdate", "Update", "LateUpdate" };
        private static int _deferDepth;

        internal static readonly FrameContext Context = new FrameContext();

        internal static Component Construct(GameObject go, Type type)
        {
            GameObject outer = constructing;
            constructing = go;
            try
            {
                return (Component)Activator.CreateInstance(type, true);
            }
            finally
            {
                constructing = outer;
            }
        }

        /// <summary>While a scope is open, added scripts wait; when the last one closes they wake in the order added.</summary>
        internal static IDisposable DeferWake()
        {
            _deferDepth++;
            return new Scope();
        }

        private sealed class Scope : IDisposable
        {
            public void Dispose()
            {
                _deferDepth = Math.Max(0, _deferDepth - 1);
                if (_deferDepth > 0)
                {
                    return;
                }
                MonoBehaviour[] batch = Deferred.ToArray();
                Deferred.Clear();
                foreach (MonoBehaviour mb in batch)
                {
                    if (!mb.awoken && !mb.destroyed && mb.gameObject.activeInHierarchy && !mb.gameObject.IsTemplate)
                    {
                        Wake(mb);
                    }
                }
            }
        }

        internal static void Added(Component c)
        {
            if (!(c is MonoBehaviour mb) || c.gameObject.IsTemplate)
            {
                return;
            }
            if (_deferDepth > 0)
            {
                Deferred.Add(mb);
            }
            else if (mb.gameObject.activeInHierarchy)
            {
                Wake(mb);
            }
        }

        private static void Wake(MonoBehaviour mb)
        {
            mb.awoken = true;
            mb.loop = Array.ConvertAll(LoopNames, n => Find(mb.GetType(), n));
            Woken.Add(mb);
            Call(mb, "Awake");
            SendEnable(mb);
        }

        private static void SendEnable(MonoBehaviour mb)
        {
            if (!mb.destroyed && !mb.enabledSent && mb.enabled && mb.gameObject.activeInHierarchy)
            {
                mb.enabledSent = true;
                Call(mb, "OnEnable");
            }
        }

        private static void SendDisable(MonoBehaviour mb)
        {
            if (mb.enabledSent)
            {
                mb.enabledSent = false;
                Call(mb, "OnDisable");
            }
        }

        internal static void EnabledChanged(Behaviour b)
        {
            if (b is MonoBehaviour mb && mb.awoken && !mb.destroyed)
            {
                if (mb.enabled)
                {
                    SendEnable(mb);
                }
                else
                {
                    SendDisable(mb);
                }
            }
        }

        /// <summary>The object's activeInHierarchy changed: wake or enable (parents first), or disable and stop coroutines.</summary>
        internal static void ActiveChanged(GameObject go, bool nowActive)
        {
            if (go.IsTemplate)
            {
                return;
            }
            foreach (GameObject g in go.Tree().ToList())
            {
                foreach (Component c in g.components.ToArray())
                {
                    if (!(c is MonoBehaviour mb) || mb.destroyed || g.activeInHierarchy != nowActive)
                    {
                        continue;
                    }
                    if (!nowActive)
                    {
                        SendDisable(mb);
                        Coroutines.Stop(co => ReferenceEquals(co.owner, mb));
                    }
                    else if (mb.awoken)
                    {
                        SendEnable(mb);
                    }
                    else if (!Deferred.Contains(mb))
                    {
                        Wake(mb);
                    }
                }
            }
        }

        /// <summary>
        /// Calls the named method, if the script has one (any visibility, most-derived declaration, none or one parameter),
        /// and reports an exception as Unity logs it. An IEnumerator result is started as a coroutine (IEnumerator Start).
        /// </summary>
        internal static void Call(MonoBehaviour mb, string name, object arg = null) => Invoke(mb, Find(mb.GetType(), name), arg);

        private static MethodInfo Find(Type type, string name)
        {
            if (!Methods.TryGetValue((type, name), out MethodInfo found))
            {
                for (Type t = type; found == null && t != typeof(MonoBehaviour) && t != null; t = t.BaseType)
                {
                    found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(m => m.Name == name && m.GetParameters().Length <= 1);
                }
                Methods[(type, name)] = found;
            }
            return found;
        }

        private static void Invoke(MonoBehaviour mb, MethodInfo method, object arg)
        {
            if (method == null)
            {
                return;
            }
            try
            {
                object result = method.Invoke(mb, BindingFlags.DoNotWrapExceptions, null, method.GetParameters().Length == 1 ? new[] { arg } : null, null);
                if (result is IEnumerator routine && mb.gameObject.activeInHierarchy)
                {
                    mb.StartCoroutine(routine);
                }
            }
            catch (Exception e)
            {
                Report(e);
            }
        }

        /// <summary>An exception thrown by a script: printed to standard error (even with logging off) and the frame goes on, as in Unity.</summary>
        internal static void Report(Exception e) => Console.Error.WriteLine("Exception: " + e);

        internal static void DestroyNow(Object obj)
        {
            switch (obj)
            {
                case GameObject go:
                    DestroyObject(go);
                    break;
                case Transform _:
                    Debug.LogError("Can't destroy Transform component of '" + obj.name + "'.");
                    break;
                case Component c:
                    if (c is MonoBehaviour mb)
                    {
                        Finish(new[] { mb });
                    }
                    c.gameObject.components.RemoveAll(x => ReferenceEquals(x, c));
                    c.destroyed = true;
                    break;
                default:
                    obj.destroyed = true;
                    break;
            }
        }

        /// <summary>OnDisable where enabled, coroutines stopped, then OnDestroy where woken; parents first.</summary>
        private static void DestroyObject(GameObject go)
        {
            if (go.dying || go.destroyed)
            {
                return;
            }
            List<GameObject> all = go.Tree().ToList();
            all.ForEach(g => g.dying = true);
            Finish(all.SelectMany(g => g.components).OfType<MonoBehaviour>().ToList());
            go.transform.Detach();
            foreach (GameObject g in all)
            {
                g.destroyed = true;
                g.components.ForEach(c => c.destroyed = true);
            }
        }

        private static void Finish(IList<MonoBehaviour> scripts)
        {
            var set = new HashSet<MonoBehaviour>(scripts, ReferenceEqualityComparer.Instance);
            foreach (MonoBehaviour mb in scripts)
            {
                SendDisable(mb);
            }
            Coroutines.Stop(c => set.Contains(c.owner));
            foreach (MonoBehaviour mb in scripts)
            {
                if (mb.awoken && !mb.destroyed)
                {
                    Call(mb, "OnDestroy");
                }
            }
        }

        /// <summary>Every live object that is not a template: each root, in creation order, then the objects under it.</summary>
        internal static IEnumerable<GameObject> AllLiveObjects() => EngineHost.Roots.SelectMany(g => g.Tree());

        /// <summary>Sends a message to every woken script still alive (OnApplicationQuit, OnApplicationPause).</summary>
        internal static void Broadcast(string name, object arg = null)
        {
            foreach (MonoBehaviour mb in Woken.ToArray())
            {
                if (!mb.destroyed)
                {
                    Call(mb, name, arg);
                }
            }
        }

        private static bool Runs(MonoBehaviour mb) => !mb.destroyed && mb.enabled && mb.gameObject.activeInHierarchy;

        /// <summary>FixedUpdate (0), Update (1) or LateUpdate (2) of every started script that runs.</summary>
        private static void Each(MonoBehaviour[] scripts, int loop)
        {
            foreach (MonoBehaviour mb in scripts)
            {
                if (mb.loop[loop] != null && mb.started && Runs(mb))
                {
                    Invoke(mb, mb.loop[loop], null);
                }
            }
        }

        internal static void Frame()
        {
            SynchronizationContext.SetSynchronizationContext(Context);
            Time.frameCount++;
            Context.RunPosted();
            Time.now += Time.FrameStep;
            while (Time.fixedNow + Time.FixedStep <= Time.now + 1e-9)
            {
                Time.inFixed = true;
                Each(Woken.ToArray(), 0);
                PhysicsStep?.Invoke();
                Time.fixedNow += Time.FixedStep;
                Time.inFixed = false;
            }
            MonoBehaviour[] scripts = Woken.ToArray();
            foreach (MonoBehaviour mb in scripts)
            {
                if (!mb.started && Runs(mb))
                {
                    mb.started = true;
                    Call(mb, "Start");
                }
            }
            Each(scripts, 1);
            Coroutines.Resume(false);
            TweenUpdate?.Invoke();
            Each(scripts, 2);
            Coroutines.Resume(true);
            // Destroys asked for by OnDestroy are done here too (a bounded number of rounds).
            for (int round = 0; round < 100 && Doomed.Count > 0; round++)
            {
                Object[] due = Doomed.ToArray();
                Doomed.Clear();
                foreach (Object obj in due)
                {
                    if (!Object.IsNull(obj))
                    {
                        DestroyNow(obj);
                    }
                }
            }
            SceneManagement.SceneManager.EndOfFrame();
            Woken.RemoveAll(mb => mb.destroyed);
        }

        internal static void Reset()
        {
            foreach (GameObject g in AllLiveObjects().ToList())
            {
                g.destroyed = true;
                g.components.ForEach(c => c.destroyed = true);
            }
            roots.Clear();
            Woken.Clear();
            Deferred.Clear();
            Doomed.Clear();
            Coroutines.running.Clear();
            Context.Clear();
            _deferDepth = 0;
            SceneManagement.SceneManager.Reset();
            Time.Reset();
            PlayerPrefs.Reset();
            Input.held = null;
            EngineHost.QuitRequested = false;
            Debug.unityLogger.logEnabled = true;
            OnReset?.Invoke();
        }

        /// <summary>The main thread's SynchronizationContext: callbacks posted from any thread run at the start of the next frame.</summary>
        internal sealed class FrameContext : SynchronizationContext
        {
            private readonly ConcurrentQueue<(SendOrPostCallback callback, object state)> _posted = new ConcurrentQueue<(SendOrPostCallback, object)>();

            public override void Post(SendOrPostCallback d, object state) => _posted.Enqueue((d, state));

            internal void RunPosted()
            {
                for (int n = _posted.Count; n > 0 && _posted.TryDequeue(out var item); n--)
                {
                    try
                    {
                        item.callback(item.state);
                    }
                    catch (Exception e)
                    {
                        Report(e);
                    }
                }
            }

            internal void Clear() => _posted.Clear();
        }
    }
}
