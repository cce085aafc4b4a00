// Stand-in for the DOTween plug-in (DG.Tweening): tweens that move or turn a transform over frames
// of the engine stand-in's simulated time, then call their OnComplete.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public class Tween
    {
        internal static readonly List<Tween> all = new List<Tween>();
        readonly Transform target;
        readonly float duration;
        readonly Action<float> apply;
        float elapsed;
        bool done;
        internal TweenCallback onComplete;

        internal Tween(Transform target, float duration, Action<float> apply)
        {
            this.target = target;
            this.duration = duration;
            this.apply = apply;
            all.Add(this);
        }

        /// <summary>A tween whose object was destroyed ends without its callback.</summary>
        internal static void Step(float deltaTime)
        {
            foreach (Tween t in all.ToArray())
            {
                t.done = t.target == null;
                if (t.done)
                    continue;
                t.elapsed += deltaTime;
                float progress = t.duration > 0 ? Math.Min(1f, t.elapsed / t.duration) : 1f;
                t.apply(progress);
                t.done = progress >= 1f;
                if (t.done)
                    t.onComplete?.Invoke();
            }
            all.RemoveAll(t => t.done);
        }
    }

    public class Tweener : Tween
    {
        internal Tweener(Transform target, float duration, Action<float> apply) : base(target, duration, apply) { }
    }

    public static class ShortcutExtensions
    {
        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration)
        {
            Vector3 from = target.position;
            // Moves linearly; DOTween's own tweens follow its default ease, OutQuad, unless
            // another ease is set.
            return new Tweener(target, duration, p => target.position = Vector3.Lerp(from, endValue, p));
        }

        public static Tweener DORotate(this Transform target, Vector3 endValue, float duration)
        {
            Vector3 from = target.eulerAngles;
            return new Tweener(target, duration, p => target.eulerAngles = Vector3.Lerp(from, endValue, p));
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onComplete = action;
            return t;
        }
    }
}
