// Stand-in for the Spine runtime (namespace Spine): AnimationState with its tracks, queued
// entries and events, and a blank Skeleton. Animations are blanks with a length (Spine_Settings,
// else one second) and the events that Spine_Settings gives them; they play in simulated time,
// moved once a frame by the component that owns the state (Spine.Unity.SkeletonGraphic).
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Spine
{
    /// <summary>What the blank animations are like: their lengths and their keyed events, by animation name.</summary>
    public static class Spine_Settings
    {
        public static float DefaultDuration = 1f;
        public static readonly Dictionary<string, float> Durations = new Dictionary<string, float>();
        /// <summary>Events keyed in an animation: (time in the animation, event name).</summary>
        public static readonly Dictionary<string, (float time, string name)[]> Events = new Dictionary<string, (float, string)[]>();
    }

    public class Animation
    {
        public string Name { get; }
        public float Duration { get; set; }

        public Animation(string name, float duration)
        {
            Name = name;
            Duration = duration;
        }
    }

    public class EventData
    {
        public string Name { get; }
        public EventData(string name) { Name = name; }
    }

    public class Event
    {
        public EventData Data { get; }
        public float Time { get; }

        public Event(float time, EventData data)
        {
            Time = time;
            Data = data;
        }
    }

    public class TrackEntry
    {
        public Animation Animation { get; internal set; }
        public int TrackIndex { get; internal set; }
        public bool Loop { get; set; }
        /// <summary>While queued: the previous entry's track time at which this one starts.</summary>
        public float Delay { get; set; }
        public float TrackTime { get; set; }
        public TrackEntry Next { get; internal set; }

        public float AnimationTime
        {
            get
            {
                float d = Animation.Duration;
                if (!Loop) return Math.Min(TrackTime, d);
                return d <= 0f ? 0f : TrackTime % d;
            }
        }

        public override string ToString() => Animation?.Name ?? "<none>";

        /// <summary>The track time up to which events were raised (-1 before the first update).</summary>
        internal float LastTime = -1f;
        /// <summary>Time.time when this entry was last moved.</summary>
        internal float LastTick;
    }

    public class AnimationState
    {
        public delegate void TrackEntryDelegate(TrackEntry trackEntry);
        public delegate void TrackEntryEventDelegate(TrackEntry trackEntry, Event e);

        public event TrackEntryDelegate Start;
        public event TrackEntryDelegate Complete;
        public event TrackEntryEventDelegate Event;

        private const float Eps = 1e-4f;
        private readonly List<TrackEntry> _tracks = new List<TrackEntry>();
        private readonly List<Action> _queue = new List<Action>();
        private bool _draining;

        /// <summary>The component that moves this state (a cloned component gets its own state).</summary>
        internal readonly object Owner;

        internal AnimationState(object owner) { Owner = owner; }

        public TrackEntry GetCurrent(int trackIndex) => trackIndex < _tracks.Count ? _tracks[trackIndex] : null;

        /// <summary>Plays this animation now on the track; what was queued there is dropped.</summary>
        public TrackEntry SetAnimation(int trackIndex, string animationName, bool loop)
        {
            var entry = NewEntry(trackIndex, animationName, loop);
            SetCurrent(trackIndex, entry);
            Drain();
            return entry;
        }

        /// <summary>
        /// Queues the animation after the track's last entry: it starts when that entry's track time
        /// reaches delay; a delay of 0 or less counts from that entry's end (its next loop end if looping).
        /// </summary>
        public TrackEntry AddAnimation(int trackIndex, string animationName, bool loop, float delay)
        {
            var entry = NewEntry(trackIndex, animationName, loop);
            var last = GetCurrent(trackIndex);
            if (last == null)
            {
                SetCurrent(trackIndex, entry);
                Drain();
            }
            else
            {
                while (last.Next != null) last = last.Next;
                last.Next = entry;
                if (delay <= 0f)
                {
                    float d = last.Animation.Duration;
                    if (d > 0f) delay += last.Loop ? d * (1 + (int)(last.TrackTime / d)) : Math.Max(d, last.TrackTime);
                    else delay = last.TrackTime;
                }
            }
            entry.Delay = delay;
            return entry;
        }

        public void ClearTracks() => _tracks.Clear();

        private TrackEntry NewEntry(int trackIndex, string animationName, bool loop)
        {
            float duration = Spine_Settings.Durations.TryGetValue(animationName, out var d) ? d : Spine_Settings.DefaultDuration;
            return new TrackEntry
            {
                Animation = new Animation(animationName, duration),
                TrackIndex = trackIndex,
                Loop = loop,
                LastTick = Time.time,
            };
        }

        private void SetCurrent(int trackIndex, TrackEntry entry)
        {
            while (_tracks.Count <= trackIndex) _tracks.Add(null);
            _tracks[trackIndex] = entry;
            entry.LastTick = Time.time;
            _queue.Add(() => Start?.Invoke(entry));
        }

        /// <summary>Moves every track to the present time and raises what happened, in order.</summary>
        internal void Update(float now)
        {
            for (int i = 0; i < _tracks.Count; i++)
            {
                var current = _tracks[i];
                if (current == null) continue;
                float delta = Math.Max(0f, now - current.LastTick);
                current.LastTick = now;
                if (current.Delay > 0f)
                {
                    current.Delay -= delta;
                    if (current.Delay > 0f) continue;
                    delta = -current.Delay;
                    current.Delay = 0f;
                }
                current.TrackTime += delta;
                QueueEvents(current);
                // Queued entries whose start is reached take over, with the time left over.
                for (int guard = 0; guard < 100 && current.Next != null; guard++)
                {
                    var next = current.Next;
                    float nextTime = current.TrackTime - next.Delay;
                    if (nextTime < -Eps) break;
                    next.Delay = 0f;
                    next.TrackTime = Math.Max(0f, nextTime);
                    SetCurrent(i, next);
                    next.LastTick = now;
                    QueueEvents(next);
                    current = next;
                }
            }
            Drain();
        }

        /// <summary>Holds the tracks still (the component is disabled): no time passes for them.</summary>
        internal void Hold(float now)
        {
            foreach (var entry in _tracks)
                if (entry != null) entry.LastTick = now;
        }

        /// <summary>Queues the keyed events and the Complete (every loop end) between the last update and now.</summary>
        private void QueueEvents(TrackEntry entry)
        {
            float from = entry.LastTime, to = entry.TrackTime;
            entry.LastTime = to;
            float d = entry.Animation.Duration;
            if (!entry.Loop || d <= 0f)
            {
                QueueKeyed(entry, from, Math.Min(to, d));
                if ((from < d - Eps || from < 0f) && to >= d - Eps) QueueComplete(entry);
                else if (entry.Loop && d <= 0f) QueueComplete(entry);
                return;
            }
            int loop = from < 0f ? 0 : (int)((from + Eps) / d);
            float lower = from < 0f ? -1f : from - loop * d;
            for (int guard = 0; guard < 1000; guard++)
            {
                float end = (loop + 1) * d;
                QueueKeyed(entry, lower, Math.Min(to, end) - loop * d);
                if (to < end - Eps) break;
                QueueComplete(entry);
                loop++;
                lower = -1f;
            }
        }

        private void QueueKeyed(TrackEntry entry, float after, float upTo)
        {
            if (!Spine_Settings.Events.TryGetValue(entry.Animation.Name, out var keyed)) return;
            foreach (var (time, name) in keyed)
                if (time > after && time <= upTo)
                {
                    var e = new Event(time, new EventData(name));
                    _queue.Add(() => Event?.Invoke(entry, e));
                }
        }

        private void QueueComplete(TrackEntry entry) => _queue.Add(() => Complete?.Invoke(entry));

        /// <summary>Raises the queued events; a handler may set animations, whose events join this drain.</summary>
        private void Drain()
        {
            if (_draining) return;
            _draining = true;
            try
            {
                for (int i = 0; i < _queue.Count; i++)
                {
                    try { _queue[i](); }
                    catch (Exception ex) { Debug.LogException(ex); }
                }
            }
            finally
            {
                _queue.Clear();
                _draining = false;
            }
        }
    }

    public class Attachment
    {
        public string Name { get; }
        public Attachment(string name) { Name = name; }
    }

    public class Slot
    {
        public float r = 1f, g = 1f, b = 1f, a = 1f;
        public Attachment Attachment { get; set; }
    }

    /// <summary>A blank skeleton: one slot (its colour is the skeleton's tint), no attachments.</summary>
    public class Skeleton
    {
        public List<Slot> Slots { get; } = new List<Slot> { new Slot() };
    }
}
