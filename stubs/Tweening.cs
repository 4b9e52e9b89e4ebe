// Stand-in for the DOTween library (DG.Tweening): tweens of a transform's position, rotation and scale and of a
// float, with delay, ease, OnComplete, sequences, Kill and DOKill, advanced once a frame by Engine.Step on game time.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace DG.Tweening
{
    /// <summary>
    /// Tweens keep their progress in their own fields, and DOTween.Update advances each listed
    /// tween that is not killed, then drops it once it is killed or has finished with autoKill on.
    /// Transform shortcut tweens read their start value only when the delay runs out. Sequences
    /// take appended tweens off that list and play them one after another.
    /// </summary>
    public enum Ease { Unset, Linear, OutQuad, InQuint, OutCirc, OutQuart }

    public delegate void DOSetter<T>(T value);

    public class Tween
    {
        internal object target;
        internal float delay, duration, elapsed;
        internal Ease ease = Ease.OutQuad;
        internal bool autoKill = true, started, finished, killed;
        internal Action begin;
        internal Action<float> apply;
        internal Action onComplete;

        static float Eased(Ease e, float t)
        {
            switch (e)
            {
                case Ease.Linear: return t;
                case Ease.InQuint: return t * t * t * t * t;
                case Ease.OutCirc: return (float)Math.Sqrt(1 - (t - 1) * (t - 1));
                case Ease.OutQuart: return 1 - (1 - t) * (1 - t) * (1 - t) * (1 - t);
                default: return 1 - (1 - t) * (1 - t);
            }
        }

        // advances by dt; returns the time left over once it has finished
        internal virtual float Advance(float dt)
        {
            if (finished)
            {
                return dt;
            }
            if (target is UnityEngine.Object o && !o)
            {
                killed = true;
                return 0;
            }
            elapsed += dt;
            if (elapsed < delay)
            {
                return 0;
            }
            if (!started)
            {
                started = true;
                begin?.Invoke();
            }
            float t = duration <= 0 ? 1 : Math.Min(1, (elapsed - delay) / duration);
            apply?.Invoke(Eased(ease, t));
            if (t < 1)
            {
                return 0;
            }
            finished = true;
            onComplete?.Invoke();
            return elapsed - delay - duration;
        }
    }

    public class Tweener : Tween { }

    public class Sequence : Tween
    {
        readonly List<Tween> items = new List<Tween>();

        // like DOTween, a sequence that has started takes no more tweens: the tween is refused and plays on its own
        public Sequence Append(Tween t)
        {
            if (started)
            {
                Debug.LogError("[DOTween] this sequence has started and takes no more tweens");
                return this;
            }
            DOTween.tweens.Remove(t);
            items.Add(t);
            finished = false;
            return this;
        }

        /// <summary>
        /// This advance ignores the sequence's own delay and ease, while DOTween applies SetDelay
        /// and SetEase to a whole sequence.
        /// </summary>
        internal override float Advance(float dt)
        {
            started = true;
            foreach (var item in items.Where(i => !i.finished && !i.killed))
            {
                dt = item.Advance(dt);
                if (!item.finished)
                {
                    return 0;
                }
            }
            if (!finished)
            {
                finished = true;
                onComplete?.Invoke();
            }
            return dt;
        }
    }

    public static class DOTween
    {
        internal static readonly List<Tween> tweens = new List<Tween>();

        internal static T Add<T>(T t) where T : Tween
        {
            tweens.Add(t);
            return t;
        }

        public static Sequence Sequence() => Add(new Sequence());

        public static Tweener To(DOSetter<float> setter, float startValue, float endValue, float duration) =>
            Add(new Tweener { duration = duration, ease = Ease.OutQuad, apply = t => setter(startValue + (endValue - startValue) * t) });

        internal static void Update(float dt)
        {
            foreach (var t in tweens.ToArray())
            {
                if (!t.killed)
                {
                    t.Advance(dt);
                }
                if (t.killed || (t.finished && t.autoKill))
                {
                    tweens.Remove(t);
                }
            }
        }

        internal static int Kill(object target, bool complete)
        {
            var hit = tweens.Where(t => t.target == target).ToList();
            hit.ForEach(t => t.Kill(complete));
            return hit.Count;
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.ease = ease; return t; }
        public static T SetDelay<T>(this T t, float delay) where T : Tween { t.delay = delay; return t; }
        public static T SetAutoKill<T>(this T t, bool autoKill) where T : Tween { t.autoKill = autoKill; return t; }
        public static T OnComplete<T>(this T t, Action action) where T : Tween { t.onComplete = action; return t; }
    }

    public static class ShortcutExtensions
    {
        static Tweener Vector(Transform target, Func<Vector3> get, Action<Vector3> set, Vector3 end, float duration)
        {
            Vector3 start = Vector3.zero;
            return DOTween.Add(new Tweener { target = target, duration = duration, begin = () => start = get(), apply = t => set(Vector3.LerpUnclamped(start, end, t)) });
        }

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration) => Vector(target, () => target.localScale, v => target.localScale = v, endValue, duration);
        public static Tweener DOScale(this Transform target, float endValue, float duration) => target.DOScale(Vector3.one * endValue, duration);
        /// <summary>
        /// The snapping argument is ignored here and in the two local moves below, whereas DOTween
        /// rounds the tweened values to whole numbers when it is true.
        /// </summary>
        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration, bool snapping = false) => Vector(target, () => target.position, v => target.position = v, endValue, duration);
        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration, bool snapping = false) => Vector(target, () => target.localPosition, v => target.localPosition = v, endValue, duration);

        public static Tweener DOLocalMoveX(this Transform target, float endValue, float duration, bool snapping = false)
        {
            float start = 0;
            return DOTween.Add(new Tweener { target = target, duration = duration, begin = () => start = target.localPosition.x, apply = t => target.localPosition = new Vector3(start + (endValue - start) * t, target.localPosition.y, target.localPosition.z) });
        }

        public static Tweener DORotate(this Transform target, Vector3 endValue, float duration)
        {
            Quaternion start = Quaternion.identity, end = Quaternion.Euler(endValue);
            return DOTween.Add(new Tweener { target = target, duration = duration, begin = () => start = target.rotation, apply = t => target.rotation = Quaternion.Slerp(start, end, t) });
        }

        public static int DOKill(this Component target, bool complete = false) => DOTween.Kill(target, complete);
    }

    public static class TweenExtensions
    {
        public static void Kill(this Tween t, bool complete = false)
        {
            if (complete && !t.finished)
            {
                t.Advance(float.MaxValue / 2);
            }
            t.killed = true;
            DOTween.tweens.Remove(t);
        }
    }
}
