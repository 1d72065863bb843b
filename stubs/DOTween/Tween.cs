// Stand-in for DOTween (DG.Tweening): a small working tween engine - tweens, sequences, settings and control.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public enum Ease
    {
        Linear,
        InOutQuad,
        OutQuart,
        OutBounce,
        InOutBounce
    }

    public enum LoopType
    {
        Restart,
        Yoyo
    }

    /// <summary>
    /// A timed change that plays on its own from creation. Time runs from 0 (delay first, then
    /// duration times loops); a tween inside a sequence is moved by that sequence only.
    /// </summary>
    public abstract class Tween
    {
        internal UnityEngine.Object target;
        internal Sequence owner;
        internal float delay;
        internal float duration;
        internal int loops = 1;
        internal LoopType loopType;
        internal Ease ease = Ease.Linear;
        internal bool relative;
        internal bool autoKill = true;
        internal bool playing = true;
        internal bool started;
        internal bool complete;
        internal bool killed;
        internal Action onComplete;
        internal Action onUpdate;
        internal float time;

        internal Tween(UnityEngine.Object target, float duration)
        {
            this.target = target;
            this.duration = duration;
            DOTween.Register(this);
        }

        /// <summary>Delay plus every loop; endless loops never end.</summary>
        internal float FullLength
        {
            get { return loops < 0 ? float.PositiveInfinity : delay + duration * loops; }
        }

        /// <summary>The tween had a target and that object has been destroyed.</summary>
        internal bool TargetGone
        {
            get { return !ReferenceEquals(target, null) && target == null; }
        }

        /// <summary>Reads the start values (first time the tween is reached).</summary>
        internal abstract void Startup();

        /// <summary>Shows the state at <paramref name="t"/> seconds after the delay.</summary>
        internal abstract void Render(float t, bool atEnd);

        /// <summary>Back to time 0, showing the start values if the tween had started.</summary>
        internal abstract void Rewind();

        /// <summary>Moves to elapsed time <paramref name="to"/> (delay included) and fires the callbacks.</summary>
        internal void GoTo(float to, bool atEnd)
        {
            time = to;
            if (to < delay && !atEnd)
            {
                return;
            }
            if (!started)
            {
                started = true;
                Startup();
            }
            Render(Math.Max(0f, to - delay), atEnd);
            if (killed)
            {
                return;
            }
            DOTween.Fire(onUpdate);
            if (atEnd && !complete)
            {
                complete = true;
                DOTween.Fire(onComplete);
            }
        }

        /// <summary>One frame of a tween that is not in a sequence.</summary>
        internal void Tick(float deltaTime)
        {
            if (TargetGone)
            {
                DoKill(false);
                return;
            }
            float to = time + deltaTime;
            bool atEnd = to >= FullLength;
            GoTo(atEnd ? FullLength : to, atEnd);
            if (complete && !killed)
            {
                playing = false;
                if (autoKill)
                {
                    DoKill(false);
                }
            }
        }

        internal virtual void DoKill(bool completeFirst)
        {
            if (killed)
            {
                return;
            }
            if (completeFirst && !complete && loops >= 0)
            {
                GoTo(FullLength, true);
            }
            killed = true;
            playing = false;
        }

        internal void DoRestart(bool includeDelay)
        {
            if (killed)
            {
                return;
            }
            Rewind();
            if (!includeDelay)
            {
                time = delay;
            }
            playing = true;
        }
    }

    /// <summary>A tween of one value: setup reads the start, apply shows the eased fraction 0..1.</summary>
    internal sealed class ValueTween : Tween
    {
        internal Action setup;
        internal Action<float> apply;

        internal ValueTween(UnityEngine.Object target, float duration) : base(target, duration)
        {
        }

        internal override void Startup()
        {
            setup();
        }

        internal override void Render(float t, bool atEnd)
        {
            float k = 1f;
            if (duration > 0f)
            {
                int loop = (int)(t / duration);
                float p = t - loop * duration;
                if (loops >= 0 && (atEnd || loop >= loops))
                {
                    loop = loops - 1;
                    p = duration;
                }
                if (loopType == LoopType.Yoyo && loop % 2 == 1)
                {
                    p = duration - p;
                }
                k = p / duration;
            }
            apply(DOTween.Evaluate(ease, k));
        }

        internal override void Rewind()
        {
            if (started)
            {
                apply(0f);
            }
            time = 0f;
            complete = false;
        }
    }

    /// <summary>
    /// A timeline of tweens, intervals and callbacks. Its ease bends the whole timeline; its
    /// loops always restart (rewinding the tweens in it). Callbacks fire once per loop, when the
    /// sequence's time first passes them.
    /// </summary>
    public sealed class Sequence : Tween
    {
        private struct Entry
        {
            public float at;
            public float length;
            public Tween tween;
            public Action callback;
        }

        private readonly List<Entry> _entries = new List<Entry>();
        private float _lastTweenStart;
        private int _completedLoops;
        private float _position = -1f;
        private float _reached = -1f;

        internal Sequence() : base(null, 0f)
        {
        }

        public Sequence Append(Tween tween)
        {
            _lastTweenStart = duration;
            return Place(duration, tween);
        }

        /// <summary>Starts the tween together with the last appended (or joined) one.</summary>
        public Sequence Join(Tween tween)
        {
            return Place(_lastTweenStart, tween);
        }

        public Sequence AppendInterval(float interval)
        {
            duration += interval;
            return this;
        }

        public Sequence AppendCallback(Action callback)
        {
            return InsertCallback(duration, callback);
        }

        public Sequence InsertCallback(float atPosition, Action callback)
        {
            Add(new Entry { at = atPosition, callback = callback });
            duration = Math.Max(duration, atPosition);
            return this;
        }

        private Sequence Place(float at, Tween tween)
        {
            DOTween.Unregister(tween);
            tween.owner = this;
            float length = tween.loops < 0 ? tween.delay + tween.duration : tween.FullLength;
            Add(new Entry { at = at, length = length, tween = tween });
            duration = Math.Max(duration, at + length);
            return this;
        }

        /// <summary>Keeps the entries in time order; equal times keep the order they were added in.</summary>
        private void Add(Entry entry)
        {
            int i = _entries.Count;
            while (i > 0 && _entries[i - 1].at > entry.at)
            {
                i--;
            }
            _entries.Insert(i, entry);
        }

        internal override void Startup()
        {
        }

        internal override void Render(float t, bool atEnd)
        {
            while (!killed && (loops < 0 || _completedLoops < loops))
            {
                bool loopDone = (atEnd && loops >= 0) || t >= (_completedLoops + 1) * duration;
                Drive(loopDone ? duration : t - _completedLoops * duration);
                if (killed || !loopDone)
                {
                    return;
                }
                _completedLoops++;
                if (loops >= 0 && _completedLoops >= loops)
                {
                    return;
                }
                RewindEntries();
                if (duration <= 0f)
                {
                    return; // an empty endless loop runs once per frame
                }
            }
        }

        /// <summary>Moves this loop's timeline to <paramref name="raw"/> seconds (before the ease).</summary>
        private void Drive(float raw)
        {
            float p = duration > 0f ? duration * DOTween.Evaluate(ease, raw / duration) : raw;
            float from = _position;
            float reachedBefore = _reached;
            _position = p;
            _reached = Math.Max(_reached, p);
            float lo = Math.Min(from, p);
            float hi = Math.Max(from, p);
            bool forward = p >= from;
            int count = _entries.Count;
            for (int n = 0; n < count; n++)
            {
                Entry e = _entries[forward ? n : count - 1 - n];
                if (e.callback != null)
                {
                    if (e.at > reachedBefore && e.at <= p)
                    {
                        DOTween.Fire(e.callback);
                        if (killed)
                        {
                            return;
                        }
                    }
                }
                else if (!e.tween.killed && hi >= e.at && lo < e.at + e.length && !e.tween.TargetGone)
                {
                    float local = Math.Min(Math.Max(p - e.at, 0f), e.length);
                    e.tween.GoTo(local, p >= e.at + e.length);
                }
            }
        }

        private void RewindEntries()
        {
            for (int i = _entries.Count - 1; i >= 0; i--)
            {
                Tween tween = _entries[i].tween;
                if (tween != null && tween.started && !tween.killed && !tween.TargetGone)
                {
                    tween.Rewind();
                }
            }
            _position = -1f;
            _reached = -1f;
        }

        internal override void Rewind()
        {
            RewindEntries();
            _completedLoops = 0;
            time = 0f;
            complete = false;
        }

        internal override void DoKill(bool completeFirst)
        {
            base.DoKill(completeFirst);
            foreach (Entry e in _entries)
            {
                if (e.tween != null)
                {
                    e.tween.killed = true;
                }
            }
        }
    }

    /// <summary>Chained settings (return the tween) and null-tolerant control calls.</summary>
    public static class TweenExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            t.ease = ease;
            return t;
        }

        /// <summary>Plays <paramref name="loops"/> times; -1 loops forever.</summary>
        public static T SetLoops<T>(this T t, int loops, LoopType loopType = LoopType.Restart) where T : Tween
        {
            t.loops = loops == 0 ? 1 : loops;
            t.loopType = loopType;
            return t;
        }

        public static T SetDelay<T>(this T t, float delay) where T : Tween
        {
            t.delay = delay;
            return t;
        }

        /// <summary>The end value is added to the start value read when the tween starts.</summary>
        public static T SetRelative<T>(this T t, bool isRelative = true) where T : Tween
        {
            t.relative = isRelative;
            return t;
        }

        /// <summary>False keeps the tween when it completes, so it can be restarted.</summary>
        public static T SetAutoKill<T>(this T t, bool autoKillOnCompletion) where T : Tween
        {
            t.autoKill = autoKillOnCompletion;
            return t;
        }

        public static T OnComplete<T>(this T t, Action action) where T : Tween
        {
            t.onComplete = action;
            return t;
        }

        public static T OnUpdate<T>(this T t, Action action) where T : Tween
        {
            t.onUpdate = action;
            return t;
        }

        public static T Play<T>(this T t) where T : Tween
        {
            if (t != null && t.owner == null && !t.killed && !t.complete)
            {
                t.playing = true;
            }
            return t;
        }

        public static void Pause(this Tween t)
        {
            if (t != null && t.owner == null && !t.killed)
            {
                t.playing = false;
            }
        }

        public static void Kill(this Tween t, bool complete = false)
        {
            if (t != null)
            {
                t.DoKill(complete);
            }
        }

        /// <summary>Rewinds to the start values read at the first start and plays again.</summary>
        public static void Restart(this Tween t, bool includeDelay = true)
        {
            if (t != null && t.owner == null)
            {
                t.DoRestart(includeDelay);
            }
        }

        public static bool IsPlaying(this Tween t)
        {
            return t != null && t.playing && !t.killed;
        }
    }
}
