// Stand-in for the Spine runtime: AnimationState, TrackEntry and Event (plays each track's animation for its duration and raises Start, Complete and End; poses nothing).
using System;
using System.Collections.Generic;

namespace Spine
{
    /// <summary>
    /// One entry per track. SetAnimation replaces the track's entry and its queue at once: End for the
    /// old entry (still current while End runs), then Start for the new one (already current).
    /// Update advances each entry's time: Complete each time the animation's duration is reached
    /// (every loop when looping); then a queued entry takes over once its delay has passed (End,
    /// Start), or a non-looping entry with nothing queued ends (End) and its track is emptied.
    /// </summary>
    public class AnimationState
    {
        public delegate void StartEndDelegate(AnimationState state, int trackIndex);
        public delegate void EventDelegate(AnimationState state, int trackIndex, Spine.Event e);
        public delegate void CompleteDelegate(AnimationState state, int trackIndex, int loopCount);

        readonly List<TrackEntry> tracks = new List<TrackEntry>();

        public event StartEndDelegate Start;
        public event StartEndDelegate End;
        public event CompleteDelegate Complete;
#pragma warning disable 67 // Animations made without data files key no events, so nothing raises it.
        public event EventDelegate Event;
#pragma warning restore 67

        public AnimationStateData Data { get; }

        public AnimationState(AnimationStateData data)
        {
            if (data == null) throw new ArgumentNullException(nameof(data));
            Data = data;
        }

        /// <summary>The entry playing on the track, or null.</summary>
        public TrackEntry GetCurrent(int trackIndex)
        {
            return trackIndex >= 0 && trackIndex < tracks.Count ? tracks[trackIndex] : null;
        }

        public TrackEntry SetAnimation(int trackIndex, string animationName, bool loop)
        {
            var entry = new TrackEntry(FindAnimation(animationName), loop);
            SetCurrent(trackIndex, entry);
            return entry;
        }

        /// <summary>
        /// Queues the animation after the last entry of the track. A delay of zero or less counts from
        /// the end of that entry's animation; with nothing on the track it starts at once.
        /// </summary>
        public TrackEntry AddAnimation(int trackIndex, string animationName, bool loop, float delay)
        {
            var entry = new TrackEntry(FindAnimation(animationName), loop);
            var last = GetCurrent(trackIndex);
            if (last == null)
            {
                SetCurrent(trackIndex, entry);
                return entry;
            }
            while (last.next != null) last = last.next;
            if (delay <= 0f) delay += last.animation.duration;
            entry.delay = delay;
            last.next = entry;
            return entry;
        }

        public void Update(float delta)
        {
            for (int i = 0; i < tracks.Count; i++)
            {
                var current = tracks[i];
                if (current == null) continue;

                float lastTime = current.time;
                current.time += delta;
                float duration = current.animation.duration;
                if (duration > 0f)
                {
                    int lastCount = (int)(lastTime / duration), count = (int)(current.time / duration);
                    if (count > lastCount && (current.loop || lastCount == 0) && Complete != null)
                        Complete(this, i, current.loop ? count : 1);
                }
                else if (lastTime <= 0f && Complete != null)
                {
                    Complete(this, i, 1);
                }
                // A handler may have changed the track.
                if (tracks[i] != current) continue;

                var next = current.next;
                if (next != null)
                {
                    if (current.time >= next.delay)
                    {
                        next.time = current.time - next.delay;
                        SetCurrent(i, next);
                    }
                }
                else if (!current.loop && current.time >= duration)
                {
                    EndEntry(i, current);
                    if (tracks[i] == current) tracks[i] = null;
                }
            }
        }

        Animation FindAnimation(string animationName)
        {
            var animation = Data.SkeletonData.FindAnimation(animationName);
            if (animation == null) throw new ArgumentException("Animation not found: " + animationName, nameof(animationName));
            return animation;
        }

        void SetCurrent(int trackIndex, TrackEntry entry)
        {
            if (trackIndex < 0) throw new ArgumentOutOfRangeException(nameof(trackIndex));
            while (tracks.Count <= trackIndex) tracks.Add(null);
            var current = tracks[trackIndex];
            if (current != null) EndEntry(trackIndex, current);
            // An End handler may have set another entry meanwhile; it ends in turn.
            var other = tracks[trackIndex];
            if (other != null && other != current) EndEntry(trackIndex, other);
            tracks[trackIndex] = entry;
            if (Start != null) Start(this, trackIndex);
        }

        /// <summary>End is raised once per entry, while it is still the track's current one.</summary>
        void EndEntry(int trackIndex, TrackEntry entry)
        {
            if (entry.ended) return;
            entry.ended = true;
            if (End != null) End(this, trackIndex);
        }
    }

    public class TrackEntry
    {
        public readonly Animation animation;
        internal readonly bool loop;
        internal float time, delay;
        internal TrackEntry next;
        internal bool ended;

        internal TrackEntry(Animation animation, bool loop)
        {
            this.animation = animation;
            this.loop = loop;
        }

        public Animation Animation { get { return animation; } }
    }

    public class Event
    {
        public EventData Data { get; }

        Event() { }
    }
}
