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

        /// <summary>At the end of each frame, before the pending destroys.</summary>
        internal static event Action EndOfFrame;

        /// <summary>Raised by EngineHost.Reset: everything with static state clears it.</summary>
        internal static event Action OnReset;

        /// <summary>Live root objects (templates excluded), in the order they became roots.</summary>
        internal static readonly List<GameObject> roots = new List<GameObject>();

        /// <summary>The object whose component is being constructed (read by Component's constructor).</summary>
        internal static GameObject constructing;

        private static readonly List<MonoBehaviour> Woken = new List<MonoBehaviour>();
        private static readonly List<MonoBehaviour> Deferred = new List<MonoBehaviour>();
        private static readonly List<(Object obj, double due)> Doomed = new List<(Object, double)>();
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
            private bool _closed;

            public void Dispose()
            {
                if (_closed)
                {
                    return;
                }
                _closed = true;
                _deferDepth = Math.Max(0, _deferDepth - 1);
                if (_deferDepth > 0)
                {
                    return;
                }
                MonoBehaviour[] batch = Deferred.ToArray();
                Deferred.Clear();
                foreach (MonoBehaviour mb in batch)
                {
                    mb.wakePending = false;
                }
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
                mb.wakePending = true;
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
            var affected = new List<GameObject>();
            Collect(go, affected, true);
            foreach (GameObject g in affected)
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
                    else if (!mb.wakePending)
                    {
                        Wake(mb);
                    }
                }
            }
        }

        /// <summary>The object and its descendants, parents first; onlyActiveSelf stops at children switched off.</summary>
        private static void Collect(GameObject go, List<GameObject> into, bool onlyActiveSelf)
        {
            into.Add(go);
            foreach (Transform child in go.transform.children)
            {
                if (!onlyActiveSelf || child.gameObject.activeFlag)
                {
                    Collect(child.gameObject, into, onlyActiveSelf);
                }
            }
        }

        /// <summary>
        /// Calls the named method (any visibility, most-derived declaration, none or one parameter) and reports an exception
        /// as Unity logs it. An IEnumerator result is started as a coroutine (IEnumerator Start). False when there is none.
        /// </summary>
        internal static bool Call(MonoBehaviour mb, string name, object arg = null) => Invoke(mb, Find(mb.GetType(), name), arg);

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

        private static bool Invoke(MonoBehaviour mb, MethodInfo method, object arg)
        {
            if (method == null)
            {
                return false;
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
            return true;
        }

        /// <summary>An exception thrown by a script: printed to standard error (even with logging off) and the frame goes on, as in Unity.</summary>
        internal static void Report(Exception e) => Console.Error.WriteLine("Exception: " + e);

        internal static void DestroyLater(Object obj, float delay) => Doomed.Add((obj, Time.now + delay));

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
            var all = new List<GameObject>();
            Collect(go, all, false);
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

        /// <summary>Every live object that is not a template: the roots first, then their descendants level by level.</summary>
        internal static IEnumerable<GameObject> AllLiveObjects()
        {
            var level = roots.Where(g => !g.destroyed).OrderBy(g => g.serial).ToList();
            while (level.Count > 0)
            {
                foreach (GameObject g in level)
                {
                    yield return g;
                }
                level = level.SelectMany(g => g.transform.children).Select(t => t.gameObject).Where(g => !g.destroyed).ToList();
            }
        }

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
            Time.now += Time.FrameStep * Time.timeScale;
            while (Time.fixedNow + Time.FixedStep <= Time.now + 1e-9)
            {
                Time.inFixed = true;
                Each(Woken.ToArray(), 0);
                PhysicsStep?.Invoke();
                Time.fixedNow += Time.FixedStep;
                Time.inFixed = false;
                Coroutines.Resume(Coroutines.Fixed);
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
            Coroutines.Resume(Coroutines.Frame);
            TweenUpdate?.Invoke();
            Each(scripts, 2);
            Coroutines.Resume(Coroutines.EndOfFrame);
            EndOfFrame?.Invoke();
            for (int pass = 0; pass < 100; pass++)
            {
                var due = Doomed.Where(d => d.due <= Time.now + 1e-9).ToList();
                if (due.Count == 0)
                {
                    break;
                }
                Doomed.RemoveAll(d => d.due <= Time.now + 1e-9);
                due.ForEach(d => { if (!Object.IsNull(d.obj)) DestroyNow(d.obj); });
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
            constructing = null;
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

            public override SynchronizationContext CreateCopy() => this;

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
