// Stand-in for DOTween's extension methods: the settings and sequence building
// (TweenSettingsExtensions), the control and queries (TweenExtensions, null-safe as in DOTween)
// and the shortcuts on the engine's core types (ShortcutExtensions: Transform, RectTransform).
using UnityEngine;

namespace DG.Tweening
{
    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            if (t != null && t.active) t.easeType = ease;
            return t;
        }

        /// <summary>The overshoot of Back eases, or the amplitude of Elastic ones.</summary>
        public static T SetEase<T>(this T t, Ease ease, float overshoot) where T : Tween
        {
            if (t == null || !t.active) return t;
            t.easeType = ease;
            t.easeOvershootOrAmplitude = overshoot;
            return t;
        }

        /// <summary>Loop count, -1 for infinite.</summary>
        public static T SetLoops<T>(this T t, int loops) where T : Tween
        {
            // The only lock here is being inside a sequence, so loops set on a tween that is
            // already playing still take effect. DOTween ignores SetLoops once a tween's creation
            // is locked at its start.
            if (t == null || !t.active || t.sequenceParent != null) return t;
            t.loops = loops < -1 ? -1 : loops == 0 ? 1 : loops;
            return t;
        }

        public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween
        {
            if (t == null || !t.active || t.sequenceParent != null) return t;
            t.loopType = loopType;
            return t.SetLoops(loops);
        }

        public static T SetTarget<T>(this T t, object target) where T : Tween
        {
            if (t != null && t.active) t.target = target;
            return t;
        }

        public static T OnStart<T>(this T t, TweenCallback action) where T : Tween
        {
            if (t != null && t.active) t.onStart = action;
            return t;
        }

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            if (t != null && t.active) t.onComplete = action;
            return t;
        }

        public static Sequence Append(this Sequence s, Tween t)
        {
            // Append still changes a sequence that has already started playing, as do Join,
            // Insert, AppendInterval and AppendCallback here. DOTween ignores these calls once the
            // sequence is locked at its start.
            if (s != null && s.active) s.DoAppend(t);
            return s;
        }

        /// <summary>Starts together with the tween or callback placed last (Append, Join, Insert).</summary>
        public static Sequence Join(this Sequence s, Tween t)
        {
            if (s != null && s.active) s.DoJoin(t);
            return s;
        }

        public static Sequence Insert(this Sequence s, float atPosition, Tween t)
        {
            if (s != null && s.active) s.DoInsert(atPosition, t);
            return s;
        }

        public static Sequence AppendInterval(this Sequence s, float interval)
        {
            if (s != null && s.active) s.DoAppendInterval(interval);
            return s;
        }

        public static Sequence AppendCallback(this Sequence s, TweenCallback callback)
        {
            if (s != null && s.active && callback != null) s.DoInsertCallback(s.duration, callback);
            return s;
        }

    }

    public static class TweenExtensions
    {
        /// <summary>Kills the tween; with complete, it first goes to its end and fires OnComplete. A nested tween is left alone.</summary>
        public static void Kill(this Tween t, bool complete = false)
        {
            if (t == null || !t.active || t.sequenceParent != null) return;
            if (complete) t.DoComplete();
            t.DoKill();
        }

        public static bool IsActive(this Tween t) => t != null && t.active;
        public static bool IsPlaying(this Tween t) => t != null && t.active && t.isPlaying;
        public static bool IsComplete(this Tween t) => t != null && t.active && t.isComplete;
        public static int CompletedLoops(this Tween t) => t != null && t.active ? t.completedLoops : 0;

        /// <summary>For `yield return`: waits until the tween completes or is killed.</summary>
        public static CustomYieldInstruction WaitForCompletion(this Tween t) => new Tween_Wait(t);

        private sealed class Tween_Wait : CustomYieldInstruction
        {
            private readonly Tween _t;
            public Tween_Wait(Tween t) { _t = t; }
            public override bool keepWaiting => _t != null && _t.active && !_t.isComplete;
        }
    }

    public static class ShortcutExtensions
    {
        public static Tweener DOScale(this Transform target, float endValue, float duration) =>
            target.DOScale(new Vector3(endValue, endValue, endValue), duration);

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration) =>
            DOTween.To(() => target.localScale, v => target.localScale = v, endValue, duration).SetTarget(target);

        public static Tweener DOScaleY(this Transform target, float endValue, float duration) =>
            DOTween.To(() => target.localScale.y, v => { var s = target.localScale; s.y = v; target.localScale = s; }, endValue, duration)
                .SetTarget(target);

        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration, bool snapping = false) =>
            DOTween.To(() => target.localPosition, v => target.localPosition = snapping ? Round(v) : v, endValue, duration).SetTarget(target);

        public static Tweener DOLocalMoveX(this Transform target, float endValue, float duration, bool snapping = false) =>
            DOTween.To(() => target.localPosition.x, v => { var p = target.localPosition; p.x = snapping ? Mathf.Round(v) : v; target.localPosition = p; },
                endValue, duration).SetTarget(target);

        public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration, bool snapping = false) =>
            DOTween.To(() => target.localPosition.y, v => { var p = target.localPosition; p.y = snapping ? Mathf.Round(v) : v; target.localPosition = p; },
                endValue, duration).SetTarget(target);

        /// <summary>Euler angles from the current ones to these (no shortest-path wrapping).</summary>
        public static Tweener DORotate(this Transform target, Vector3 endValue, float duration) =>
            DOTween.To(() => target.eulerAngles, v => { target.eulerAngles = v; target.rotation = Quaternion.Euler(v); }, endValue, duration)
                .SetTarget(target);

        public static Tweener DOAnchorPosX(this RectTransform target, float endValue, float duration, bool snapping = false) =>
            DOTween.To(() => target.anchoredPosition.x, v => target.anchoredPosition = new Vector2(snapping ? Mathf.Round(v) : v, target.anchoredPosition.y),
                endValue, duration).SetTarget(target);

        public static Tweener DOAnchorPosY(this RectTransform target, float endValue, float duration, bool snapping = false) =>
            DOTween.To(() => target.anchoredPosition.y, v => target.anchoredPosition = new Vector2(target.anchoredPosition.x, snapping ? Mathf.Round(v) : v),
                endValue, duration).SetTarget(target);

        private static Vector3 Round(Vector3 v) => new Vector3(Mathf.Round(v.x), Mathf.Round(v.y), Mathf.Round(v.z));
    }
}
