// Stand-in for the DOTween tweening library: tweens, tweeners on getter/setter pairs, sequences, and the chained settings
// (ease, loops, delay, relative, id, callbacks) and controls (Play, Pause, Restart, Kill).
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening.Core;
using UnityEngine;

namespace DG.Tweening
{
    /// <summary>A tween's timeline: a delay, then its loops one after another. Top-level tweens are driven by DOTween,
    /// nested ones by their sequence.</summary>
    public abstract class Tween
    {
        const float Epsilon = 1e-5f;

        public float timeScale = 1f;
        internal object id;
        internal object target;
        internal float delay;
        internal float delayLeft;
        internal bool autoKill = true;
        internal int loops = 1;
        internal LoopType loopType;
        internal bool relative;
        internal Ease ease = Ease.Linear;
        internal float overshoot = 1.70158f;
        internal TweenCallback onStart, onUpdate, onStepComplete, onComplete;
        internal bool active = true, playing = true, ready, startFired, complete;
        internal int createdFrame;
        internal Sequence parent;
        internal float elapsed;
        internal int completedLoops;

        /// <summary>The length of one loop.</summary>
        internal abstract float LoopDuration { get; }

        /// <summary>Reads the start values, the first time the tween plays.</summary>
        internal abstract void Startup();

        /// <summary>Shows the given time within the given loop.</summary>
        internal abstract void Apply(int loop, float time, bool quiet);

        internal float FullDuration
        {
            get { return loops < 0 ? float.PositiveInfinity : LoopDuration * loops; }
        }

        public float Duration(bool includeLoops = true)
        {
            return includeLoops ? FullDuration : LoopDuration;
        }

        public bool IsPlaying()
        {
            return active && playing && !complete;
        }

        internal void Stop(bool complete)
        {
            if (!active)
            {
                return;
            }
            if (complete && !this.complete && loops >= 0)
            {
                Goto(FullDuration);
            }
            active = false;
        }

        /// <summary>Rewinds to the start values and plays again.</summary>
        public void Restart(bool includeDelay = true)
        {
            if (!active)
            {
                return;
            }
            if (ready)
            {
                Rewind(0f);
            }
            elapsed = 0f;
            completedLoops = 0;
            complete = false;
            delayLeft = includeDelay ? delay : 0f;
            playing = true;
        }

        /// <summary>One frame of a top-level tween.</summary>
        internal void Advance(float dt)
        {
            if (target is UnityEngine.Object o && o == null)
            {
                active = false; // safe mode: the target is gone
                return;
            }
            if (!playing || complete)
            {
                return;
            }
            dt *= timeScale;
            if (delayLeft > 0f)
            {
                delayLeft -= dt;
                if (delayLeft > Epsilon)
                {
                    return;
                }
                dt = Math.Max(0f, -delayLeft);
                delayLeft = 0f;
            }
            Goto(elapsed + dt);
        }

        /// <summary>Moves a nested tween to the given time since its place in the sequence began (its delay included).</summary>
        internal void GotoNested(float local)
        {
            float t = local - delay;
            if (t < 0f)
            {
                if (!ready)
                {
                    return;
                }
                t = 0f;
            }
            Goto(Math.Min(t, FullDuration));
        }

        /// <summary>Moves to the given play time over all loops. Going forward runs the callbacks in order:
        /// start, update, step complete at each loop's end, complete.</summary>
        internal void Goto(float to)
        {
            if (!ready)
            {
                Startup();
                ready = true;
            }
            if (!startFired)
            {
                startFired = true;
                Call(onStart);
                if (!active)
                {
                    return;
                }
            }
            if (complete && to >= elapsed - Epsilon)
            {
                return;
            }
            if (to < elapsed - Epsilon)
            {
                Rewind(to);
                return;
            }
            float d = LoopDuration;
            while (active)
            {
                float loopEnd = (completedLoops + 1) * d;
                if (d > 0f && to < loopEnd - Epsilon)
                {
                    elapsed = to;
                    Apply(completedLoops, to - completedLoops * d, false);
                    Call(onUpdate);
                    return;
                }
                elapsed = loopEnd;
                Apply(completedLoops, d, false);
                if (!active)
                {
                    return;
                }
                completedLoops++;
                if (d <= 0f || (loops >= 0 && completedLoops >= loops))
                {
                    complete = true;
                    Call(onUpdate);
                    Call(onStepComplete);
                    Call(onComplete);
                    if (autoKill && complete && parent == null)
                    {
                        active = false;
                    }
                    return;
                }
                Call(onStepComplete);
            }
        }

        /// <summary>Jumps back without callbacks.</summary>
        void Rewind(float to)
        {
            float d = LoopDuration;
            elapsed = Math.Max(0f, to);
            complete = false;
            completedLoops = d > 0f ? (int)(elapsed / d) : 0;
            if (loops > 0 && completedLoops >= loops)
            {
                completedLoops = loops - 1;
            }
            Apply(completedLoops, elapsed - completedLoops * d, true);
        }

        internal void Call(TweenCallback callback)
        {
            if (callback != null && active)
            {
                callback();
            }
        }
    }

    /// <summary>A tween of one value between its start and end.</summary>
    public abstract class Tweener : Tween
    {
        /// <summary>Makes the given end value the start: the target jumps there now and tweens back to where it was.</summary>
        internal abstract void ApplyFrom();
    }

    /// <summary>A tween of a value read and written through a getter and a setter.</summary>
    internal sealed class ValueTweener<T> : Tweener
    {
        readonly DOGetter<T> getter;
        readonly DOSetter<T> setter;
        readonly Func<T, T, float, T> lerp;
        readonly Func<T, T, T> add;
        readonly float duration;
        T start;
        T end;

        /// <summary>Moves the start before the tween plays (the shortest turn of a rotation).</summary>
        internal Func<T, T, T> fixStart;

        internal ValueTweener(DOGetter<T> getter, DOSetter<T> setter, T end, float duration, Func<T, T, float, T> lerp, Func<T, T, T> add)
        {
            this.getter = getter;
            this.setter = setter;
            this.end = end;
            this.duration = duration;
            this.lerp = lerp;
            this.add = add;
        }

        internal override float LoopDuration
        {
            get { return duration; }
        }

        internal override void Startup()
        {
            start = getter();
            if (relative)
            {
                end = add(start, end);
            }
            else if (fixStart != null)
            {
                start = fixStart(start, end);
            }
        }

        internal override void ApplyFrom()
        {
            if (ready)
            {
                return;
            }
            T current = getter();
            start = relative ? add(current, end) : end;
            end = current;
            ready = true;
            setter(start);
        }

        internal override void Apply(int loop, float time, bool quiet)
        {
            if (target is UnityEngine.Object o && o == null)
            {
                return;
            }
            float p = duration > 0f ? time / duration : 1f;
            if (loopType == LoopType.Yoyo && loop % 2 == 1)
            {
                p = 1f - p;
            }
            float e = Eases.Evaluate(ease, p, overshoot);
            if (loopType == LoopType.Incremental)
            {
                e += loop;
            }
            setter(e == 0f ? start : e == 1f ? end : lerp(start, end, e));
        }
    }

    /// <summary>Tweens and callbacks laid on one timeline.</summary>
    public sealed class Sequence : Tween
    {
        sealed class Item
        {
            public Tween tween;
            public TweenCallback callback;
            public float start;
            public float end;
        }

        List<Item> items = new List<Item>();
        float length;
        float lastStart;
        float position = -1f; // -1: before the start, so callbacks at 0 still run
        int lastLoop;

        internal Sequence()
        {
        }

        internal override float LoopDuration
        {
            get { return length; }
        }

        public Sequence Append(Tween t)
        {
            return Place(length, t);
        }

        /// <summary>Starts with the tween appended or joined last.</summary>
        public Sequence Join(Tween t)
        {
            return Place(lastStart, t);
        }

        /// <summary>Starts at the given time on the timeline.</summary>
        public Sequence Insert(float atPosition, Tween t)
        {
            return Place(atPosition, t);
        }

        public Sequence AppendInterval(float interval)
        {
            length += interval;
            return this;
        }

        public Sequence AppendCallback(TweenCallback callback)
        {
            items.Add(new Item { callback = callback, start = length, end = length });
            return this;
        }

        Sequence Place(float at, Tween t)
        {
            DOTween.Detach(t);
            t.parent = this;
            if (t.loops < 0)
            {
                t.loops = 1;
            }
            float end = at + t.delay + t.FullDuration;
            items.Add(new Item { tween = t, start = at, end = end });
            lastStart = at;
            length = Math.Max(length, end);
            return this;
        }

        internal override void Startup()
        {
            items = items.OrderBy(i => i.start).ToList();
        }

        internal override void Apply(int loop, float time, bool quiet)
        {
            if (loop != lastLoop && loopType != LoopType.Yoyo && !quiet)
            {
                Move(position, 0f, true);
                position = -1f;
            }
            lastLoop = loop;
            if (loopType == LoopType.Yoyo && loop % 2 == 1)
            {
                time = length - time;
            }
            float s = ease == Ease.Linear || length <= 0f ? time : Eases.Evaluate(ease, time / length, overshoot) * length;
            float from = position;
            Move(from, s, quiet);
            position = s <= 0f && s < from ? -1f : s;
        }

        /// <summary>Brings every nested tween touched between the two times to the new time, in timeline order going
        /// forward and in reverse going back, and runs the callbacks passed on the way (never when quiet).</summary>
        void Move(float from, float to, bool quiet)
        {
            if (to >= from)
            {
                foreach (Item item in items)
                {
                    if (!active || item.start > to)
                    {
                        return;
                    }
                    if (item.tween == null)
                    {
                        if (!quiet && item.start > from)
                        {
                            Call(item.callback);
                        }
                    }
                    else if (item.end >= from && item.tween.active)
                    {
                        item.tween.GotoNested(to - item.start);
                    }
                }
                return;
            }
            for (int i = items.Count - 1; i >= 0 && active; i--)
            {
                Item item = items[i];
                if (item.tween == null)
                {
                    if (!quiet && item.start > to && item.start < from)
                    {
                        Call(item.callback);
                    }
                }
                else if (item.tween.ready && item.tween.active && item.start <= from && item.end >= to)
                {
                    item.tween.GotoNested(to - item.start);
                }
            }
        }
    }

    /// <summary>The chained settings.</summary>
    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            t.ease = ease;
            return t;
        }

        /// <summary>The overshoot is the amount of the Back eases.</summary>
        public static T SetEase<T>(this T t, Ease ease, float overshoot) where T : Tween
        {
            t.ease = ease;
            t.overshoot = overshoot;
            return t;
        }

        /// <summary>-1 loops forever.</summary>
        public static T SetLoops<T>(this T t, int loops, LoopType loopType = LoopType.Restart) where T : Tween
        {
            t.loops = loops == 0 ? 1 : loops;
            t.loopType = loopType;
            return t;
        }

        public static T SetDelay<T>(this T t, float delay) where T : Tween
        {
            t.delay = delay;
            t.delayLeft = delay;
            return t;
        }

        /// <summary>The end value is added to the start value.</summary>
        public static T SetRelative<T>(this T t, bool isRelative = true) where T : Tween
        {
            t.relative = isRelative;
            return t;
        }

        public static T SetId<T>(this T t, object id) where T : Tween
        {
            t.id = id;
            return t;
        }

        /// <summary>With false the tween stays after it completes, so it can be restarted.</summary>
        public static T SetAutoKill<T>(this T t, bool autoKill = true) where T : Tween
        {
            t.autoKill = autoKill;
            return t;
        }

        public static T OnStart<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onStart = action;
            return t;
        }

        public static T OnUpdate<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onUpdate = action;
            return t;
        }

        public static T OnStepComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onStepComplete = action;
            return t;
        }

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onComplete = action;
            return t;
        }

        /// <summary>Tweens from the given value to the current one; the target jumps to the given value at once.</summary>
        public static T From<T>(this T t) where T : Tweener
        {
            t.ApplyFrom();
            return t;
        }
    }

    /// <summary>The controls that chain.</summary>
    public static class TweenExtensions
    {
        /// <summary>Stops the tween for good; with complete it first jumps to its end and runs its callbacks. Nothing on null.</summary>
        public static void Kill(this Tween t, bool complete = false)
        {
            if (t != null)
            {
                t.Stop(complete);
            }
        }

        public static T Play<T>(this T t) where T : Tween
        {
            t.playing = true;
            return t;
        }

        public static T Pause<T>(this T t) where T : Tween
        {
            t.playing = false;
            return t;
        }
    }
}
