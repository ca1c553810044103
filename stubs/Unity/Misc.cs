// Stand-in for Unity's physics, layers, Resources, WWW, Android bridge and IMGUI (engine): nothing is hit, text assets come from files under UnityHost.ResourcesRoot, everything else is a blank placeholder.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public class Collider : Component
    {
        internal bool m_enabled = true;
        public bool enabled { get { return m_enabled; } set { m_enabled = value; } }
        public bool isTrigger { get; set; }
        /// <summary>
        /// Gives a zero-size box at the transform's position, whereas Unity's bounds is the
        /// world-space box around the collider's shape.
        /// </summary>
        public Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }
        /// <summary>
        /// Never hits in this stub, whereas Unity tests the ray against this collider's shape.
        /// </summary>
        public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance) { hitInfo = default; return false; }
    }

    public static class Physics
    {
        public const int DefaultRaycastLayers = -5, AllLayers = -1, IgnoreRaycastLayer = 4;
        /// <summary>
        /// Every Physics.Raycast overload here returns false with a default hit, whereas Unity
        /// casts against the scene's colliders.
        /// </summary>
        public static bool Raycast(Ray ray) { return false; }
        public static bool Raycast(Ray ray, float maxDistance) { return false; }
        public static bool Raycast(Ray ray, float maxDistance, int layerMask) { return false; }
        public static bool Raycast(Ray ray, out RaycastHit hitInfo) { hitInfo = default; return false; }
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance) { hitInfo = default; return false; }
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask) { hitInfo = default; return false; }
        public static bool Raycast(Vector3 origin, Vector3 direction) { return false; }
        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance) { return false; }
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance) { hitInfo = default; return false; }
    }

    public struct LayerMask
    {
        // Unity's built-in layers; any other name gets the next free user layer (8..31), as the project's layer settings would define it.
        static readonly List<string> s_names = new List<string> { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "" };
        int m_Mask;
        public int value { get { return m_Mask; } set { m_Mask = value; } }
        public static implicit operator int(LayerMask mask) { return mask.m_Mask; }
        public static implicit operator LayerMask(int intVal) { return new LayerMask { m_Mask = intVal }; }
        /// <summary>
        /// Unity returns -1 for a name that the layer settings do not define; this stub instead
        /// appends any new name, so the numbers 8..31 depend on the order of first lookups.
        /// </summary>
        public static int NameToLayer(string layerName)
        {
            if (string.IsNullOrEmpty(layerName)) return -1;
            int i = s_names.IndexOf(layerName);
            if (i >= 0) return i;
            if (s_names.Count >= 32) return -1;
            s_names.Add(layerName);
            return s_names.Count - 1;
        }
        public static string LayerToName(int layer) { return layer >= 0 && layer < s_names.Count ? s_names[layer] : ""; }
        public static int GetMask(params string[] layerNames)
        {
            int m = 0; foreach (var n in layerNames) { int l = NameToLayer(n); if (l >= 0) m |= 1 << l; }
            return m;
        }
    }

    public abstract class ScriptableObject : Object
    {
        public static ScriptableObject CreateInstance(Type type) { var o = (ScriptableObject)Activator.CreateInstance(type, true); return o; }
        public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }
    }

    public static class Resources
    {
        static readonly string[] s_ext = { ".json", ".txt", ".csv", ".bytes", ".xml", "" };
        static string TextFile(string path)
        {
            foreach (var e in s_ext)
            {
                var p = Path.Combine(UnityHost.ResourcesRoot, path + e);
                if (File.Exists(p)) return p;
            }
            return null;
        }
        public static Object Load(string path) { return Load(path, typeof(Object)); }
        public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }
        public static Object Load(string path, Type systemTypeInstance)
        {
            var f = TextFile(path);
            if (systemTypeInstance.IsAssignableFrom(typeof(TextAsset)))
            {
                if (f != null) return new TextAsset(File.ReadAllBytes(f)) { name = Path.GetFileName(path) };
                if (systemTypeInstance == typeof(TextAsset)) return null;
            }
            // Where no text file matches, this stub returns a new blank placeholder (a GameObject
            // when Object is asked for), whereas Unity returns null for a missing asset.
            return Placeholder(systemTypeInstance == typeof(Object) ? typeof(GameObject) : systemTypeInstance, Path.GetFileName(path));
        }
        internal static Object Placeholder(Type type, string name)
        {
            if (type == typeof(GameObject)) return new GameObject(name, true);
            if (type.IsAbstract || type.IsInterface) return null;
            if (typeof(Component).IsAssignableFrom(type)) return type == typeof(Transform) ? new GameObject(name, true).transform : new GameObject(name, true).AddComponent(type);
            try { var o = (Object)Activator.CreateInstance(type, true); o.name = name; return o; }
            catch { return null; }
        }
        /// <summary>
        /// Always empty here, whereas Unity returns every asset found under the path.
        /// </summary>
        public static T[] LoadAll<T>(string path) where T : Object { return new T[0]; }
        public static Object[] LoadAll(string path) { return new Object[0]; }
        public static Object[] LoadAll(string path, Type systemTypeInstance) { return new Object[0]; }
        public static void UnloadAsset(Object assetToUnload) { }
        public static AsyncOperation UnloadUnusedAssets() { var op = new AsyncOperation(); op.Finish(); return op; }
    }

    public class WWW : IDisposable
    {
        public static string EscapeURL(string s) { return Uri.EscapeDataString(s ?? "").Replace("%20", "+"); }
        public static string EscapeURL(string s, System.Text.Encoding e) { return EscapeURL(s); }
        public static string UnEscapeURL(string s) { return Uri.UnescapeDataString((s ?? "").Replace("+", " ")); }
        public static string UnEscapeURL(string s, System.Text.Encoding e) { return UnEscapeURL(s); }
        public void Dispose() { }
    }

    public class AndroidJavaObject : IDisposable
    {
        static readonly HashSet<string> s_logged = new HashSet<string>();
        protected readonly string m_className;
        public AndroidJavaObject(string className, params object[] args) { m_className = className; Note(className); }
        internal static void Note(string what) { if (s_logged.Add(what)) Debug.Log("AndroidJavaObject: no Java on this machine (" + what + ")"); }
        public void Call(string methodName, params object[] args) { Note(m_className + "." + methodName); }
        public T Call<T>(string methodName, params object[] args) { Note(m_className + "." + methodName); return default; }
        public void CallStatic(string methodName, params object[] args) { Note(m_className + "." + methodName); }
        public T CallStatic<T>(string methodName, params object[] args) { Note(m_className + "." + methodName); return default; }
        public T Get<T>(string fieldName) { Note(m_className + "." + fieldName); return default; }
        public void Set<T>(string fieldName, T val) { }
        public T GetStatic<T>(string fieldName) { Note(m_className + "." + fieldName); return default; }
        public void SetStatic<T>(string fieldName, T val) { }
        public void Dispose() { }
    }
    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }


    public sealed class GUILayoutOption { internal GUILayoutOption() { } }

    public static class GUI
    {
        public static Color color { get; set; } = Color.white;
        public static Color backgroundColor { get; set; } = Color.white;
        public static Color contentColor { get; set; } = Color.white;
        public static bool enabled { get; set; } = true;
        public static int depth { get; set; }
        public static void Label(Rect position, string text) { }
        public static void Box(Rect position, string text) { }
        /// <summary>
        /// Nothing is drawn and no click is ever reported, unlike Unity's IMGUI.
        /// </summary>
        public static bool Button(Rect position, string text) { return false; }
        public static string TextField(Rect position, string text) { return text; }
        public static bool Toggle(Rect position, bool value, string text) { return value; }
        public static float HorizontalSlider(Rect position, float value, float leftValue, float rightValue) { return value; }
        public static void DrawTexture(Rect position, Texture image) { }
    }
    public static class GUILayout
    {
        public static GUILayoutOption Width(float width) { return new GUILayoutOption(); }
        public static GUILayoutOption Height(float height) { return new GUILayoutOption(); }
        public static void Label(string text, params GUILayoutOption[] options) { }
        public static bool Button(string text, params GUILayoutOption[] options) { return false; }
        public static string TextField(string text, params GUILayoutOption[] options) { return text; }
        public static bool Toggle(bool value, string text, params GUILayoutOption[] options) { return value; }
        public static float HorizontalSlider(float value, float leftValue, float rightValue, params GUILayoutOption[] options) { return value; }
        public static void Space(float pixels) { }
        public static void FlexibleSpace() { }
        public static void BeginVertical(params GUILayoutOption[] options) { }
        public static void EndVertical() { }
        public static void BeginHorizontal(params GUILayoutOption[] options) { }
        public static void EndHorizontal() { }
        public static void BeginArea(Rect screenRect) { }
        public static void EndArea() { }
        public static Vector2 BeginScrollView(Vector2 scrollPosition, params GUILayoutOption[] options) { return scrollPosition; }
        public static void EndScrollView() { }
    }


}
