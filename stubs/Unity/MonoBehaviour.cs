// Stand-in for Unity's MonoBehaviour, coroutines, yield instructions and Invoke (engine): run by the stand-in player loop (PlayerLoop.cs).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        internal bool m_awoken, m_onEnabled, m_started, m_deferred;
        public bool useGUILayout = true;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            if (!gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            var co = new Coroutine { owner = this, routine = routine };
            co.stack.Push(routine);
            PlayerLoop.StartCoroutine(co);
            return co;
        }
        public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }
        public Coroutine StartCoroutine(string methodName, object value)
        {
            var m = Messages.Find(GetType(), methodName, value);
            if (m == null || !typeof(IEnumerator).IsAssignableFrom(m.ReturnType))
            {
                Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
                return null;
            }
            var e = (IEnumerator)PlayerLoop.Call(this, m, m.GetParameters().Length == 0 ? null : new[] { value });
            if (e == null) return null;
            var co = StartCoroutine(e);
            if (co != null) co.methodName = methodName;
            return co;
        }
        public void StopCoroutine(IEnumerator routine) { PlayerLoop.StopCoroutines(this, c => c.routine == routine); }
        public void StopCoroutine(Coroutine routine) { if (routine != null) PlayerLoop.StopCoroutines(this, c => c == routine); }
        public void StopCoroutine(string methodName) { PlayerLoop.StopCoroutines(this, c => c.methodName == methodName); }
        public void StopAllCoroutines() { PlayerLoop.StopCoroutines(this, c => true); }

        public void Invoke(string methodName, float time) { PlayerLoop.AddInvoke(this, methodName, time, -1f); }
        public void InvokeRepeating(string methodName, float time, float repeatRate) { PlayerLoop.AddInvoke(this, methodName, time, repeatRate); }
        public void CancelInvoke() { PlayerLoop.CancelInvoke(this, null); }
        public void CancelInvoke(string methodName) { PlayerLoop.CancelInvoke(this, methodName); }
        public bool IsInvoking() { return PlayerLoop.IsInvoking(this, null); }
        public bool IsInvoking(string methodName) { return PlayerLoop.IsInvoking(this, methodName); }

        public static void print(object message) { Debug.Log(message); }
    }

    public class YieldInstruction { }
    public sealed class WaitForEndOfFrame : YieldInstruction { }
    public sealed class WaitForFixedUpdate : YieldInstruction { }
    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float m_Seconds;
        public WaitForSeconds(float seconds) { m_Seconds = seconds; }
    }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current { get { return null; } }
        public bool MoveNext() { return keepWaiting; }
        public virtual void Reset() { }
    }
    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        float m_until = -1f;
        public float waitTime { get; set; }
        public WaitForSecondsRealtime(float time) { waitTime = time; }
        public override bool keepWaiting
        {
            get
            {
                if (m_until < 0f) m_until = Time.realtimeSinceStartup + waitTime;
                if (Time.realtimeSinceStartup < m_until) return true;
                m_until = -1f; return false;
            }
        }
    }
    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> m_predicate;
        public WaitUntil(Func<bool> predicate) { m_predicate = predicate; }
        public override bool keepWaiting { get { return !m_predicate(); } }
    }
    public sealed class WaitWhile : CustomYieldInstruction
    {
        readonly Func<bool> m_predicate;
        public WaitWhile(Func<bool> predicate) { m_predicate = predicate; }
        public override bool keepWaiting { get { return m_predicate(); } }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal string methodName;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal int kind;           // 0 next frame, 1 seconds, 2 end of frame, 3 other coroutine, 4 async operation
        internal double until;
        internal Coroutine waitFor;
        internal AsyncOperation op;
        internal int setFrame;
        internal bool done;
        internal Coroutine() { }
    }

    public class AsyncOperation : YieldInstruction
    {
        internal bool m_done;
        internal float m_progress;
        internal int m_frame;
        public bool isDone { get { return m_done; } }
        public float progress { get { return m_progress; } }
        public bool allowSceneActivation { get; set; } = true;
        public int priority { get; set; }
        public event Action<AsyncOperation> completed;
        internal void Finish() { m_done = true; m_progress = 1f; completed?.Invoke(this); }
    }

    // Message methods (Awake, Update, ...) found by reflection at any access level, cached per type.
    internal static class Messages
    {
        internal sealed class Set
        {
            public MethodInfo Awake, OnEnable, OnDisable, Start, Update, LateUpdate, OnDestroy, OnApplicationPause, OnApplicationQuit, OnApplicationFocus;
        }
        static readonly Dictionary<Type, Set> s_sets = new Dictionary<Type, Set>();
        static readonly Dictionary<(Type, string), MethodInfo[]> s_named = new Dictionary<(Type, string), MethodInfo[]>();
        const BindingFlags All = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        internal static Set Of(Type t)
        {
            if (s_sets.TryGetValue(t, out var s)) return s;
            s = new Set
            {
                Awake = Zero(t, "Awake"), OnEnable = Zero(t, "OnEnable"), OnDisable = Zero(t, "OnDisable"), Start = Zero(t, "Start"),
                Update = Zero(t, "Update"), LateUpdate = Zero(t, "LateUpdate"), OnDestroy = Zero(t, "OnDestroy"),
                OnApplicationQuit = Zero(t, "OnApplicationQuit"),
                OnApplicationPause = One(t, "OnApplicationPause"), OnApplicationFocus = One(t, "OnApplicationFocus"),
            };
            return s_sets[t] = s;
        }
        static MethodInfo Zero(Type t, string n) { foreach (var m in Named(t, n)) if (m.GetParameters().Length == 0) return m; return null; }
        static MethodInfo One(Type t, string n) { foreach (var m in Named(t, n)) if (m.GetParameters().Length == 1 && m.GetParameters()[0].ParameterType == typeof(bool)) return m; return null; }

        static MethodInfo[] Named(Type type, string n)
        {
            if (s_named.TryGetValue((type, n), out var r)) return r;
            var l = new List<MethodInfo>();
            for (var t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
                foreach (var m in t.GetMethods(All))
                    if (m.Name == n && !m.IsGenericMethodDefinition && m.GetParameters().Length <= 1) l.Add(m);
            return s_named[(type, n)] = l.ToArray();
        }

        // The method SendMessage/Invoke/StartCoroutine(string) would call: no parameter, or one that takes the value.
        internal static MethodInfo Find(Type t, string n, object value)
        {
            var ms = Named(t, n);
            foreach (var m in ms)
            {
                var ps = m.GetParameters();
                if (ps.Length == 1 && value != null && ps[0].ParameterType.IsInstanceOfType(value)) return m;
            }
            foreach (var m in ms) if (m.GetParameters().Length == 0) return m;
            if (value == null) foreach (var m in ms) if (!m.GetParameters()[0].ParameterType.IsValueType) return m;
            return null;
        }
    }
}
