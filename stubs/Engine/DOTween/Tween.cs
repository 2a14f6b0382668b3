// Stand-in for DOTween's tweens (DG.Tweening.Tween, Tweener, Sequence): each runs over the
// simulated frames with its delay, loops, ease and callbacks; a sequence moves its nested tweens
// and fires its callbacks at their places on its timeline.
using System;
using System.Collections.Generic;
using DG.Tweening.Core;
using UnityEngine;

namespace DG.Tweening
{
    public abstract class Tween
    {
        internal const float Eps = 1e-4f;

        // Internal in DOTween; public here because the game's DOTweenCYInstruction reads them.
        public bool active = true;
        public bool playedOnce;
        /// <summary>Time played in the current loop.</summary>
        public float position;

        public object target;

        internal float duration;
        internal float delay;
        internal int loops = 1;
        internal LoopType loopType;
        internal Ease easeType = DOTween.DefaultEase;
        internal float easeOvershootOrAmplitude = 1.70158f;
        internal bool autoKill = true;
        internal bool isPlaying = true;
        internal bool isComplete;
        internal int completedLoops;
        internal bool startupDone;
        internal Sequence sequenceParent;
        internal TweenCallback onStart, onUpdate, onComplete, onKill;

        private float _elapsedDelay;
        /// <summary>Time played after the delay, all loops together.</summary>
        private float _played;
        private float _lastTick;

        internal Tween()
        {
            _lastTick = Time.time;
            Tween_Manager.Add(this);
        }

        /// <summary>Once a frame for a tween outside any sequence: the time since its last tick.</summary>
        internal void Tick()
        {
            float now = Time.time;
            float dt = Math.Max(0f, now - _lastTick);
            _lastTick = now;
            if (!active || !isPlaying) return;
            if (_elapsedDelay < delay)
            {
                _elapsedDelay += dt;
                if (_elapsedDelay < delay - Eps) return;
                dt = Math.Max(0f, _elapsedDelay - delay);
                _elapsedDelay = delay;
            }
            if (!Goto(_played + dt)) { DoKill(); return; }
            if (isComplete && autoKill) DoKill();
        }

        /// <summary>Moves to this much played time (after the delay, all loops); false if the target is gone.</summary>
        internal bool Goto(float played)
        {
            if (!startupDone)
            {
                startupDone = true;
                if (!Startup()) return false;
            }
            if (!playedOnce)
            {
                playedOnce = true;
                Fire(onStart);
                if (!active) return true;
            }
            int prevLoops = completedLoops;
            bool wasComplete = isComplete;
            _played = played;
            if (duration <= 0f)
            {
                completedLoops = loops < 0 ? completedLoops + 1 : loops;
                position = 0f;
                isComplete = loops >= 0;
            }
            else if (loops >= 0 && played >= duration * loops - Eps)
            {
                completedLoops = loops;
                position = duration;
                isComplete = true;
            }
            else
            {
                completedLoops = (int)((played + Eps) / duration);
                position = Math.Max(0f, played - completedLoops * duration);
            }
            if (!Apply(prevLoops)) return false;
            if (!active) return true;
            Fire(onUpdate);
            if (isComplete && !wasComplete)
            {
                isPlaying = false;
                Fire(onComplete);
            }
            return true;
        }

        /// <summary>Goes to the end of the last loop (no end with infinite loops), callbacks included.</summary>
        internal void DoComplete()
        {
            if (!active || isComplete || loops < 0) return;
            if (!Goto(duration * loops)) { DoKill(); return; }
            if (autoKill) DoKill();
        }

        internal void DoKill()
        {
            if (!active) return;
            active = false;
            isPlaying = false;
            Tween_Manager.Remove(this);
            Killed();
            Fire(onKill);
        }

        /// <summary>Back to the start of the first loop, without callbacks (a sequence's restart loop).</summary>
        internal virtual void Rewind()
        {
            _played = 0f;
            position = 0f;
            completedLoops = 0;
            isComplete = false;
            isPlaying = true;
        }

        internal virtual bool Startup() => true;
        /// <summary>Sets the values for the current position; false if the target is gone.</summary>
        internal abstract bool Apply(int prevLoops);
        internal virtual void Killed() { }

        internal static void Fire(TweenCallback callback)
        {
            if (callback == null) return;
            try { callback(); }
            catch (Exception ex) { Debug.LogException(ex); }
        }
    }

    public abstract class Tweener : Tween
    {
        internal Tweener() { }
    }

    /// <summary>A tween of one value from what the getter gives at its start to the end value.</summary>
    internal sealed class Value_Tweener<T> : Tweener
    {
        private readonly DOGetter<T> _getter;
        private readonly DOSetter<T> _setter;
        private readonly Func<T, T, float, T> _lerp;
        private readonly T _end;
        private T _start;

        internal Value_Tweener(DOGetter<T> getter, DOSetter<T> setter, T endValue, float duration, Func<T, T, float, T> lerp)
        {
            _getter = getter;
            _setter = setter;
            _end = endValue;
            _lerp = lerp;
            this.duration = Math.Max(0f, duration);
        }

        /// <summary>A destroyed engine object as target ends the tween, as DOTween's safe mode does.</summary>
        private bool TargetGone => target is UnityEngine.Object o && o == null;

        internal override bool Startup()
        {
            if (TargetGone) return false;
            try { _start = _getter(); return true; }
            catch (Exception ex) { Debug.LogWarning("DOTween: tween stopped: " + ex.Message); return false; }
        }

        internal override bool Apply(int prevLoops)
        {
            bool inverse = loopType == LoopType.Yoyo && (position < duration ? completedLoops % 2 != 0 : completedLoops % 2 == 0);
            float p = duration <= 0f ? (inverse ? 0f : 1f) : (inverse ? duration - position : position) / duration;
            return Set(_lerp(_start, _end, Ease_Curves.Evaluate(easeType, p, easeOvershootOrAmplitude)));
        }

        internal override void Rewind()
        {
            base.Rewind();
            if (startupDone) Set(_start);
        }

        private bool Set(T value)
        {
            if (TargetGone) return false;
            try { _setter(value); return true; }
            catch (Exception ex) { Debug.LogWarning("DOTween: tween stopped: " + ex.Message); return false; }
        }
    }

    /// <summary>A timeline of nested tweens and callbacks; its loops always restart (no Yoyo).</summary>
    public sealed class Sequence : Tween
    {
        private sealed class Item
        {
            public Tween Tween;
            public TweenCallback Callback;
            public float Start;
            public int Order;
            public bool Done;
        }

        private readonly List<Item> _items = new List<Item>();
        private float _lastInsert;
        private int _order;

        internal Sequence()
        {
            easeType = Ease.Linear;
        }

        internal void DoInsert(float at, Tween t)
        {
            if (t == null || !t.active || t.sequenceParent != null || t == this) return;
            Tween_Manager.Remove(t);
            t.sequenceParent = this;
            at += t.delay;
            t.delay = 0f;
            if (t.loops < 0) t.loops = 1;
            t.autoKill = false;
            _lastInsert = at;
            Add(new Item { Tween = t, Start = at });
            duration = Math.Max(duration, at + t.duration * t.loops);
        }

        internal void DoInsertCallback(float at, TweenCallback callback)
        {
            _lastInsert = at;
            Add(new Item { Callback = callback, Start = at });
            duration = Math.Max(duration, at);
        }

        internal void DoAppend(Tween t) => DoInsert(duration, t);
        internal void DoJoin(Tween t) => DoInsert(_lastInsert, t);

        internal void DoAppendInterval(float interval)
        {
            _lastInsert = duration;
            duration += interval;
        }

        private void Add(Item item)
        {
            item.Order = _order++;
            _items.Add(item);
            _items.Sort((a, b) => a.Start != b.Start ? a.Start.CompareTo(b.Start) : a.Order.CompareTo(b.Order));
        }

        /// <summary>Loop by loop from where it was: a restart rewinds the nested tweens and re-arms the callbacks.</summary>
        internal override bool Apply(int prevLoops)
        {
            if (duration <= 0f)
            {
                if (prevLoops > 0) RewindItems();
                return Cycle(0f);
            }
            int lastLoop = isComplete ? loops - 1 : completedLoops;
            float lastPosition = isComplete ? duration : position;
            for (int k = prevLoops; k <= lastLoop; k++)
            {
                if (k > prevLoops) RewindItems();
                if (!Cycle(k < lastLoop ? duration : lastPosition)) return false;
                if (!active) return true;
            }
            return true;
        }

        /// <summary>Moves the timeline of this loop forward to this position (eased as the sequence is).</summary>
        private bool Cycle(float to)
        {
            if (easeType != Ease.Linear && duration > 0f)
                to = Mathf.Clamp(duration * Ease_Curves.Evaluate(easeType, to / duration, easeOvershootOrAmplitude), 0f, duration);
            foreach (var item in _items.ToArray())
            {
                if (item.Done || to + Eps < item.Start) continue;
                if (item.Callback != null)
                {
                    item.Done = true;
                    Fire(item.Callback);
                }
                else
                {
                    var t = item.Tween;
                    if (!t.active) { item.Done = true; continue; }
                    if (!t.Goto(Math.Max(0f, to - item.Start)))
                    {
                        // A nested tween whose target is gone leaves; the sequence goes on.
                        item.Done = true;
                        t.DoKill();
                        continue;
                    }
                    if (t.isComplete) item.Done = true;
                }
                if (!active) return true;
            }
            return true;
        }

        private void RewindItems()
        {
            for (int i = _items.Count - 1; i >= 0; i--)
            {
                var item = _items[i];
                item.Done = false;
                if (item.Tween != null && item.Tween.active) item.Tween.Rewind();
            }
        }

        internal override void Rewind()
        {
            base.Rewind();
            RewindItems();
        }

        internal override void Killed()
        {
            foreach (var item in _items) item.Tween?.DoKill();
        }
    }
}
