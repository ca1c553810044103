// Stand-in for Unity's legacy Animation and the Animator (engine): states and parameters are kept; with no real clips a played clip has length 0 and ends on the next frame.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum PlayMode { StopSameLayer = 0, StopAll = 4 }

    public sealed class AnimationClip : Object
    {
        public AnimationClip() { }
        public float length { get; set; }
        public float frameRate { get; set; } = 60f;
        public WrapMode wrapMode { get; set; }
        public bool legacy { get; set; } = true;
        /// <summary>
        /// The body is empty here, so the object is never posed; Unity's SampleAnimation poses the
        /// GameObject at that time of the clip.
        /// </summary>
        public void SampleAnimation(GameObject go, float time) { }
    }

    public class TrackedReference { }

    public sealed class AnimationState : TrackedReference
    {
        internal Animation m_owner;
        internal bool m_playing;
        internal double m_start;
        internal int m_startFrame;
        float m_time;
        public string name { get; set; }
        public AnimationClip clip { get; internal set; }
        public bool enabled { get { return m_playing; } set { if (value && !m_playing) Start(); m_playing = value; } }
        public float weight { get; set; } = 1f;
        public float speed { get; set; } = 1f;
        public WrapMode wrapMode { get; set; }
        public int layer { get; set; }
        public float length { get { return clip != null ? clip.length : 0f; } }
        public float time
        {
            get { return m_playing ? m_time + (float)(Time.s_time - m_start) * speed : m_time; }
            set { m_time = value; m_start = Time.s_time; }
        }
        public float normalizedTime { get { return length > 0f ? time / length : 0f; } set { time = value * length; } }
        internal void Start() { m_playing = true; m_time = speed < 0 ? length : 0f; m_start = Time.s_time; m_startFrame = Time.frameCount; }
        internal bool Running
        {
            get
            {
                if (!m_playing) return false;
                var wm = wrapMode == WrapMode.Default ? m_owner.wrapMode : wrapMode;
                if (wm == WrapMode.Loop || wm == WrapMode.PingPong || wm == WrapMode.ClampForever) return true;
                if (length <= 0f) return Time.frameCount <= m_startFrame;
                float t = time;
                return speed >= 0 ? t < length : t > 0f;
            }
        }
    }

    public sealed class Animation : Behaviour, IEnumerable
    {
        readonly List<AnimationState> m_states = new List<AnimationState>();
        public AnimationClip clip { get; set; }
        public bool playAutomatically { get; set; } = true;
        public WrapMode wrapMode { get; set; }
        public bool animatePhysics { get; set; }
        public AnimationCullingType cullingType { get; set; }

        AnimationState State(string name, bool create)
        {
            foreach (var s in m_states) if (s.name == name) return s;
            if (!create) return null;
            var c = clip != null && clip.name == name ? clip : new AnimationClip { name = name };
            var st = new AnimationState { m_owner = this, name = name, clip = c };
            m_states.Add(st);
            return st;
        }
        /// <summary>
        /// A name with no state here creates and keeps a new state with an empty clip, where
        /// Unity's indexer returns null for a missing name.
        /// </summary>
        public AnimationState this[string name] { get { return State(name, true); } }
        public bool isPlaying { get { foreach (var s in m_states) if (s.Running) return true; return false; } }
        public bool IsPlaying(string name) { var s = State(name, false); return s != null && s.Running; }
        public bool Play() { return clip != null && Play(clip.name); }
        public bool Play(PlayMode mode) { return Play(); }
        public bool Play(string animation) { return Play(animation, PlayMode.StopSameLayer); }
        /// <summary>
        /// The mode and layers are ignored and every other state stops; a name that was never added
        /// still plays and gives true. Unity stops only states on the same layer under
        /// StopSameLayer, and returns false for a missing animation.
        /// </summary>
        public bool Play(string animation, PlayMode mode)
        {
            if (string.IsNullOrEmpty(animation)) return false;
            var st = State(animation, true);
            foreach (var s in m_states) if (s != st) s.m_playing = false;
            st.Start();
            return true;
        }
        /// <summary>
        /// No fade happens: the clip starts at once and fadeLength is ignored, where Unity blends
        /// weights over fadeLength seconds.
        /// </summary>
        public void CrossFade(string animation) { Play(animation); }
        public void CrossFade(string animation, float fadeLength) { Play(animation); }
        public void CrossFade(string animation, float fadeLength, PlayMode mode) { Play(animation); }
        public void Stop() { foreach (var s in m_states) { s.m_playing = false; s.time = 0f; } }
        public void Stop(string name) { var s = State(name, false); if (s != null) { s.m_playing = false; s.time = 0f; } }
        public void Rewind() { foreach (var s in m_states) s.time = 0f; }
        public void Rewind(string name) { var s = State(name, false); if (s != null) s.time = 0f; }
        /// <summary>
        /// This does nothing here, while Unity applies the current animation states to the object.
        /// </summary>
        public void Sample() { }
        public AnimationClip GetClip(string name) { var s = State(name, false); return s?.clip; }
        public void AddClip(AnimationClip c, string newName) { var s = State(newName, true); s.clip = c; }
        public void RemoveClip(string clipName) { m_states.RemoveAll(s => s.name == clipName); }
        public int GetClipCount() { return m_states.Count; }
        public IEnumerator GetEnumerator() { return m_states.ToArray().GetEnumerator(); }
    }
    public enum AnimationCullingType { AlwaysAnimate = 0, BasedOnRenderers = 1 }

    public enum AnimatorCullingMode { AlwaysAnimate = 0, CullUpdateTransforms = 1, CullCompletely = 2 }
    public class RuntimeAnimatorController : Object { }

    public sealed class Animator : Behaviour
    {
        readonly Dictionary<int, object> m_params = new Dictionary<int, object>();
        readonly HashSet<int> m_triggers = new HashSet<int>();
        public float speed { get; set; } = 1f;
        public RuntimeAnimatorController runtimeAnimatorController { get; set; }
        public bool applyRootMotion { get; set; }
        public AnimatorCullingMode cullingMode { get; set; }
        public string currentState { get; private set; }
        public static int StringToHash(string name) { unchecked { int h = 17; foreach (var c in name) h = h * 31 + c; return h; } }
        public void SetTrigger(string name) { SetTrigger(StringToHash(name)); }
        /// <summary>
        /// Triggers are only stored here; no transitions run, so nothing clears a trigger, where
        /// Unity resets it once a transition uses it.
        /// </summary>
        public void SetTrigger(int id) { m_triggers.Add(id); }
        public void ResetTrigger(string name) { ResetTrigger(StringToHash(name)); }
        public void ResetTrigger(int id) { m_triggers.Remove(id); }
        public void SetBool(string name, bool value) { m_params[StringToHash(name)] = value; }
        public void SetBool(int id, bool value) { m_params[id] = value; }
        public bool GetBool(string name) { return GetBool(StringToHash(name)); }
        /// <summary>
        /// A missing id silently gives false, 0 or 0f in these getters, where Unity also logs a
        /// warning that the parameter does not exist.
        /// </summary>
        public bool GetBool(int id) { return m_params.TryGetValue(id, out var v) && v is bool b && b; }
        public void SetInteger(string name, int value) { m_params[StringToHash(name)] = value; }
        public void SetInteger(int id, int value) { m_params[id] = value; }
        public int GetInteger(string name) { return GetInteger(StringToHash(name)); }
        public int GetInteger(int id) { return m_params.TryGetValue(id, out var v) && v is int i ? i : 0; }
        public void SetFloat(string name, float value) { m_params[StringToHash(name)] = value; }
        public void SetFloat(int id, float value) { m_params[id] = value; }
        public float GetFloat(string name) { return GetFloat(StringToHash(name)); }
        public float GetFloat(int id) { return m_params.TryGetValue(id, out var v) && v is float f ? f : 0f; }
        /// <summary>
        /// No state machine runs: Play only records the name in currentState, which Unity's
        /// Animator lacks. A hash is stored as its decimal text, and layer and normalizedTime are
        /// ignored.
        /// </summary>
        public void Play(string stateName) { currentState = stateName; }
        public void Play(string stateName, int layer) { currentState = stateName; }
        public void Play(string stateName, int layer, float normalizedTime) { currentState = stateName; }
        public void Play(int stateNameHash, int layer = -1, float normalizedTime = float.NegativeInfinity) { currentState = stateNameHash.ToString(); }
    }
}
