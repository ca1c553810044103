// Stand-in for Unity's Time (engine): driven by the host's fixed frame step (UnityHost.Frame), not the wall clock.
namespace UnityEngine
{
    public static class Time
    {
        internal static double s_time, s_unscaled, s_levelLoadTime;
        static int s_frame;
        static float s_dt, s_udt, s_scale = 1f;

        internal static void Reset() { s_time = s_unscaled = s_levelLoadTime = 0; s_frame = 0; s_dt = s_udt = 0f; s_scale = 1f; fixedDeltaTime = 0.02f; }
        internal static void BeginFrame(float dt) { s_frame++; s_udt = dt; s_dt = dt * s_scale; }
        internal static void EndFrame() { s_time += s_dt; s_unscaled += s_udt; }

        public static float time { get { return (float)s_time; } }
        /// <summary>
        /// Gives the frame step even inside FixedUpdate, unlike Unity, which gives fixedDeltaTime
        /// there.
        /// </summary>
        public static float deltaTime { get { return s_dt; } }
        public static float unscaledTime { get { return (float)s_unscaled; } }
        public static float unscaledDeltaTime { get { return s_udt; } }
        public static float realtimeSinceStartup { get { return (float)s_unscaled; } }
        public static float timeSinceLevelLoad { get { return (float)(s_time - s_levelLoadTime); } }
        public static int frameCount { get { return s_frame; } }
        public static float timeScale { get { return s_scale; } set { s_scale = value; } }
        public static float fixedDeltaTime = 0.02f;
    }
}
