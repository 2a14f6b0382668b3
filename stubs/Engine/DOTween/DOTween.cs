// Stand-in for DOTween's entry points (DG.Tweening.DOTween, the enums, the callback and
// getter/setter delegates): tweens are created here and run once a frame on Engine_Loop.Tick,
// in simulated time.
using System;
using System.Collections.Generic;
using DG.Tweening.Core;
using UnityEngine;

namespace DG.Tweening.Core
{
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T pNewValue);
}

namespace DG.Tweening.Plugins.Options
{
    /// <summary>Present so that `using DG.Tweening.Plugins.Options` compiles; no options are kept.</summary>
    public struct NoOptions { }
}

namespace DG.Tweening
{
    public delegate void TweenCallback();

    /// <summary>
    /// This stub knows only these ten eases. DOTween's Ease enum has many more, such as InSine,
    /// InOutQuad and the Flash eases, and code that names them does not compile against this stub.
    /// </summary>
    public enum Ease
    {
        Linear, OutSine, InQuad, OutQuad, InCubic, OutCubic, InBack, OutBack, OutElastic, InBounce
    }

    public enum LoopType { Restart, Yoyo }

    public static class DOTween
    {
        internal const Ease DefaultEase = Ease.OutQuad;

        public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration) =>
            new Value_Tweener<float>(getter, setter, endValue, duration, (a, b, t) => a + (b - a) * t);

        public static Tweener To(DOGetter<int> getter, DOSetter<int> setter, int endValue, float duration) =>
            new Value_Tweener<int>(getter, setter, endValue, duration, (a, b, t) => (int)Math.Round(a + (b - a) * t));

        public static Tweener To(DOGetter<Vector2> getter, DOSetter<Vector2> setter, Vector2 endValue, float duration) =>
            new Value_Tweener<Vector2>(getter, setter, endValue, duration, (a, b, t) => a + (b - a) * t);

        public static Tweener To(DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3 endValue, float duration) =>
            new Value_Tweener<Vector3>(getter, setter, endValue, duration, (a, b, t) => a + (b - a) * t);

        public static Tweener To(DOGetter<Color> getter, DOSetter<Color> setter, Color endValue, float duration) =>
            new Value_Tweener<Color>(getter, setter, endValue, duration, (a, b, t) =>
                new Color(a.r + (b.r - a.r) * t, a.g + (b.g - a.g) * t, a.b + (b.b - a.b) * t, a.a + (b.a - a.a) * t));

        public static Sequence Sequence() => new Sequence();
    }

    /// <summary>The tweens that are not inside a sequence; each is moved once a frame.</summary>
    internal static class Tween_Manager
    {
        private static readonly List<Tween> Roots = new List<Tween>();

        static Tween_Manager()
        {
            Engine_Loop.Tick += Update;
        }

        internal static void Add(Tween t) => Roots.Add(t);
        internal static void Remove(Tween t) => Roots.Remove(t);

        private static void Update()
        {
            foreach (var t in Roots.ToArray())
            {
                if (!t.active || t.sequenceParent != null) continue;
                try { t.Tick(); }
                catch (Exception ex) { Debug.LogException(ex); }
            }
        }
    }

    /// <summary>The standard easing curves over 0..1, as DOTween computes them.</summary>
    internal static class Ease_Curves
    {
        internal static float Evaluate(Ease ease, float t, float overshootOrAmplitude)
        {
            switch (ease)
            {
                case Ease.Linear: return t;
                case Ease.OutSine: return (float)Math.Sin(t * Math.PI / 2);
                case Ease.InQuad: return t * t;
                case Ease.InCubic: return t * t * t;
                case Ease.OutCubic: t -= 1f; return t * t * t + 1f;
                case Ease.InBack: return t * t * ((overshootOrAmplitude + 1f) * t - overshootOrAmplitude);
                case Ease.OutBack: t -= 1f; return t * t * ((overshootOrAmplitude + 1f) * t + overshootOrAmplitude) + 1f;
                case Ease.InBounce: return 1f - OutBounce(1f - t);
                case Ease.OutElastic: return OutElastic(t, overshootOrAmplitude);
                default: return -t * (t - 2f);
            }
        }

        private static float OutBounce(float t)
        {
            if (t < 1f / 2.75f) return 7.5625f * t * t;
            if (t < 2f / 2.75f) { t -= 1.5f / 2.75f; return 7.5625f * t * t + 0.75f; }
            if (t < 2.5f / 2.75f) { t -= 2.25f / 2.75f; return 7.5625f * t * t + 0.9375f; }
            t -= 2.625f / 2.75f;
            return 7.5625f * t * t + 0.984375f;
        }

        private static float OutElastic(float t, float amplitude)
        {
            if (t <= 0f) return 0f;
            if (t >= 1f) return 1f;
            const float period = 0.3f;
            double s;
            if (amplitude < 1f) { amplitude = 1f; s = period / 4; }
            else s = period / (2 * Math.PI) * Math.Asin(1 / amplitude);
            return (float)(amplitude * Math.Pow(2, -10 * t) * Math.Sin((t - s) * (2 * Math.PI) / period) + 1);
        }
    }
}
