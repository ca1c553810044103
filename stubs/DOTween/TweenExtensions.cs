// Stand-in for DOTween's TweenSettingsExtensions and TweenExtensions (DG.Tweening, outside library): the chained settings, sequence building and control calls.
using UnityEngine;

namespace DG.Tweening
{
    public static class TweenSettingsExtensions
    {
        public static T SetId<T>(this T t, object id) where T : Tween { t.id = id; return t; }
        public static T SetTarget<T>(this T t, object target) where T : Tween { t.target = target; return t; }
        public static T SetDelay<T>(this T t, float delay) where T : Tween { t.f_delay = delay; return t; }
        public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.ease = ease; t.easeCurve = null; return t; }
        public static T SetEase<T>(this T t, AnimationCurve animCurve) where T : Tween { t.easeCurve = animCurve; return t; }
        public static T SetLoops<T>(this T t, int loops) where T : Tween { return SetLoops(t, loops, t.loopType); }
        public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween
        {
            if (t.b_started) return t;
            t.i_loops = loops == 0 ? 1 : (loops < 0 ? -1 : loops);
            t.loopType = loopType;
            return t;
        }
        public static T SetUpdate<T>(this T t, bool isIndependentUpdate) where T : Tween { t.b_independent = isIndependentUpdate; return t; }
        public static T SetUpdate<T>(this T t, UpdateType updateType, bool isIndependentUpdate = false) where T : Tween
        {
            t.updateType = updateType;
            t.b_independent = isIndependentUpdate;
            return t;
        }
        public static T SetRecyclable<T>(this T t, bool recyclable = true) where T : Tween { t.b_recyclable = recyclable; return t; }
        public static T SetAutoKill<T>(this T t, bool autoKillOnCompletion = true) where T : Tween { t.b_autoKill = autoKillOnCompletion; return t; }
        public static T SetRelative<T>(this T t, bool isRelative = true) where T : Tween { if (!t.b_started) t.b_relative = isRelative; return t; }

        public static T From<T>(this T t, bool isRelative = false) where T : Tweener
        {
            if (!t.b_started) t.SetFrom(isRelative);
            return t;
        }

        public static T OnStart<T>(this T t, TweenCallback action) where T : Tween { t.onStart = action; return t; }
        public static T OnPlay<T>(this T t, TweenCallback action) where T : Tween { t.onPlay = action; return t; }
        public static T OnUpdate<T>(this T t, TweenCallback action) where T : Tween { t.onUpdate = action; return t; }
        public static T OnStepComplete<T>(this T t, TweenCallback action) where T : Tween { t.onStepComplete = action; return t; }
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }
        public static T OnKill<T>(this T t, TweenCallback action) where T : Tween { t.onKill = action; return t; }

        public static Sequence Append(this Sequence s, Tween t) { s.AddTween(s.Duration, t); return s; }
        /// <summary>
        /// LastStart moves only when a tween is added or the sequence is shifted, so Join ignores
        /// callbacks and intervals added since; DOTween joins at the position of the last tween,
        /// callback or interval added.
        /// </summary>
        public static Sequence Join(this Sequence s, Tween t) { s.AddTween(s.LastStart, t); return s; }
        public static Sequence Insert(this Sequence s, float atPosition, Tween t) { s.AddTween(atPosition, t); return s; }
        public static Sequence Prepend(this Sequence s, Tween t)
        {
            if (t == null || !t.b_active) return s;
            s.Shift(t.f_delay + (t.i_loops < 0 ? t.LoopDuration : t.TotalDuration));
            s.AddTween(0f, t);
            return s;
        }
        public static Sequence AppendInterval(this Sequence s, float interval) { s.AddInterval(interval); return s; }
        public static Sequence PrependInterval(this Sequence s, float interval) { s.Shift(interval); return s; }
        public static Sequence AppendCallback(this Sequence s, TweenCallback callback) { s.AddCallback(s.Duration, callback); return s; }
        public static Sequence PrependCallback(this Sequence s, TweenCallback callback) { s.AddCallback(0f, callback); return s; }
        public static Sequence InsertCallback(this Sequence s, float atPosition, TweenCallback callback) { s.AddCallback(atPosition, callback); return s; }
    }

    public static class TweenExtensions
    {
        public static T Play<T>(this T t) where T : Tween { t.Play(); return t; }
        public static T Pause<T>(this T t) where T : Tween { t.Pause(); return t; }
        /// <summary>
        /// Once a tween has started, restarting here does not wait out its delay again, because
        /// Step counts the delay only before the first start and Rewind leaves the tween marked as
        /// started; DOTween's Restart with includeDelay plays the delay again.
        /// </summary>
        public static void Restart(this Tween t, bool includeDelay = true) { t.Rewind(includeDelay); t.Play(); }
        public static void Rewind(this Tween t, bool includeDelay = true) { t.Rewind(includeDelay); }
        public static void Complete(this Tween t) { t.Complete(false); }
        public static void Complete(this Tween t, bool withCallbacks) { t.Complete(withCallbacks); }
        public static void Kill(this Tween t, bool complete = false) { t.Kill(complete); }

        public static bool IsActive(this Tween t) { return t != null && t.b_active; }
        public static bool IsPlaying(this Tween t) { return t.b_active && t.b_playing && !t.b_complete; }
        public static bool IsComplete(this Tween t) { return t.b_complete; }
        public static float Duration(this Tween t, bool includeLoops = true) { return includeLoops ? t.TotalDuration : t.LoopDuration; }

        public static float Elapsed(this Tween t, bool includeLoops = true)
        {
            if (includeLoops || t.LoopDuration <= 0f) return t.f_pos;
            float r = t.f_pos % t.LoopDuration;
            return r == 0f && t.f_pos > 0f ? t.LoopDuration : r;
        }

        public static float ElapsedPercentage(this Tween t, bool includeLoops = true)
        {
            float d = includeLoops ? t.TotalDuration : t.LoopDuration;
            return d > 0f && !float.IsInfinity(d) ? t.Elapsed(includeLoops) / d : 1f;
        }
    }
}
