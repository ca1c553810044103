// Stand-in for Unity's ParticleSystem (engine): play state, modules whose setters write to the system, and a real particle array (emitted at the emission rate, aged with Time); nothing is drawn.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum ParticleSystemCurveMode { Constant = 0, Curve = 1, TwoCurves = 2, TwoConstants = 3 }
    public enum ParticleSystemGradientMode { Color = 0, Gradient = 1, TwoColors = 2, TwoGradients = 3, RandomColor = 4 }
    public enum ParticleSystemSimulationSpace { Local = 0, World = 1, Custom = 2 }
    public enum ParticleSystemStopBehavior { StopEmittingAndClear = 0, StopEmitting = 1 }
    public enum ParticleSystemRenderMode { Billboard = 0, Stretch = 1, HorizontalBillboard = 2, VerticalBillboard = 3, Mesh = 4, None = 5 }
    public enum ParticleSystemScalingMode { Hierarchy = 0, Local = 1, Shape = 2 }

    public sealed class ParticleSystemRenderer : Renderer
    {
        public ParticleSystemRenderMode renderMode { get; set; }
        public float lengthScale { get; set; } = 2f;
        public float velocityScale { get; set; }
        public float maxParticleSize { get; set; } = 0.5f;
        public float minParticleSize { get; set; }
        public Material trailMaterial { get; set; }
    }

    public sealed class ParticleSystem : Component
    {
        [Serializable]
        public struct MinMaxCurve
        {
            public ParticleSystemCurveMode mode { get; set; }
            public float constant { get; set; }
            public float constantMin { get; set; }
            public float constantMax { get; set; }
            public float curveMultiplier { get; set; }
            public AnimationCurve curve { get; set; }
            public AnimationCurve curveMin { get; set; }
            public AnimationCurve curveMax { get; set; }
            public MinMaxCurve(float constant) : this() { mode = ParticleSystemCurveMode.Constant; this.constant = constant; constantMax = constant; }
            public MinMaxCurve(float min, float max) : this() { mode = ParticleSystemCurveMode.TwoConstants; constantMin = min; constantMax = max; }
            public MinMaxCurve(float multiplier, AnimationCurve curve) : this() { mode = ParticleSystemCurveMode.Curve; curveMultiplier = multiplier; this.curve = curve; }
            public static implicit operator MinMaxCurve(float constant) { return new MinMaxCurve(constant); }
            public float Evaluate(float time) { return Evaluate(time, 1f); }
            public float Evaluate(float time, float lerpFactor)
            {
                switch (mode)
                {
                    case ParticleSystemCurveMode.TwoConstants: return Mathf.Lerp(constantMin, constantMax, lerpFactor);
                    case ParticleSystemCurveMode.Curve: return curve != null ? curve.Evaluate(time) * curveMultiplier : 0f;
                    case ParticleSystemCurveMode.TwoCurves: return Mathf.Lerp(curveMin != null ? curveMin.Evaluate(time) : 0f, curveMax != null ? curveMax.Evaluate(time) : 0f, lerpFactor) * curveMultiplier;
                    default: return constant;
                }
            }
        }

        [Serializable]
        public struct MinMaxGradient
        {
            public ParticleSystemGradientMode mode { get; set; }
            public Color color { get; set; }
            public Color colorMin { get; set; }
            public Color colorMax { get; set; }
            public Gradient gradient { get; set; }
            public Gradient gradientMin { get; set; }
            public Gradient gradientMax { get; set; }
            public MinMaxGradient(Color color) : this() { mode = ParticleSystemGradientMode.Color; this.color = color; colorMax = color; }
            public MinMaxGradient(Color min, Color max) : this() { mode = ParticleSystemGradientMode.TwoColors; colorMin = min; colorMax = max; }
            public MinMaxGradient(Gradient gradient) : this() { mode = ParticleSystemGradientMode.Gradient; this.gradient = gradient; }
            public MinMaxGradient(Gradient min, Gradient max) : this() { mode = ParticleSystemGradientMode.TwoGradients; gradientMin = min; gradientMax = max; }
            public static implicit operator MinMaxGradient(Color color) { return new MinMaxGradient(color); }
            public static implicit operator MinMaxGradient(Gradient gradient) { return new MinMaxGradient(gradient); }
            public Color Evaluate(float time) { return Evaluate(time, 1f); }
            public Color Evaluate(float time, float lerpFactor)
            {
                switch (mode)
                {
                    case ParticleSystemGradientMode.TwoColors: return Color.Lerp(colorMin, colorMax, lerpFactor);
                    case ParticleSystemGradientMode.Gradient:
                    case ParticleSystemGradientMode.RandomColor: return gradient != null ? gradient.Evaluate(time) : Color.white;
                    case ParticleSystemGradientMode.TwoGradients: return Color.Lerp(gradientMin != null ? gradientMin.Evaluate(time) : Color.white, gradientMax != null ? gradientMax.Evaluate(time) : Color.white, lerpFactor);
                    default: return color;
                }
            }
        }

        public struct Particle
        {
            public Vector3 position { get; set; }
            public Vector3 velocity { get; set; }
            public Vector3 angularVelocity3D { get; set; }
            public float rotation { get; set; }
            public Vector3 rotation3D { get; set; }
            public float angularVelocity { get; set; }
            public float startSize { get; set; }
            public Vector3 startSize3D { get; set; }
            public Color32 startColor { get; set; }
            public uint randomSeed { get; set; }
            public float startLifetime { get; set; }
            public float remainingLifetime { get; set; }
            [Obsolete] public float lifetime { get { return remainingLifetime; } set { remainingLifetime = value; } }
            [Obsolete] public Color32 color { get { return startColor; } set { startColor = value; } }
            [Obsolete] public float size { get { return startSize; } set { startSize = value; } }
            /// <summary>
            /// Both return the start values, whereas Unity applies the colour and size over
            /// lifetime modules.
            /// </summary>
            public Color32 GetCurrentColor(ParticleSystem system) { return startColor; }
            public float GetCurrentSize(ParticleSystem system) { return startSize; }
        }

        public struct MainModule
        {
            readonly ParticleSystem m_ps;
            internal MainModule(ParticleSystem ps) { m_ps = ps; }
            public float duration { get { return m_ps.m_duration; } set { m_ps.m_duration = value; } }
            public bool loop { get { return m_ps.m_loop; } set { m_ps.m_loop = value; } }
            public bool prewarm { get { return m_ps.m_prewarm; } set { m_ps.m_prewarm = value; } }
            public bool playOnAwake { get { return m_ps.m_playOnAwake; } set { m_ps.m_playOnAwake = value; } }
            public MinMaxCurve startDelay { get { return m_ps.m_startDelay; } set { m_ps.m_startDelay = value; } }
            public MinMaxCurve startLifetime { get { return m_ps.m_startLifetime; } set { m_ps.m_startLifetime = value; } }
            public MinMaxCurve startSpeed { get { return m_ps.m_startSpeed; } set { m_ps.m_startSpeed = value; } }
            public MinMaxCurve startSize { get { return m_ps.m_startSize; } set { m_ps.m_startSize = value; } }
            public MinMaxCurve startRotation { get { return m_ps.m_startRotation; } set { m_ps.m_startRotation = value; } }
            public MinMaxGradient startColor { get { return m_ps.m_startColor; } set { m_ps.m_startColor = value; } }
            public MinMaxCurve gravityModifier { get { return m_ps.m_gravity; } set { m_ps.m_gravity = value; } }
            public float simulationSpeed { get { return m_ps.m_simulationSpeed; } set { m_ps.m_simulationSpeed = value; } }
            public ParticleSystemSimulationSpace simulationSpace { get { return m_ps.m_space; } set { m_ps.m_space = value; } }
            public ParticleSystemScalingMode scalingMode { get { return m_ps.m_scaling; } set { m_ps.m_scaling = value; } }
            public bool useUnscaledTime { get { return m_ps.m_unscaled; } set { m_ps.m_unscaled = value; } }
            public int maxParticles { get { return m_ps.m_maxParticles; } set { m_ps.m_maxParticles = value; } }
        }

        public struct EmissionModule
        {
            readonly ParticleSystem m_ps;
            internal EmissionModule(ParticleSystem ps) { m_ps = ps; }
            public bool enabled { get { return m_ps.m_emissionEnabled; } set { m_ps.m_emissionEnabled = value; } }
            public MinMaxCurve rateOverTime { get { return m_ps.m_rate; } set { m_ps.m_rate = value; } }
            /// <summary>
            /// Only the constant is written, so in curve modes this setter changes nothing, whereas
            /// Unity's multiplier scales the curve.
            /// </summary>
            public float rateOverTimeMultiplier { get { return m_ps.m_rate.constant; } set { var r = m_ps.m_rate; r.constant = value; m_ps.m_rate = r; } }
            [Obsolete] public MinMaxCurve rate { get { return m_ps.m_rate; } set { m_ps.m_rate = value; } }
        }

        internal float m_duration = 5f, m_simulationSpeed = 1f;
        internal bool m_loop = true, m_prewarm, m_playOnAwake = true, m_unscaled, m_emissionEnabled = true;
        internal MinMaxCurve m_startDelay = 0f, m_startLifetime = 5f, m_startSpeed = 5f, m_startSize = 1f, m_startRotation = 0f, m_gravity = 0f, m_rate = 10f;
        internal MinMaxGradient m_startColor = Color.white;
        internal ParticleSystemSimulationSpace m_space;
        internal ParticleSystemScalingMode m_scaling = ParticleSystemScalingMode.Local;
        internal int m_maxParticles = 1000;
        List<Particle> m_particles = new List<Particle>();
        bool m_playing, m_paused, m_emitting;
        double m_last; float m_time, m_emitDebt;

        public MainModule main { get { return new MainModule(this); } }
        public EmissionModule emission { get { return new EmissionModule(this); } }
        [Obsolete] public int maxParticles { get { return m_maxParticles; } set { m_maxParticles = value; } }
        [Obsolete] public Color startColor { get { return m_startColor.color; } set { m_startColor = value; } }
        [Obsolete] public float startSize { get { return m_startSize.constant; } set { m_startSize = value; } }
        [Obsolete] public float startLifetime { get { return m_startLifetime.constant; } set { m_startLifetime = value; } }
        [Obsolete] public float startSpeed { get { return m_startSpeed.constant; } set { m_startSpeed = value; } }
        [Obsolete] public float duration { get { return m_duration; } }
        [Obsolete] public bool loop { get { return m_loop; } set { m_loop = value; } }
        [Obsolete] public float playbackSpeed { get { return m_simulationSpeed; } set { m_simulationSpeed = value; } }
        [Obsolete] public bool enableEmission { get { return m_emissionEnabled; } set { m_emissionEnabled = value; } }

        double Now { get { return m_unscaled ? Time.s_unscaled : Time.s_time; } }

        // Brings the particles up to the current time: ageing, death, emission while emitting.
        void Advance()
        {
            double now = Now;
            float dt = (float)(now - m_last) * m_simulationSpeed;
            m_last = now;
            if (!m_playing || m_paused || dt <= 0f) return;
            Step(dt);
        }
        void Step(float dt)
        {
            for (int i = m_particles.Count - 1; i >= 0; i--)
            {
                var p = m_particles[i];
                p.remainingLifetime -= dt;
                if (p.remainingLifetime <= 0f) { m_particles.RemoveAt(i); continue; }
                // Particles move by their velocity alone: gravityModifier is stored but never
                // applied here, unlike Unity.
                p.position += p.velocity * dt;
                m_particles[i] = p;
            }
            if (m_emitting && m_emissionEnabled)
            {
                // Emission starts at once, because startDelay is stored but never waited for,
                // unlike Unity, which waits that delay before emitting.
                float t0 = m_time;
                m_time += dt;
                float active = m_loop ? dt : Mathf.Max(0f, Mathf.Min(m_time, m_duration) - t0);
                m_emitDebt += m_rate.Evaluate(m_duration > 0 ? (m_time % m_duration) / m_duration : 0f, Random.value) * active;
                int n = (int)m_emitDebt; m_emitDebt -= n;
                if (n > 0) EmitNow(n);
                if (!m_loop && m_time >= m_duration) m_emitting = false;
            }
            if (!m_emitting && m_particles.Count == 0) m_playing = false;
        }
        void EmitNow(int count)
        {
            for (int i = 0; i < count && m_particles.Count < m_maxParticles; i++)
            {
                // Start values in curve mode are always read at time 0, whereas Unity reads them
                // at the system's normalised time.
                float life = m_startLifetime.Evaluate(0f, Random.value);
                // Directions are random over a sphere, whereas Unity takes them from the shape
                // module.
                m_particles.Add(new Particle
                {
                    position = m_space == ParticleSystemSimulationSpace.World ? transform.position : Vector3.zero,
                    velocity = Random.insideUnitSphere.normalized * m_startSpeed.Evaluate(0f, Random.value),
                    startSize = m_startSize.Evaluate(0f, Random.value),
                    startColor = m_startColor.Evaluate(Random.value, Random.value),
                    rotation = m_startRotation.Evaluate(0f, Random.value),
                    startLifetime = life, remainingLifetime = life,
                    randomSeed = (uint)Random.Range(0, int.MaxValue),
                });
            }
        }

        IEnumerable<ParticleSystem> Systems(bool withChildren)
        {
            if (!withChildren) return new[] { this };
            return GetComponentsInChildren<ParticleSystem>(true);
        }
        public void Play() { Play(true); }
        public void Play(bool withChildren)
        {
            foreach (var ps in Systems(withChildren))
            {
                ps.Advance();
                if (ps.m_paused) { ps.m_paused = false; ps.m_last = ps.Now; continue; }
                if (ps.m_playing && ps.m_emitting) continue;
                // prewarm is ignored here, whereas Unity simulates one full cycle before a
                // looping, prewarmed system starts.
                ps.m_playing = true; ps.m_emitting = true; ps.m_time = 0f; ps.m_emitDebt = 0f; ps.m_last = ps.Now;
            }
        }
        public void Stop() { Stop(true, ParticleSystemStopBehavior.StopEmitting); }
        public void Stop(bool withChildren) { Stop(withChildren, ParticleSystemStopBehavior.StopEmitting); }
        public void Stop(bool withChildren, ParticleSystemStopBehavior stopBehavior)
        {
            foreach (var ps in Systems(withChildren))
            {
                ps.Advance();
                ps.m_emitting = false; ps.m_paused = false;
                if (stopBehavior == ParticleSystemStopBehavior.StopEmittingAndClear) ps.m_particles.Clear();
                if (ps.m_particles.Count == 0) ps.m_playing = false;
            }
        }
        public void Pause() { Pause(true); }
        public void Pause(bool withChildren) { foreach (var ps in Systems(withChildren)) { ps.Advance(); if (ps.m_playing) ps.m_paused = true; } }
        public void Clear() { Clear(true); }
        public void Clear(bool withChildren) { foreach (var ps in Systems(withChildren)) ps.m_particles.Clear(); }
        public void Simulate(float t) { Simulate(t, true, true); }
        public void Simulate(float t, bool withChildren) { Simulate(t, withChildren, true); }
        public void Simulate(float t, bool withChildren, bool restart)
        {
            foreach (var ps in Systems(withChildren))
            {
                if (restart) { ps.m_particles.Clear(); ps.m_time = 0f; ps.m_emitDebt = 0f; }
                ps.m_playing = true; ps.m_emitting = true; ps.m_paused = false;
                ps.Step(t);
                ps.m_paused = true; ps.m_last = ps.Now;
            }
        }
        public void Emit(int count) { Advance(); EmitNow(count); if (m_particles.Count > 0 && !m_playing) { m_playing = true; m_last = Now; } }
        public bool isPlaying { get { Advance(); return m_playing && !m_paused; } }
        public bool isPaused { get { return m_paused; } }
        public bool isStopped { get { Advance(); return !m_playing && !m_paused; } }
        public bool isEmitting { get { Advance(); return m_emitting && !m_paused; } }
        public bool IsAlive() { return IsAlive(true); }
        public bool IsAlive(bool withChildren) { foreach (var ps in Systems(withChildren)) { ps.Advance(); if (ps.m_emitting || ps.m_particles.Count > 0) return true; } return false; }
        public int particleCount { get { Advance(); return m_particles.Count; } }
        public float time { get { Advance(); return m_loop && m_duration > 0 ? m_time % m_duration : Mathf.Min(m_time, m_duration); } set { m_time = value; } }
        /// <summary>
        /// Stored only: particles draw from UnityEngine.Random, so setting a seed gives no
        /// repeatable run, unlike Unity.
        /// </summary>
        public uint randomSeed { get; set; }
        public bool useAutoRandomSeed { get; set; } = true;
        public int GetParticles(Particle[] particles)
        {
            Advance();
            int n = Math.Min(particles.Length, m_particles.Count);
            m_particles.CopyTo(0, particles, 0, n);
            return n;
        }
        public void SetParticles(Particle[] particles) { SetParticles(particles, particles.Length); }
        public void SetParticles(Particle[] particles, int size)
        {
            Advance();
            m_particles = new List<Particle>();
            for (int i = 0; i < size && i < particles.Length; i++) if (particles[i].remainingLifetime > 0f) m_particles.Add(particles[i]);
            if (m_particles.Count > 0 && !m_playing) { m_playing = true; m_last = Now; }
        }
    }
}
