// Stand-in for DOTween (DG.Tweening): tweens that really run on the frame loop (Engine.LateTick): each reads its start
// value on its first tick, advances by Time.deltaTime, applies the eased value, loops, and calls OnComplete at the end.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public delegate void TweenCallback();
    /// <summary>
    /// Only these eases exist here; DOTween's Ease enum has many more, such as the Elastic, Bounce
    /// and Expo families.
    /// </summary>
    public enum Ease { Unset, Linear, InSine, OutSine, InOutSine, InQuad, OutQuad, InOutQuad, InCubic, OutCubic, InOutCubic, OutBack }
    public enum LoopType { Restart, Yoyo, Incremental }

    public abstract class Tween
    {
        internal static readonly List<Tween> running = new List<Tween>();
        internal object target;
        internal float duration, elapsed;
        internal int loops = 1;
        internal LoopType loopType;
        internal Ease ease = Ease.OutQuad;
        internal TweenCallback onComplete;
        internal bool started, killed;

        [System.Runtime.CompilerServices.ModuleInitializer]
        internal static void Init()
        {
            // Tweens advance in the engine's late tick; DOTween updates them in Update unless a
            // tween's update type is changed.
            Engine.LateTick += Tick;
            Engine.Resetting += () => running.Clear();
        }

        static void Tick()
        {
            foreach (Tween t in running.ToArray())
            {
                if (t.killed) continue;
                if (t.target is UnityEngine.Object o && !o) { t.killed = true; continue; }
                if (!t.started) { t.started = true; t.Begin(); }
                t.elapsed += Time.deltaTime;
                int k = t.duration > 0 ? (int)(t.elapsed / t.duration) : int.MaxValue;
                if (t.duration <= 0 || t.loops >= 0 && k >= Math.Max(t.loops, 1)) t.Complete();
                else t.Step(k, t.elapsed / t.duration - k);
            }
            running.RemoveAll(t => t.killed);
        }

        internal void Complete()
        {
            if (!started) { started = true; Begin(); }
            Step(Math.Max(loops, 1) - 1, 1);
            killed = true;
            TweenCallback cb = onComplete;
            if (cb != null) Engine.Run(() => cb(), "tween OnComplete");
        }

        void Step(int k, float p)
        {
            if (loopType == LoopType.Yoyo && k % 2 == 1) p = 1 - p;
            float e = Eval(ease, p);
            Apply(loopType == LoopType.Incremental ? k + e : e);
        }

        static float Eval(Ease ease, float p)
        {
            const float c = 1.70158f;
            switch (ease)
            {
                case Ease.Linear: return p;
                case Ease.InSine: return 1 - MathF.Cos(p * MathF.PI / 2);
                case Ease.OutSine: return MathF.Sin(p * MathF.PI / 2);
                case Ease.InOutSine: return (1 - MathF.Cos(p * MathF.PI)) / 2;
                case Ease.InQuad: return p * p;
                case Ease.InOutQuad: return p < 0.5f ? 2 * p * p : 1 - 2 * (1 - p) * (1 - p);
                case Ease.InCubic: return p * p * p;
                case Ease.OutCubic: return 1 - (1 - p) * (1 - p) * (1 - p);
                case Ease.InOutCubic: return p < 0.5f ? 4 * p * p * p : 1 - 4 * (1 - p) * (1 - p) * (1 - p);
                case Ease.OutBack: return 1 + (c + 1) * MathF.Pow(p - 1, 3) + c * (p - 1) * (p - 1);
                default: return 1 - (1 - p) * (1 - p);
            }
        }

        internal abstract void Begin();
        internal abstract void Apply(float t);
    }

    public abstract class Tweener : Tween { }

    sealed class Tw<T> : Tweener
    {
        readonly Func<T> get;
        readonly Action<T> set;
        readonly Func<T, T, float, T> lerp;
        readonly T to;
        T from;

        internal Tw(object target, float duration, Func<T> get, Action<T> set, T to, Func<T, T, float, T> lerp)
        {
            this.target = target; this.duration = duration; this.get = get; this.set = set; this.to = to; this.lerp = lerp;
            running.Add(this);
        }

        internal override void Begin() => from = get();
        internal override void Apply(float t) => set(lerp(from, to, t));
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.ease = ease == Ease.Unset ? Ease.OutQuad : ease; return t; }
        public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween { t.loops = loops; t.loopType = loopType; return t; }
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }
    }

    public static class ShortcutExtensions
    {
        internal static Vector3 V(Vector3 a, Vector3 b, float t) => a + (b - a) * t;
        internal static float F(float a, float b, float t) => a + (b - a) * t;
        internal static float Snap(float f, bool snapping) => snapping ? MathF.Round(f) : f;
        static Vector3 Snap(Vector3 v, bool s) => new Vector3(Snap(v.x, s), Snap(v.y, s), Snap(v.z, s));

        public static Tweener DOMove(this Transform t, Vector3 endValue, float duration, bool snapping = false) =>
            new Tw<Vector3>(t, duration, () => t.position, v => t.position = Snap(v, snapping), endValue, V);

        public static Tweener DOMoveY(this Transform t, float endValue, float duration, bool snapping = false) =>
            new Tw<float>(t, duration, () => t.position.y, y => { Vector3 p = t.position; p.y = Snap(y, snapping); t.position = p; }, endValue, F);

        public static Tweener DOLocalMove(this Transform t, Vector3 endValue, float duration, bool snapping = false) =>
            new Tw<Vector3>(t, duration, () => t.localPosition, v => t.localPosition = Snap(v, snapping), endValue, V);

        public static Tweener DOScale(this Transform t, Vector3 endValue, float duration) =>
            new Tw<Vector3>(t, duration, () => t.localScale, v => t.localScale = v, endValue, V);

        /// <summary>
        /// Takes no RotateMode, unlike DOTween's overload, and always slerps from the start
        /// rotation to the end one.
        /// </summary>
        public static Tweener DOLocalRotate(this Transform t, Vector3 endValue, float duration) =>
            new Tw<Quaternion>(t, duration, () => t.localRotation, q => t.localRotation = q, Quaternion.Euler(endValue), Quaternion.Slerp);

        public static int DOKill(this Component target, bool complete = false)
        {
            int n = 0;
            foreach (Tween t in Tween.running.ToArray())
            {
                if (t.killed || t.target != (object)target && t.target != (object)target.transform) continue;
                n++;
                if (complete) t.Complete(); else t.killed = true;
            }
            return n;
        }
    }

    public static class ShortcutExtensions46
    {
        public static Tweener DOAnchorPosX(this RectTransform t, float endValue, float duration, bool snapping = false) =>
            new Tw<float>(t, duration, () => t.anchoredPosition.x, x => { Vector2 p = t.anchoredPosition; p.x = ShortcutExtensions.Snap(x, snapping); t.anchoredPosition = p; }, endValue, ShortcutExtensions.F);

        public static Tweener DOAnchorPosY(this RectTransform t, float endValue, float duration, bool snapping = false) =>
            new Tw<float>(t, duration, () => t.anchoredPosition.y, y => { Vector2 p = t.anchoredPosition; p.y = ShortcutExtensions.Snap(y, snapping); t.anchoredPosition = p; }, endValue, ShortcutExtensions.F);

        public static Tweener DOColor(this Image target, Color endValue, float duration) => Fade(target, endValue, duration);
        public static Tweener DOColor(this Text target, Color endValue, float duration) => Fade(target, endValue, duration);

        static Tweener Fade(Graphic g, Color endValue, float duration) =>
            new Tw<Color>(g, duration, () => g.color, c => g.color = c, endValue, (a, b, t) => a + (b - a) * t);
    }
}
