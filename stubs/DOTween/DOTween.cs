// Stand-in for DOTween's DOTween class, delegates and enums (DG.Tweening, outside library): keeps the live tweens and advances them every frame from one hidden driver.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();
    public delegate void TweenCallback<in T>(T value);
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T pNewValue);

    public enum LogBehaviour { Default, Verbose, ErrorsOnly }
    public enum LoopType { Restart, Yoyo, Incremental }
    public enum UpdateType { Normal, Late, Fixed, Manual }
    public enum RotateMode { Fast, FastBeyond360, WorldAxisAdd, LocalAxisAdd }

    public interface IDOTweenInit
    {
        IDOTweenInit SetCapacity(int tweenersCapacity, int sequencesCapacity);
    }

    public class DOTween : IDOTweenInit
    {
        public static LogBehaviour logBehaviour = LogBehaviour.ErrorsOnly;
        public static bool useSafeMode = true;
        public static bool defaultRecyclable;

        static DOTween s_instance;
        static readonly List<Tween> l_tweens = new List<Tween>();
        static DOTweenComponent s_driver;

        public static IDOTweenInit Init(bool? recycleAllByDefault = null, bool? useSafeMode = null, LogBehaviour? logBehaviour = null)
        {
            if (recycleAllByDefault != null) defaultRecyclable = recycleAllByDefault.Value;
            if (useSafeMode != null) DOTween.useSafeMode = useSafeMode.Value;
            if (logBehaviour != null) DOTween.logBehaviour = logBehaviour.Value;
            EnsureDriver();
            if (s_instance == null) s_instance = new DOTween();
            return s_instance;
        }

        public IDOTweenInit SetCapacity(int tweenersCapacity, int sequencesCapacity)
        {
            SetTweensCapacity(tweenersCapacity, sequencesCapacity);
            return this;
        }

        public static void SetTweensCapacity(int tweenersCapacity, int sequencesCapacity)
        {
            if (l_tweens.Capacity < tweenersCapacity + sequencesCapacity) l_tweens.Capacity = tweenersCapacity + sequencesCapacity;
        }

        public static Sequence Sequence()
        {
            Sequence s = new Sequence();
            Register(s);
            return s;
        }

        public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
        { return Register(new ValueTweener<float>(getter, setter, endValue, duration, (a, b, t) => a + (b - a) * t, (a, b) => a + b)); }

        public static Tweener To(DOGetter<int> getter, DOSetter<int> setter, int endValue, float duration)
        { return Register(new ValueTweener<int>(getter, setter, endValue, duration, (a, b, t) => (int)Math.Round(a + (b - a) * (double)t), (a, b) => a + b)); }

        public static Tweener To(DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3 endValue, float duration)
        { return Register(new ValueTweener<Vector3>(getter, setter, endValue, duration, (a, b, t) => a + (b - a) * t, (a, b) => a + b)); }

        public static Tweener To(DOGetter<Color> getter, DOSetter<Color> setter, Color endValue, float duration)
        { return Register(new ValueTweener<Color>(getter, setter, endValue, duration, (a, b, t) => a + (b - a) * t, (a, b) => a + b)); }

        // Virtual tween: calls the setter with a value running from startValue to endValue.
        public static Tweener To(DOSetter<float> setter, float startValue, float endValue, float duration)
        {
            float v = startValue;
            return To(() => v, x => { v = x; setter(x); }, endValue, duration);
        }

        public static int Kill(object targetOrId, bool complete = false)
        {
            int n = 0;
            foreach (Tween t in Matching(targetOrId)) { t.Kill(complete); n++; }
            return n;
        }

        public static int KillAll(bool complete = false)
        {
            int n = 0;
            foreach (Tween t in l_tweens.ToArray()) { if (t.b_active) { t.Kill(complete); n++; } }
            return n;
        }

        public static bool IsTweening(object targetOrId, bool alsoCheckIfIsPlaying = false)
        {
            foreach (Tween t in Matching(targetOrId)) {
                if (!t.b_complete && (!alsoCheckIfIsPlaying || t.b_playing)) return true;
            }
            return false;
        }

        public static int Complete(object targetOrId, bool withCallbacks = false)
        {
            int n = 0;
            foreach (Tween t in Matching(targetOrId)) { t.Complete(withCallbacks); n++; }
            return n;
        }

        static List<Tween> Matching(object targetOrId)
        {
            List<Tween> l = new List<Tween>();
            if (targetOrId == null) return l;
            foreach (Tween t in l_tweens) {
                if (t.b_active && (Equals(t.id, targetOrId) || ReferenceEquals(t.target, targetOrId))) l.Add(t);
            }
            return l;
        }

        internal static T Register<T>(T t) where T : Tween
        {
            EnsureDriver();
            l_tweens.Add(t);
            return t;
        }

        internal static void Unregister(Tween t)
        {
            l_tweens.Remove(t);
        }

        static void EnsureDriver()
        {
            if (s_driver != null) return;
            // A driver destroyed with its scene ends the session: its tweens go with it.
            if ((object)s_driver != null) l_tweens.Clear();
            GameObject go = new GameObject("[DOTween]");
            UnityEngine.Object.DontDestroyOnLoad(go);
            s_driver = go.AddComponent<DOTweenComponent>();
        }

        internal static void Step(float dt, float unscaledDt)
        {
            foreach (Tween t in l_tweens.ToArray()) {
                if (t.b_active && !t.b_sequenced) t.Step(t.b_independent ? unscaledDt : dt);
            }
        }

        internal static void Fire(TweenCallback cb)
        {
            if (cb == null) return;
            // Callback errors are caught and logged whatever useSafeMode holds, whereas DOTween
            // itself catches them only in safe mode.
            try { cb(); } catch (Exception e) { Debug.LogError("DOTween callback error: " + e); }
        }
    }

    // The hidden driver: the engine runs its Update every frame, which advances every live tween.
    public class DOTweenComponent : MonoBehaviour
    {
        /// <summary>
        /// Only Update is driven here, so every tween advances once per frame. DOTween's own
        /// component also steps tweens in LateUpdate and FixedUpdate for those update types.
        /// </summary>
        void Update()
        {
            DOTween.Step(Time.deltaTime, Time.unscaledDeltaTime);
        }
    }
}
