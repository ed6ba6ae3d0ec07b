// Stand-in for DOTween: the DO* shortcut methods on Transform, Text and CanvasGroup, and DOKill.
using System;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration) =>
            To(target, duration, () => target.position, v => target.position = v, endValue);

        public static Tweener DOMoveY(this Transform target, float endValue, float duration) =>
            To(target, duration, () => target.position.y, v => target.position = With(target.position, 1, v), endValue);

        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration) =>
            To(target, duration, () => target.localPosition, v => target.localPosition = v, endValue);

        public static Tweener DOLocalMoveX(this Transform target, float endValue, float duration) =>
            To(target, duration, () => target.localPosition.x, v => target.localPosition = With(target.localPosition, 0, v), endValue);

        public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration) =>
            To(target, duration, () => target.localPosition.y, v => target.localPosition = With(target.localPosition, 1, v), endValue);

        public static Tweener DOLocalMoveZ(this Transform target, float endValue, float duration) =>
            To(target, duration, () => target.localPosition.z, v => target.localPosition = With(target.localPosition, 2, v), endValue);

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration) =>
            To(target, duration, () => target.localScale, v => target.localScale = v, endValue);

        public static Tweener DOScaleX(this Transform target, float endValue, float duration) =>
            To(target, duration, () => target.localScale.x, v => target.localScale = With(target.localScale, 0, v), endValue);

        public static Tweener DORotate(this Transform target, Vector3 endValue, float duration) =>
            Rotate(target, false, endValue, duration, RotateMode.Fast);

        public static Tweener DOLocalRotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast) =>
            Rotate(target, true, endValue, duration, mode);

        /// <summary>Turns the transform to face the point, aiming anew each frame from where it stands then.</summary>
        public static Tweener DODynamicLookAt(this Transform target, Vector3 towards, float duration) =>
            new Tweener(target, duration, r =>
            {
                Vector3 a = target.rotation.eulerAngles;
                return p =>
                {
                    Vector3 dir = towards - target.position;
                    Vector3 b = dir.sqrMagnitude > 0f ? Quaternion.LookRotation(dir).eulerAngles : a;
                    target.rotation = Quaternion.Euler(Lerp(a, Shortest(a, b), p));
                };
            });

        /// <summary>Moves through the waypoints along a Catmull-Rom curve that starts at the current position.</summary>
        public static Tweener DOPath(this Transform target, Vector3[] path, float duration, PathType pathType,
            PathMode pathMode, int resolution) =>
            new Tweener(target, duration, r =>
            {
                var pts = new Vector3[path.Length + 1];
                pts[0] = target.position;
                path.CopyTo(pts, 1);
                return p => target.position = CatmullRom(pts, p);
            });

        // Types the end text over the start text, one more character of it at a time.
        public static Tweener DOText(this Text target, string endValue, float duration) =>
            new Tweener(target, duration, r =>
            {
                string a = target.text ?? "";
                return p =>
                {
                    int n = (int)Math.Round(endValue.Length * p);
                    target.text = endValue.Substring(0, n) + (n < a.Length ? a.Substring(n) : "");
                };
            });

        public static Tweener DOFade(this CanvasGroup target, float endValue, float duration) =>
            To(target, duration, () => target.alpha, v => target.alpha = v, endValue);

        /// <summary>Kills the root tweens whose target is this component (not Sequences holding tweens of it).</summary>
        public static void DOKill(this Component target) => DOTween.KillWhere(t => ReferenceEquals(t.target, target));

        static Tweener To(object target, float duration, Func<float> get, Action<float> set, float end) =>
            new Tweener(target, duration, rel =>
            {
                float a = get(), b = rel ? a + end : end;
                return p => set(p == 1f ? b : a + (b - a) * p);
            });

        static Tweener To(object target, float duration, Func<Vector3> get, Action<Vector3> set, Vector3 end) =>
            new Tweener(target, duration, rel =>
            {
                Vector3 a = get(), b = rel ? a + end : end;
                return p => set(Lerp(a, b, p));
            });

        // Fast turns each angle the short way; FastBeyond360 goes the whole way from the start angles to the end ones;
        // the AxisAdd modes turn by the given angles about the local or world axes. (No rotation is made relative.)
        static Tweener Rotate(Transform t, bool local, Vector3 end, float duration, RotateMode mode)
        {
            bool world = !local || mode == RotateMode.WorldAxisAdd;
            Func<Quaternion> get = world ? () => t.rotation : () => t.localRotation;
            Action<Quaternion> set = world ? q => t.rotation = q : q => t.localRotation = q;
            return new Tweener(t, duration, r =>
            {
                Quaternion q0 = get();
                if (mode == RotateMode.LocalAxisAdd)
                    return p => set(q0 * Quaternion.Euler(end * p));
                if (mode == RotateMode.WorldAxisAdd)
                    return p => set(Quaternion.Euler(end * p) * q0);
                Vector3 a = q0.eulerAngles, b = mode == RotateMode.Fast ? Shortest(a, end) : end;
                return p => set(Quaternion.Euler(Lerp(a, b, p)));
            });
        }

        static Vector3 Shortest(Vector3 a, Vector3 b) =>
            a + new Vector3(Mathf.DeltaAngle(a.x, b.x), Mathf.DeltaAngle(a.y, b.y), Mathf.DeltaAngle(a.z, b.z));

        static Vector3 Lerp(Vector3 a, Vector3 b, float p) => p == 1f ? b : a + (b - a) * p;

        static Vector3 With(Vector3 v, int axis, float value)
        {
            if (axis == 0) v.x = value;
            else if (axis == 1) v.y = value;
            else v.z = value;
            return v;
        }

        /// <summary>
        /// Progress is shared evenly among the segments whatever their lengths, and the resolution
        /// argument is never used. With three points (the start plus two waypoints), p = 0.25 gives
        /// s = 0.5, i = 0, u = 0.5, halfway through the first segment's parameter. Speed therefore
        /// changes from segment to segment, where DOTween samples the curve by length to move at an
        /// even speed.
        /// </summary>
        static Vector3 CatmullRom(Vector3[] pts, float p)
        {
            int last = pts.Length - 1;
            if (p >= 1f || last == 0)
                return pts[last];
            float s = p * last;
            int i = Math.Min((int)s, last - 1);
            float u = s - i;
            Vector3 p0 = pts[Math.Max(i - 1, 0)], p1 = pts[i], p2 = pts[i + 1], p3 = pts[Math.Min(i + 2, last)];
            return 0.5f * (2f * p1 + (p2 - p0) * u + (2f * p0 - 5f * p1 + 4f * p2 - p3) * (u * u)
                + (3f * p1 - p0 - 3f * p2 + p3) * (u * u * u));
        }
    }
}
