// Stand-in for Unity's coroutines: Coroutine, the yield instructions, AsyncOperation, and the scheduler that resumes them each frame.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction
    {
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    public sealed class WaitForFixedUpdate : YieldInstruction
    {
    }

    /// <summary>Waits while keepWaiting is true, checked once a frame.</summary>
    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }

        public object Current => null;

        public bool MoveNext() => keepWaiting;

        public virtual void Reset()
        {
        }
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        private readonly Func<bool> _predicate;

        public WaitUntil(Func<bool> predicate) => _predicate = predicate;

        public override bool keepWaiting => !_predicate();
    }

    public sealed class WaitWhile : CustomYieldInstruction
    {
        private readonly Func<bool> _predicate;

        public WaitWhile(Func<bool> predicate) => _predicate = predicate;

        public override bool keepWaiting => _predicate();
    }

    /// <summary>Done at once unless a subclass says otherwise (a scene load or a web request sets isDone false until it ends).</summary>
    public class AsyncOperation : YieldInstruction
    {
        internal AsyncOperation()
        {
        }

        public bool isDone { get; internal set; } = true;

        public float progress { get; internal set; } = 1f;

        public bool allowSceneActivation { get; set; } = true;
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        internal readonly IEnumerator routine;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal object wait;
        internal double resumeAt;
        internal int yieldFrame;
        internal bool done;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            this.routine = routine;
            stack.Push(routine);
        }
    }

    /// <summary>
    /// Every running coroutine. A yielded IEnumerator runs nested at once; anything else is waited on and checked from
    /// the next frame: null (one frame), WaitForSeconds (game time), Coroutine (until it ends), AsyncOperation (isDone),
    /// CustomYieldInstruction (keepWaiting); WaitForEndOfFrame and WaitForFixedUpdate resume in their own phases.
    /// </summary>
    internal static class Coroutines
    {
        internal const int Frame = 0, EndOfFrame = 1, Fixed = 2;
        internal static readonly List<Coroutine> running = new List<Coroutine>();

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
        {
            var c = new Coroutine(owner, routine);
            running.Add(c);
            Step(c);
            return c;
        }

        internal static void Stop(Predicate<Coroutine> match)
        {
            foreach (Coroutine c in running)
            {
                if (!c.done && match(c))
                {
                    c.done = true;
                }
            }
        }

        internal static void Resume(int phase)
        {
            foreach (Coroutine c in running.ToArray())
            {
                int kind = c.wait is WaitForEndOfFrame ? EndOfFrame : c.wait is WaitForFixedUpdate ? Fixed : Frame;
                if (Object.IsNull(c.owner))
                {
                    c.done = true;
                }
                else if (!c.done && kind == phase && (phase == EndOfFrame || Time.frameCount > c.yieldFrame) && Ready(c))
                {
                    Step(c);
                }
            }
            running.RemoveAll(c => c.done);
        }

        private static bool Ready(Coroutine c)
        {
            switch (c.wait)
            {
                case WaitForSeconds _:
                    return Time.now >= c.resumeAt - 1e-9;
                case Coroutine other:
                    return other.done;
                case AsyncOperation op:
                    return op.isDone;
                case CustomYieldInstruction custom:
                    return !custom.keepWaiting;
                default:
                    return true;
            }
        }

        private static void Step(Coroutine c)
        {
            while (!c.done)
            {
                IEnumerator top = c.stack.Peek();
                bool more;
                try
                {
                    more = top.MoveNext();
                }
                catch (Exception e)
                {
                    c.done = true;
                    EngineLoop.Report(e);
                    return;
                }
                if (c.done)
                {
                    return;
                }
                if (!more)
                {
                    c.stack.Pop();
                    c.done = c.stack.Count == 0;
                    continue;
                }
                object current = top.Current;
                if (current is IEnumerator nested && !(current is CustomYieldInstruction))
                {
                    c.stack.Push(nested);
                    continue;
                }
                c.wait = current;
                c.yieldFrame = Time.frameCount;
                c.resumeAt = Time.now + (current is WaitForSeconds w ? w.seconds : 0f);
                return;
            }
        }
    }
}
