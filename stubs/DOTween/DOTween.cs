// Stand-in for DOTween: the static entry point that runs every live tween once a frame, and its enums.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    // OutQuad is DOTween's default ease, used when SetEase is not called.
    public enum Ease { Linear, OutQuad, OutSine, InOutSine, InCirc, OutCirc }

    public enum LoopType { Restart, Yoyo }

    // Every update type runs on the one frame clock here.
    public enum UpdateType { Normal }

    public enum RotateMode { Fast, FastBeyond360, WorldAxisAdd, LocalAxisAdd }

    public enum PathType { CatmullRom }

    public enum PathMode { Full3D }

    public static class DOTween
    {
        // Root tweens (not nested in a Sequence) in creation order.
        static readonly List<Tween> live = new List<Tween>();

        static DOTween()
        {
            EngineLoop.TweenUpdate += Update;
            EngineLoop.OnReset += () =>
            {
                foreach (var t in live)
                    t.alive = false;
                live.Clear();
            };
        }

        internal static void Add(Tween t) => live.Add(t);

        internal static void Remove(Tween t) => live.Remove(t);

        // Tweens created during this pass (by callbacks) start with the next frame. A tween whose update fails
        // is reported and killed, as DOTween's safe mode does.
        static void Update()
        {
            foreach (var t in live.ToArray())
            {
                if (!t.alive)
                    continue;
                try
                {
                    t.Advance(Time.deltaTime);
                }
                catch (Exception e)
                {
                    EngineLoop.Report(e);
                    t.Kill();
                }
            }
        }

        public static Sequence Sequence() => new Sequence();

        /// <summary>Kills the tweens whose target or id is the given object.</summary>
        public static void Kill(object targetOrId)
        {
            if (targetOrId != null)
                KillWhere(t => ReferenceEquals(t.target, targetOrId) || Equals(t.id, targetOrId));
        }

        public static void KillAll() => KillWhere(t => true);

        internal static void KillWhere(Predicate<Tween> match)
        {
            foreach (var t in live.ToArray())
            {
                if (match(t))
                    t.Kill();
            }
        }
    }
}
