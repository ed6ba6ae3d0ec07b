// Stand-in for DOTween: Tween, Tweener and Sequence on the frame clock, and their chained settings.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public abstract class Tween
    {
        internal object target, id;
        internal float delay, duration;
        internal int loops = 1;
        internal LoopType loopType;
        internal Ease ease = Ease.OutQuad;
        internal bool relative, alive = true, nested, started, completed;
        internal TweenCallback onComplete;
        // Time since the tween began (delay included), as last rendered.
        internal double pos;

        // Autoplay: a new tween is live from the frame it is created in.
        internal Tween() => DOTween.Add(this);

        // Delay plus every loop; an endless tween counts one loop (inside a Sequence).
        internal double Length => delay + (double)duration * Math.Max(loops, 1);

        internal virtual void Startup()
        {
        }

        // Renders loop k at fraction f of the loop (already mirrored for Yoyo).
        internal abstract void Apply(int k, float f);

        internal abstract bool TargetDead();

        // Back to its start, as before it first played (a nested tween, when its Sequence loops).
        internal virtual void Rewind()
        {
            completed = false;
            pos = 0;
        }

        // The game never asks for complete: a killed tween just stops where it is.
        public void Kill(bool complete = false)
        {
            if (!alive || nested)
                return;
            alive = false;
            DOTween.Remove(this);
        }

        internal void Advance(float dt)
        {
            if (TargetDead() || Goto(pos + dt))
                Kill();
        }

        /// <summary>Renders the tween at time t since it began; true once every loop has played.</summary>
        internal bool Goto(double t)
        {
            pos = t;
            if (t < delay)
                return false;
            if (!started)
            {
                started = true;
                Startup();
            }
            t -= delay;
            bool done = duration <= 0f || (loops >= 0 && t >= (double)duration * Math.Max(loops, 1));
            int k;
            float f;
            if (done)
            {
                k = Math.Max(loops, 1) - 1;
                f = 1f;
            }
            else
            {
                k = (int)(t / duration);
                f = (float)(t / duration - k);
            }
            if (loopType == LoopType.Yoyo && k % 2 == 1)
                f = 1f - f;
            Apply(k, f);
            if (done && !completed)
            {
                completed = true;
                try
                {
                    onComplete?.Invoke();
                }
                catch (Exception e)
                {
                    // As DOTween's safe mode: the error is reported and the tween goes on.
                    EngineLoop.Report(e);
                }
            }
            return done;
        }

        internal static float Eval(Ease e, float t)
        {
            if (t <= 0f || t >= 1f)
                return t <= 0f ? 0f : 1f;
            switch (e)
            {
                case Ease.OutQuad: return t * (2f - t);
                case Ease.OutSine: return Mathf.Sin(t * Mathf.PI / 2f);
                case Ease.InOutSine: return (1f - Mathf.Cos(Mathf.PI * t)) / 2f;
                case Ease.InCirc: return 1f - Mathf.Sqrt(1f - t * t);
                case Ease.OutCirc: return Mathf.Sqrt(1f - (t - 1f) * (t - 1f));
                default: return t;
            }
        }
    }

    /// <summary>
    /// One value tween. Its startup reads the start value (when the delay is over), is told whether the tween is
    /// relative, and returns the setter of a progress value: 0 is the start, 1 the end.
    /// </summary>
    public class Tweener : Tween
    {
        readonly Func<bool, Action<float>> startup;
        Action<float> set;

        internal Tweener(object target, float duration, Func<bool, Action<float>> startup)
        {
            this.target = target;
            this.duration = duration;
            this.startup = startup;
        }

        internal override void Startup() => set = startup(relative);

        internal override void Apply(int k, float f) => set(Eval(ease, f));

        internal override bool TargetDead() => target is UnityEngine.Object o && o == null;

        internal override void Rewind()
        {
            if (started)
                set(0f);
            base.Rewind();
        }
    }

    /// <summary>Plays its nested tweens and callbacks on its own timeline.</summary>
    public sealed class Sequence : Tween
    {
        readonly List<(float at, Tween tween)> items = new List<(float at, Tween tween)>();
        int loop = -1;

        internal Sequence()
        {
            ease = Ease.Linear;
        }

        public Sequence Append(Tween t) => Insert(duration, t);

        public Sequence Insert(float atPosition, Tween t)
        {
            DOTween.Remove(t);
            t.nested = true;
            items.Add((atPosition, t));
            duration = Math.Max(duration, atPosition + (float)t.Length);
            return this;
        }

        // A callback is a nested tween of no duration whose OnComplete is the callback.
        public Sequence AppendCallback(TweenCallback callback) =>
            Insert(duration, new Tweener(null, 0f, r => p => { }) { onComplete = callback });

        internal override bool TargetDead() => items.Exists(i => i.tween.TargetDead());

        // The items render in order, and those not yet reached wait. A new loop first sets the items back to their
        // start, last first, so that the first item's start value stands. (The game loops Sequences by Restart only.)
        internal override void Apply(int k, float f)
        {
            if (k != loop)
            {
                if (loop >= 0)
                {
                    for (int i = items.Count - 1; i >= 0; i--)
                        items[i].tween.Rewind();
                }
                loop = k;
            }
            float s = Eval(ease, f) * duration;
            foreach (var (at, t) in items)
            {
                double local = Math.Min(s - at, t.Length);
                if (local < 0 || (t.completed && t.pos >= t.Length))
                    continue;
                t.Goto(local);
            }
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            t.ease = ease;
            return t;
        }

        public static T SetLoops<T>(this T t, int loops) where T : Tween
        {
            t.loops = loops;
            return t;
        }

        public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween
        {
            t.loopType = loopType;
            return t.SetLoops(loops);
        }

        public static T SetDelay<T>(this T t, float delay) where T : Tween
        {
            t.delay = delay;
            return t;
        }

        public static T SetRelative<T>(this T t, bool isRelative = true) where T : Tween
        {
            t.relative = isRelative;
            return t;
        }

        public static T SetTarget<T>(this T t, object target) where T : Tween
        {
            t.target = target;
            return t;
        }

        public static T SetId<T>(this T t, object id) where T : Tween
        {
            t.id = id;
            return t;
        }

        public static T SetUpdate<T>(this T t, UpdateType updateType, bool isIndependentUpdate = false) where T : Tween => t;

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onComplete = action;
            return t;
        }
    }
}
