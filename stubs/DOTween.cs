// Stand-in for the DOTween plug-in: a small tween runner ticked by the engine loop, with the
// tweens, sequences, eases and transform shortcuts that the scripts use. A tween reads its start
// value when it begins, after its delay, as DOTween does.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T pNewValue);

    /// <summary>
    /// Only five eases exist here; DOTween's Ease enum has many more, among them these same names.
    /// </summary>
    public enum Ease { OutQuad, Linear, InCubic, OutCubic, InOutCubic }

    /// <summary>
    /// DOTween also offers WorldAxisAdd and LocalAxisAdd, which this stub lacks.
    /// </summary>
    public enum RotateMode { Fast, FastBeyond360 }

    public abstract class Tween
    {
        internal float delay, clock;
        internal Ease ease = Ease.OutQuad;
        internal object target;
        internal TweenCallback onUpdate, onComplete;
        internal bool active = true;

        internal abstract float Span { get; }

        // Moves the tween to the given time since it was made; true once it has ended.
        internal abstract bool Goto(float time);

        internal bool Finish()
        {
            active = false;
            onComplete?.Invoke();
            return true;
        }

        public void Kill(bool complete = false)
        {
            if (complete && active) { Goto(float.MaxValue); }
            active = false;
        }
    }

    public abstract class Tweener : Tween
    {
        internal float duration;
        bool begun;
        internal override float Span => delay + duration;
        internal abstract void Begin();
        internal abstract void Apply(float share);

        internal override bool Goto(float time)
        {
            if (!active || time < delay) { return !active; }
            if (!begun) {
                begun = true;
                Begin();
            }
            float share = duration <= 0 ? 1 : Math.Min(1, (time - delay) / duration);
            Apply(Evaluate(ease, share));
            onUpdate?.Invoke();
            return share >= 1 && Finish();
        }

        static float Evaluate(Ease ease, float t)
        {
            switch (ease) {
                case Ease.Linear: return t;
                case Ease.InCubic: return t * t * t;
                case Ease.OutCubic: return 1 - (1 - t) * (1 - t) * (1 - t);
                case Ease.InOutCubic: return t < 0.5f ? 4 * t * t * t : 1 - (float)Math.Pow(-2 * t + 2, 3) / 2;
                default: return 1 - (1 - t) * (1 - t);
            }
        }
    }

    public sealed class TweenerCore<T> : Tweener
    {
        readonly DOGetter<T> getter;
        readonly DOSetter<T> setter;
        readonly Func<T, T, float, T> lerp;
        readonly Func<T, T> startOf;
        internal T endValue;
        T startValue;

        internal TweenerCore(DOGetter<T> getter, DOSetter<T> setter, T endValue, float duration, Func<T, T, float, T> lerp, Func<T, T> startOf = null)
        {
            this.getter = getter;
            this.setter = setter;
            this.endValue = endValue;
            this.duration = duration;
            this.lerp = lerp;
            this.startOf = startOf ?? (v => v);
        }

        internal override void Begin() => startValue = startOf(getter());
        internal override void Apply(float share) => setter(lerp(startValue, endValue, share));
    }

    public sealed class Sequence : Tween
    {
        readonly List<(float start, Tween tween)> parts = new List<(float, Tween)>();
        float lastStart;

        internal override float Span => delay + (parts.Count == 0 ? 0 : parts.Max(p => p.start + p.tween.Span));

        public Sequence Append(Tween t)
        {
            lastStart = Span - delay;
            return Join(t);
        }

        public Sequence Join(Tween t)
        {
            DOTween.running.Remove(t);
            parts.Add((lastStart, t));
            return this;
        }

        internal override bool Goto(float time)
        {
            if (!active || time < delay) { return !active; }
            foreach (var (start, tween) in parts.ToList()) {
                if (tween.active && time - delay >= start) { tween.Goto(time - delay - start); }
            }
            onUpdate?.Invoke();
            return parts.All(p => !p.tween.active) && Finish();
        }
    }

    public static class DOTween
    {
        internal static readonly List<Tween> running = new List<Tween>();

        static T Run<T>(T t) where T : Tween
        {
            running.Add(t);
            return t;
        }

        internal static void Tick(float deltaTime)
        {
            foreach (var t in running.ToList()) {
                if (t.Goto(t.clock += deltaTime)) { running.Remove(t); }
            }
        }

        internal static void KillAll() => running.Clear();

        internal static void Kill(object target)
        {
            foreach (var t in running.Where(t => t.target == target)) { t.Kill(); }
        }

        public static Sequence Sequence() => Run(new Sequence());

        public static TweenerCore<float> To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration) =>
            Run(new TweenerCore<float>(getter, setter, endValue, duration, (a, b, s) => a + (b - a) * s));

        public static TweenerCore<int> To(DOGetter<int> getter, DOSetter<int> setter, int endValue, float duration) =>
            Run(new TweenerCore<int>(getter, setter, endValue, duration, (a, b, s) => (int)Math.Round(a + (b - a) * s)));

        public static TweenerCore<Vector2> To(DOGetter<Vector2> getter, DOSetter<Vector2> setter, Vector2 endValue, float duration) =>
            Run(new TweenerCore<Vector2>(getter, setter, endValue, duration, (a, b, s) => a + (b - a) * s));

        public static TweenerCore<Vector3> To(DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3 endValue, float duration) =>
            Run(new TweenerCore<Vector3>(getter, setter, endValue, duration, (a, b, s) => a + (b - a) * s));

        internal static TweenerCore<Vector3> To(DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3 endValue, float duration, Func<Vector3, Vector3> startOf) =>
            Run(new TweenerCore<Vector3>(getter, setter, endValue, duration, (a, b, s) => a + (b - a) * s, startOf));
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.ease = ease; return t; }
        public static T SetDelay<T>(this T t, float delay) where T : Tween { t.delay = delay; return t; }
        public static T OnUpdate<T>(this T t, TweenCallback action) where T : Tween { t.onUpdate = action; return t; }
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }
    }

    public static class ShortcutExtensions
    {
        static T On<T>(T t, Transform target) where T : Tween { t.target = target; return t; }

        public static TweenerCore<Vector3> DOScale(this Transform target, Vector3 endValue, float duration) =>
            On(DOTween.To(() => target.localScale, v => target.localScale = v, endValue, duration), target);

        public static TweenerCore<Vector3> DOScale(this Transform target, float endValue, float duration) =>
            target.DOScale(Vector3.one * endValue, duration);

        /// <summary>
        /// The snapping argument is ignored; in DOTween, true rounds the moved position to whole
        /// values.
        /// </summary>
        public static TweenerCore<Vector3> DOMove(this Transform target, Vector3 endValue, float duration, bool snapping = false) =>
            On(DOTween.To(() => target.position, v => target.position = v, endValue, duration), target);

        // Fast takes the shortest way to the end angles; FastBeyond360 turns the whole way given.
        public static TweenerCore<Vector3> DORotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            Func<Vector3, Vector3> startOf = null;
            if (mode == RotateMode.Fast) {
                startOf = s => endValue - new Vector3(Shortest(endValue.x - s.x), Shortest(endValue.y - s.y), Shortest(endValue.z - s.z));
            }
            return On(DOTween.To(() => target.eulerAngles, v => target.eulerAngles = v, endValue, duration, startOf), target);
        }

        static float Shortest(float d) => ((d % 360) + 540) % 360 - 180;

        /// <summary>
        /// The complete argument is ignored, so tweens are only stopped; DOTween's DOKill(true)
        /// first jumps them to their end and runs their completion callbacks.
        /// </summary>
        public static void DOKill(this Component target, bool complete = false) => DOTween.Kill(target);
    }
}
