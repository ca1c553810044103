// Stand-in for Unity's Application, Screen, SystemInfo, PlayerPrefs and Random (engine): host-set values, PlayerPrefs in a JSON file in the host's data folder, Random seeded by the host.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    /// <summary>
    /// Imitates Unity's platform classes with fixed device values and one host folder for every
    /// data path. PlayerPrefs live in memory and are read from and written to a JSON file there by
    /// Load and Save, and Random draws from System.Random.
    /// </summary>
    public enum RuntimePlatform
    {
        OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, LinuxEditor = 16, WebGLPlayer = 17,
        WSAPlayerX86 = 18, WSAPlayerX64 = 19, WSAPlayerARM = 20, PS4 = 25, XboxOne = 27, tvOS = 31, Switch = 32,
    }
    public enum NetworkReachability { NotReachable = 0, ReachableViaCarrierDataNetwork = 1, ReachableViaLocalAreaNetwork = 2 }
    public enum SystemLanguage
    {
        Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian, Faroese, Finnish, French, German, Greek, Hebrew,
        Hungarian, Icelandic, Indonesian, Italian, Japanese, Korean, Latvian, Lithuanian, Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian, Slovak,
        Slovenian, Spanish, Swedish, Thai, Turkish, Ukrainian, Vietnamese, ChineseSimplified, ChineseTraditional, Unknown,
    }

    public static class Application
    {
        public delegate void AdvertisingIdentifierCallback(string advertisingId, bool trackingEnabled, string errorMsg);
        static int s_targetFrameRate = -1;

        internal static void Reset() { s_targetFrameRate = -1; runInBackground = false; }

        [Obsolete] public static void LoadLevel(string name) { UnityHost.LoadScene(name, false); }
        [Obsolete] public static string loadedLevelName { get { return SceneManagement.SceneManager.GetActiveScene().name; } }
        public static bool isEditor { get { return false; } }
        public static bool isPlaying { get { return true; } }
        /// <summary>
        /// Always Android, whatever the host runs on, unlike Unity, which reports the platform
        /// actually running.
        /// </summary>
        public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
        public static string version { get { return "1.0"; } }
        public static string identifier { get { return "com.game.app"; } }
        [Obsolete] public static string bundleIdentifier { get { return identifier; } }
        public static SystemLanguage systemLanguage { get { return SystemLanguage.English; } }
        public static NetworkReachability internetReachability { get { return UnityHost.Reachability; } }
        public static int targetFrameRate { get { return s_targetFrameRate; } set { s_targetFrameRate = value; } }
        public static bool runInBackground { get; set; }
        /// <summary>
        /// All three paths give the same host folder, unlike Unity, where they are separate
        /// locations.
        /// </summary>
        public static string persistentDataPath { get { return UnityHost.DataFolder; } }
        public static string dataPath { get { return UnityHost.DataFolder; } }
        public static string temporaryCachePath { get { return UnityHost.DataFolder; } }
        /// <summary>
        /// Only prints the URL; Unity hands it to the system to open.
        /// </summary>
        public static void OpenURL(string url) { Console.Out.WriteLine("OpenURL: " + url); }
        /// <summary>
        /// Only sets a flag for the host to read; Unity ends the player.
        /// </summary>
        public static void Quit() { UnityHost.s_quitRequested = true; }
        public static bool RequestAdvertisingIdentifierAsync(AdvertisingIdentifierCallback delegateMethod)
        {
            PlayerLoop.s_nextFrame.Add(() => delegateMethod("", false, "not supported"));
            return false;
        }
    }

    public static class SleepTimeout { public const int NeverSleep = -1, SystemSetting = -2; }
    public enum ScreenOrientation { Unknown = 0, Portrait = 1, PortraitUpsideDown = 2, LandscapeLeft = 3, LandscapeRight = 4, AutoRotation = 5, Landscape = 3 }
    public enum DeviceOrientation { Unknown, Portrait, PortraitUpsideDown, LandscapeLeft, LandscapeRight, FaceUp, FaceDown }


    public static class Screen
    {
        public static int width { get; internal set; } = 1080;
        public static int height { get; internal set; } = 1920;
        public static float dpi { get; internal set; } = 400f;
        public static bool fullScreen { get; set; } = true;
        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
        public static ScreenOrientation orientation { get; set; } = ScreenOrientation.Portrait;
        /// <summary>
        /// Always the whole screen, unlike Unity, where the safe area can leave out notches and
        /// rounded corners.
        /// </summary>
        public static Rect safeArea { get { return new Rect(0, 0, width, height); } }
        public static void SetResolution(int w, int h, bool fullscreen) { width = w; height = h; fullScreen = fullscreen; }
        public static void SetResolution(int w, int h, bool fullscreen, int preferredRefreshRate) { SetResolution(w, h, fullscreen); }
    }


    public static class SystemInfo
    {
        public static string deviceModel { get { return "host"; } }
        public static string deviceUniqueIdentifier
        {
            get
            {
                var p = Path.Combine(UnityHost.DataFolder, "device-id.txt");
                if (File.Exists(p)) return File.ReadAllText(p).Trim();
                var id = Guid.NewGuid().ToString("N");
                Directory.CreateDirectory(UnityHost.DataFolder);
                File.WriteAllText(p, id);
                return id;
            }
        }
        public static Rendering.GraphicsDeviceType graphicsDeviceType { get { return Rendering.GraphicsDeviceType.OpenGLES3; } }
        public static int graphicsMemorySize { get { return 1024; } }
        public static int processorFrequency { get { return 2000; } }
        public static int systemMemorySize { get { return 4096; } }
        public static int supportedRenderTargetCount { get { return 8; } }
        public static string operatingSystem { get { return "Android OS 9 / API-28"; } }
        /// <summary>
        /// Every format counts as supported, unlike Unity, which checks the device.
        /// </summary>
        public static bool SupportsRenderTextureFormat(RenderTextureFormat format) { return true; }
    }

    public static class PlayerPrefs
    {
        static readonly Dictionary<string, object> s_values = new Dictionary<string, object>();
        static string FilePath { get { return Path.Combine(UnityHost.DataFolder, "playerprefs.json"); } }

        internal static void Load()
        {
            s_values.Clear();
            if (!File.Exists(FilePath)) return;
            using var doc = JsonDocument.Parse(File.ReadAllText(FilePath));
            foreach (var p in doc.RootElement.EnumerateObject())
            {
                var v = p.Value;
                string type = v.GetProperty("t").GetString();
                var val = v.GetProperty("v");
                s_values[p.Name] = type == "i" ? val.GetInt32() : type == "f" ? (object)val.GetSingle() : val.GetString();
            }
        }
        public static void Save()
        {
            Directory.CreateDirectory(UnityHost.DataFolder);
            using var ms = new MemoryStream();
            using (var w = new Utf8JsonWriter(ms, new JsonWriterOptions { Indented = true }))
            {
                w.WriteStartObject();
                foreach (var kv in s_values)
                {
                    w.WriteStartObject(kv.Key);
                    if (kv.Value is int i) { w.WriteString("t", "i"); w.WriteNumber("v", i); }
                    else if (kv.Value is float f) { w.WriteString("t", "f"); w.WriteNumber("v", f); }
                    else { w.WriteString("t", "s"); w.WriteString("v", (string)kv.Value); }
                    w.WriteEndObject();
                }
                w.WriteEndObject();
            }
            File.WriteAllBytes(FilePath, ms.ToArray());
        }
        public static void SetInt(string key, int value) { s_values[key] = value; }
        public static void SetFloat(string key, float value) { s_values[key] = value; }
        public static void SetString(string key, string value) { s_values[key] = value ?? ""; }
        public static int GetInt(string key) { return GetInt(key, 0); }
        public static int GetInt(string key, int defaultValue) { return s_values.TryGetValue(key, out var v) && v is int i ? i : defaultValue; }
        public static float GetFloat(string key) { return GetFloat(key, 0f); }
        public static float GetFloat(string key, float defaultValue) { return s_values.TryGetValue(key, out var v) && v is float f ? f : defaultValue; }
        public static string GetString(string key) { return GetString(key, ""); }
        public static string GetString(string key, string defaultValue) { return s_values.TryGetValue(key, out var v) && v is string s ? s : defaultValue; }
        public static bool HasKey(string key) { return s_values.ContainsKey(key); }
        public static void DeleteKey(string key) { s_values.Remove(key); }
        public static void DeleteAll() { s_values.Clear(); }
    }

    public static class Random
    {
        /// <summary>
        /// The sequences this gives for a seed differ from those of Unity's own generator.
        /// </summary>
        static System.Random s_rng = new System.Random(0);
        static int s_seed;
        public static void InitState(int seed) { s_seed = seed; s_rng = new System.Random(seed); }
        [Obsolete] public static int seed { get { return s_seed; } set { InitState(value); } }
        public static float value { get { return (float)s_rng.NextDouble(); } }
        public static int Range(int min, int max) { return max <= min ? min : s_rng.Next(min, max); }
        /// <summary>
        /// Never returns max, since NextDouble stays below 1, unlike Unity's float Range, which can
        /// return max.
        /// </summary>
        public static float Range(float min, float max) { return min + (max - min) * (float)s_rng.NextDouble(); }
        public static Vector2 insideUnitCircle
        {
            get { float a = Range(0f, Mathf.PI * 2f), r = Mathf.Sqrt(value); return new Vector2(Mathf.Cos(a) * r, Mathf.Sin(a) * r); }
        }
        public static Vector3 insideUnitSphere
        {
            get { Vector3 v; do v = new Vector3(Range(-1f, 1f), Range(-1f, 1f), Range(-1f, 1f)); while (v.sqrMagnitude > 1f); return v; }
        }
    }
}

namespace UnityEngine.Rendering
{
    public enum GraphicsDeviceType
    {
        Direct3D11 = 2, Null = 4, OpenGLES2 = 8, OpenGLES3 = 11, Metal = 16, OpenGLCore = 17, Direct3D12 = 18, Vulkan = 21,
    }

    public static class SplashScreen
    {
        /// <summary>
        /// Always finished, and the other members do nothing, unlike Unity's splash screen.
        /// </summary>
        public static bool isFinished { get { return true; } }
        public static void Begin() { }
        public static void Draw() { }
        public static void Stop(StopBehavior stopBehavior) { }
        public enum StopBehavior { StopImmediate = 0, FadeOut = 1 }
    }
}
