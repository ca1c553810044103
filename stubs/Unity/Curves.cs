// Stand-in for Unity's Gradient and AnimationCurve (engine): real evaluation (gradient key blending, Hermite curves between keyframes).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum GradientMode { Blend = 0, Fixed = 1 }
    public enum WrapMode { Once = 1, Loop = 2, PingPong = 4, Default = 0, ClampForever = 8, Clamp = 1 }

    [Serializable]
    public struct GradientColorKey
    {
        public Color color; public float time;
        public GradientColorKey(Color col, float time) { color = col; this.time = time; }
    }
    [Serializable]
    public struct GradientAlphaKey
    {
        public float alpha; public float time;
        public GradientAlphaKey(float alpha, float time) { this.alpha = alpha; this.time = time; }
    }

    [Serializable]
    public class Gradient
    {
        [SerializeField] GradientColorKey[] m_colorKeys = { new GradientColorKey(Color.white, 0f), new GradientColorKey(Color.white, 1f) };
        [SerializeField] GradientAlphaKey[] m_alphaKeys = { new GradientAlphaKey(1f, 0f), new GradientAlphaKey(1f, 1f) };
        [SerializeField] GradientMode m_mode;
        public GradientMode mode { get { return m_mode; } set { m_mode = value; } }
        public GradientColorKey[] colorKeys { get { return (GradientColorKey[])m_colorKeys.Clone(); } set { m_colorKeys = Sorted(value, k => k.time); } }
        public GradientAlphaKey[] alphaKeys { get { return (GradientAlphaKey[])m_alphaKeys.Clone(); } set { m_alphaKeys = Sorted(value, k => k.time); } }
        public void SetKeys(GradientColorKey[] colorKeys, GradientAlphaKey[] alphaKeys) { this.colorKeys = colorKeys; this.alphaKeys = alphaKeys; }
        static T[] Sorted<T>(T[] keys, Func<T, float> time)
        {
            var l = new List<T>(keys ?? new T[0]);
            if (l.Count > 8) l.RemoveRange(8, l.Count - 8);
            l.Sort((a, b) => time(a).CompareTo(time(b)));
            return l.ToArray();
        }
        public Color Evaluate(float time)
        {
            time = Mathf.Clamp01(time);
            Color c = Color.white;
            if (m_colorKeys.Length > 0)
            {
                int i = 0;
                while (i < m_colorKeys.Length && m_colorKeys[i].time < time) i++;
                if (i == 0) c = m_colorKeys[0].color;
                else if (i == m_colorKeys.Length) c = m_colorKeys[i - 1].color;
                else if (mode == GradientMode.Fixed) c = m_colorKeys[i].color;
                else
                {
                    var a = m_colorKeys[i - 1]; var b = m_colorKeys[i];
                    c = Color.LerpUnclamped(a.color, b.color, b.time > a.time ? (time - a.time) / (b.time - a.time) : 0f);
                }
            }
            float alpha = 1f;
            if (m_alphaKeys.Length > 0)
            {
                int i = 0;
                while (i < m_alphaKeys.Length && m_alphaKeys[i].time < time) i++;
                if (i == 0) alpha = m_alphaKeys[0].alpha;
                else if (i == m_alphaKeys.Length) alpha = m_alphaKeys[i - 1].alpha;
                else if (mode == GradientMode.Fixed) alpha = m_alphaKeys[i].alpha;
                else
                {
                    var a = m_alphaKeys[i - 1]; var b = m_alphaKeys[i];
                    alpha = Mathf.LerpUnclamped(a.alpha, b.alpha, b.time > a.time ? (time - a.time) / (b.time - a.time) : 0f);
                }
            }
            c.a = alpha;
            return c;
        }
    }

    [Serializable]
    public struct Keyframe
    {
        public float time, value, inTangent, outTangent;
        public Keyframe(float time, float value) { this.time = time; this.value = value; inTangent = outTangent = 0f; }
        public Keyframe(float time, float value, float inTangent, float outTangent) { this.time = time; this.value = value; this.inTangent = inTangent; this.outTangent = outTangent; }
    }

    [Serializable]
    public class AnimationCurve
    {
        [SerializeField] Keyframe[] m_keys;
        public AnimationCurve() { m_keys = new Keyframe[0]; }
        public AnimationCurve(params Keyframe[] keys) { this.keys = keys; }
        public Keyframe[] keys { get { return (Keyframe[])m_keys.Clone(); } set { m_keys = (Keyframe[])(value ?? new Keyframe[0]).Clone(); Array.Sort(m_keys, (a, b) => a.time.CompareTo(b.time)); } }
        public Keyframe this[int index] { get { return m_keys[index]; } }
        public int length { get { return m_keys.Length; } }
        [SerializeField] WrapMode m_preWrap = WrapMode.ClampForever, m_postWrap = WrapMode.ClampForever;
        public WrapMode preWrapMode { get { return m_preWrap; } set { m_preWrap = value; } }
        public WrapMode postWrapMode { get { return m_postWrap; } set { m_postWrap = value; } }
        public int AddKey(float time, float value) { return AddKey(new Keyframe(time, value)); }
        public int AddKey(Keyframe key)
        {
            foreach (var k in m_keys) if (k.time == key.time) return -1;
            var l = new List<Keyframe>(m_keys) { key };
            l.Sort((a, b) => a.time.CompareTo(b.time));
            m_keys = l.ToArray();
            return l.IndexOf(key);
        }
        public void RemoveKey(int index) { var l = new List<Keyframe>(m_keys); l.RemoveAt(index); m_keys = l.ToArray(); }
        public int MoveKey(int index, Keyframe key) { RemoveKey(index); return AddKey(key); }

        public float Evaluate(float time)
        {
            int n = m_keys.Length;
            if (n == 0) return 0f;
            if (n == 1) return m_keys[0].value;
            float t0 = m_keys[0].time, t1 = m_keys[n - 1].time, len = t1 - t0;
            if (time < t0) time = Wrap(time, t0, len, preWrapMode);
            else if (time > t1) time = Wrap(time, t0, len, postWrapMode);
            if (time <= t0) return m_keys[0].value;
            if (time >= t1) return m_keys[n - 1].value;
            int i = 1;
            while (m_keys[i].time < time) i++;
            var a = m_keys[i - 1]; var b = m_keys[i];
            float dt = b.time - a.time;
            if (dt <= 0f) return b.value;
            if (float.IsInfinity(a.outTangent) || float.IsInfinity(b.inTangent)) return a.value;
            float t = (time - a.time) / dt, t2 = t * t, t3 = t2 * t;
            return (2f * t3 - 3f * t2 + 1f) * a.value + (t3 - 2f * t2 + t) * dt * a.outTangent + (-2f * t3 + 3f * t2) * b.value + (t3 - t2) * dt * b.inTangent;
        }
        static float Wrap(float time, float t0, float len, WrapMode mode)
        {
            if (len <= 0f) return time;
            if (mode == WrapMode.Loop) return t0 + Mathf.Repeat(time - t0, len);
            if (mode == WrapMode.PingPong) return t0 + Mathf.PingPong(time - t0, len);
            return time;
        }

        public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
        {
            float s = timeEnd == timeStart ? 0f : (valueEnd - valueStart) / (timeEnd - timeStart);
            return new AnimationCurve(new Keyframe(timeStart, valueStart, 0f, s), new Keyframe(timeEnd, valueEnd, s, 0f));
        }
        public static AnimationCurve EaseInOut(float timeStart, float valueStart, float timeEnd, float valueEnd)
        {
            return new AnimationCurve(new Keyframe(timeStart, valueStart, 0f, 0f), new Keyframe(timeEnd, valueEnd, 0f, 0f));
        }
        public static AnimationCurve Constant(float timeStart, float timeEnd, float value)
        {
            return new AnimationCurve(new Keyframe(timeStart, value, 0f, 0f), new Keyframe(timeEnd, value, 0f, 0f));
        }
    }
}
