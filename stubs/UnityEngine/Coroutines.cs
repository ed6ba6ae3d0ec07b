// Stand-in for Unity's coroutines: Coroutine, the yield instructions, AsyncOperation, and the scheduler that resumes them each frame.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class WaitForSeconds
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public sealed class WaitForEndOfFrame
    {
    }

    /// <summary>Done at once unless a subclass says otherwise (a scene load or a web request sets isDone false until it ends).</summary>
    public class AsyncOperation
    {
        public bool isDone { get; internal set; } = true;

        public float progress { get; internal set; } = 1f;

        public bool allowSceneActivation { get; set; } = true;
    }

    public sealed class Coroutine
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
    /// the next frame: null (one frame), WaitForSeconds (game time), AsyncOperation (isDone); WaitForEndOfFrame resumes
    /// at the end of the frame.
    /// </summary>
    internal static class Coroutines
    {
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

        internal static void Resume(bool endOfFrame)
        {
            foreach (Coroutine c in running.ToArray())
            {
                if (Object.IsNull(c.owner))
                {
                    c.done = true;
                }
                else if (!c.done && c.wait is WaitForEndOfFrame == endOfFrame && (endOfFrame || Time.frameCount > c.yieldFrame) && Ready(c))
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
                case AsyncOperation op:
                    return op.isDone;
                // Any other yielded value resumes on the next frame in this stub, including a
                // Coroutine from a nested StartCoroutine. Unity instead waits for a yielded
                // Coroutine to finish.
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
                if (current is IEnumerator nested)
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
