// Stand-in for DOTween's Tween, Tweener and Sequence (DG.Tweening, outside library): timelines with delay, loops, eases and callbacks that really advance and write their targets.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public abstract class Tween
    {
        public object id;
        public object target;
        public TweenCallback onPlay, onUpdate, onStepComplete, onComplete, onKill;
        internal TweenCallback onStart;

        internal bool b_active = true, b_playing = true, b_started, b_complete, b_sequenced;
        internal bool b_autoKill = true, b_relative, b_independent, b_recyclable;
        internal UpdateType updateType = UpdateType.Normal;
        internal float f_delay, f_delayElapsed, f_pos;
        internal int i_loops = 1;
        internal LoopType loopType = LoopType.Restart;
        internal Ease ease = Ease.OutQuad;
        internal AnimationCurve easeCurve;

        internal abstract float LoopDuration { get; }
        internal abstract void Startup();
        // Puts the tween at loopPos (0..LoopDuration) of loop number loop.
        internal abstract void Apply(int loop, float loopPos, bool callbacks);
        internal virtual void OnLoopRestart() { }
        internal virtual void OnRewound() { }

        internal float TotalDuration
        {
            get { return i_loops < 0 ? float.PositiveInfinity : LoopDuration * i_loops; }
        }

        internal float EaseAt(float t)
        {
            return EaseFunctions.Evaluate(ease, easeCurve, t);
        }

        internal void Step(float dt)
        {
            if (!b_playing || b_complete) return;
            if (!b_started) {
                if (f_delayElapsed < f_delay) {
                    f_delayElapsed += dt;
                    if (f_delayElapsed < f_delay) return;
                    dt = f_delayElapsed - f_delay;
                }
                Begin(true);
                if (!b_active) return;
            }
            GotoPos(f_pos + dt, true);
        }

        internal void Begin(bool callbacks)
        {
            b_started = true;
            Startup();
            if (callbacks) {
                DOTween.Fire(onStart);
                if (b_active) DOTween.Fire(onPlay);
            }
        }

        // Run by a sequence: lt is the time since this tween's slot on the sequence's timeline began.
        internal void SeqGoto(float lt, bool callbacks)
        {
            if (!b_started) {
                if (lt <= f_delay && lt < TotalDuration + f_delay) return;
                Begin(callbacks);
            }
            float p = Math.Max(0f, lt - f_delay);
            if (p < f_pos) { Back(p); return; }
            if (b_complete) return;
            GotoPos(p, callbacks);
        }

        internal void Back(float p)
        {
            float d = LoopDuration;
            f_pos = p;
            b_complete = false;
            int k = d > 0 ? Math.Min((int)(p / d), i_loops < 0 ? int.MaxValue : i_loops - 1) : 0;
            Apply(k, d > 0 ? p - k * d : 0f, false);
            if (p <= 0f) OnRewound();
        }

        internal void GotoPos(float to, bool callbacks)
        {
            float d = LoopDuration;
            if (d <= 0f) {
                f_pos = 0f;
                Apply(0, 0f, callbacks);
                if (!b_active) return;
                DOTween.Fire(onUpdate);
                if (b_active) Finish();
                return;
            }
            float total = TotalDuration;
            if (to > total) to = total;
            if (to < 0f) to = 0f;
            if (to < f_pos) { Back(to); return; }
            int k = f_pos >= total ? i_loops - 1 : (int)(f_pos / d);
            while ((i_loops < 0 || k < i_loops - 1) && to >= (k + 1) * d) {
                Apply(k, d, callbacks);
                if (!b_active) return;
                DOTween.Fire(onStepComplete);
                if (!b_active) return;
                k++;
                if (loopType != LoopType.Yoyo) OnLoopRestart();
            }
            f_pos = to;
            Apply(k, to - k * d, callbacks);
            if (!b_active) return;
            DOTween.Fire(onUpdate);
            if (b_active && to >= total && !b_complete) Finish();
        }

        void Finish()
        {
            b_complete = true;
            DOTween.Fire(onStepComplete);
            if (!b_active) return;
            DOTween.Fire(onComplete);
            if (b_active && b_autoKill && !b_sequenced) Kill(false);
        }

        internal void Kill(bool complete)
        {
            if (!b_active || b_sequenced) return;
            if (complete) Complete(false);
            if (!b_active) return;
            Deactivate();
            DOTween.Unregister(this);
            DOTween.Fire(onKill);
        }

        internal virtual void Deactivate()
        {
            b_active = false;
        }

        internal void Complete(bool withCallbacks)
        {
            if (!b_active || b_complete || i_loops < 0) return;
            if (!b_started) Begin(true);
            if (b_active) GotoPos(TotalDuration, withCallbacks);
        }

        internal void Play()
        {
            if (!b_active || b_playing) return;
            b_playing = true;
            if (b_started) DOTween.Fire(onPlay);
        }

        internal void Pause()
        {
            if (!b_active || !b_playing) return;
            b_playing = false;
        }

        internal void Rewind(bool includeDelay)
        {
            if (!b_active) return;
            if (b_started) Back(0f);
            if (includeDelay) f_delayElapsed = 0f;
            b_playing = false;
            b_complete = false;
        }
    }

    public abstract class Tweener : Tween
    {
        internal abstract void SetFrom(bool isRelative);
    }

    // A tween of one value from where its getter stands (or a From value) to an end value.
    internal class ValueTweener<T> : Tweener
    {
        readonly DOGetter<T> getter;
        readonly DOSetter<T> setter;
        readonly Func<T, T, float, T> lerp;
        readonly Func<T, T, T> add;
        readonly float f_duration;
        T startValue, endValue;
        bool b_fromSet;

        public ValueTweener(DOGetter<T> getter, DOSetter<T> setter, T endValue, float duration, Func<T, T, float, T> lerp, Func<T, T, T> add)
        {
            this.getter = getter;
            this.setter = setter;
            this.endValue = endValue;
            this.lerp = lerp;
            this.add = add;
            f_duration = duration;
        }

        internal override float LoopDuration { get { return f_duration; } }

        internal override void Startup()
        {
            if (b_fromSet) return;
            startValue = getter();
            if (b_relative) endValue = add(startValue, endValue);
        }

        // From: the given value becomes the start, applied at once; the current value becomes the end.
        internal override void SetFrom(bool isRelative)
        {
            T current = getter();
            startValue = isRelative ? add(current, endValue) : endValue;
            endValue = current;
            b_fromSet = true;
            setter(startValue);
        }

        internal override void Apply(int loop, float loopPos, bool callbacks)
        {
            float t = f_duration > 0f ? loopPos / f_duration : 1f;
            if (loopType == LoopType.Yoyo && loop % 2 == 1) t = 1f - t;
            float e = EaseAt(t);
            if (loopType == LoopType.Incremental) e += loop;
            setter(lerp(startValue, endValue, e));
        }
    }

    public sealed class Sequence : Tween
    {
        class Item
        {
            public float f_time;
            public Tween tween;
            public TweenCallback callback;
        }

        readonly List<Item> l_items = new List<Item>();
        float f_duration, f_lastStart, f_now = -1f;

        internal override float LoopDuration { get { return f_duration; } }

        internal override void Startup() { }

        internal void AddTween(float at, Tween t)
        {
            // This stub does not check whether the sequence has already started and inserts the
            // item anyway, whereas DOTween refuses to add anything to a sequence once it has
            // started.
            if (t == null || !t.b_active) return;
            DOTween.Unregister(t);
            t.b_sequenced = true;
            if (t.i_loops < 0) t.i_loops = 1;
            AddItem(new Item { f_time = at, tween = t });
            f_lastStart = at;
            f_duration = Math.Max(f_duration, at + t.f_delay + t.TotalDuration);
        }

        internal void AddCallback(float at, TweenCallback cb)
        {
            AddItem(new Item { f_time = at, callback = cb });
            f_duration = Math.Max(f_duration, at);
        }

        internal void AddInterval(float interval) { f_duration += interval; }

        internal void Shift(float by)
        {
            foreach (Item i in l_items) i.f_time += by;
            f_duration += by;
            f_lastStart += by;
        }

        void AddItem(Item item)
        {
            int idx = l_items.Count;
            while (idx > 0 && l_items[idx - 1].f_time > item.f_time) idx--;
            l_items.Insert(idx, item);
        }

        internal float Duration { get { return f_duration; } }
        internal float LastStart { get { return f_lastStart; } }

        internal override void Apply(int loop, float loopPos, bool callbacks)
        {
            // The sequence's own ease is never applied here, so its timeline always moves
            // linearly, whereas DOTween eases the whole sequence's time by the ease set on it.
            float t = loopPos;
            if (loopType == LoopType.Yoyo && loop % 2 == 1) t = f_duration - loopPos;
            MoveTo(t, callbacks);
        }

        void MoveTo(float t, bool callbacks)
        {
            if (t >= f_now) {
                for (int i = 0; i < l_items.Count && b_active; i++) {
                    Item it = l_items[i];
                    if (it.callback != null) {
                        if (callbacks && it.f_time > f_now && it.f_time <= t) DOTween.Fire(it.callback);
                    } else if (t >= it.f_time) {
                        it.tween.SeqGoto(Math.Min(t - it.f_time, it.tween.f_delay + it.tween.TotalDuration), callbacks);
                    }
                }
            } else {
                for (int i = l_items.Count - 1; i >= 0 && b_active; i--) {
                    Item it = l_items[i];
                    if (it.callback != null) {
                        if (callbacks && it.f_time < f_now && it.f_time >= t) DOTween.Fire(it.callback);
                    } else if (it.tween.b_started) {
                        if (t < it.f_time) it.tween.Back(0f);
                        else it.tween.SeqGoto(Math.Min(t - it.f_time, it.tween.f_delay + it.tween.TotalDuration), callbacks);
                    }
                }
            }
            f_now = t;
        }

        internal override void OnLoopRestart()
        {
            for (int i = l_items.Count - 1; i >= 0; i--) {
                if (l_items[i].tween != null && l_items[i].tween.b_started) l_items[i].tween.Back(0f);
            }
            f_now = -1f;
        }

        internal override void OnRewound()
        {
            f_now = -1f;
        }

        internal override void Deactivate()
        {
            base.Deactivate();
            foreach (Item i in l_items) if (i.tween != null) i.tween.Deactivate();
        }
    }
}
