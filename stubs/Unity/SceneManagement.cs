// Stand-in for Unity's UnityEngine.SceneManagement (engine): scenes are declared by the host (UnityHost.DeclareScene), not read from files.
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single = 0, Additive = 1 }

    internal sealed class SceneData
    {
        internal string name; internal bool isLoaded; internal int handle;
    }

    public struct Scene
    {
        internal readonly SceneData m_data;
        internal Scene(SceneData d) { m_data = d; }
        public string name { get { return m_data?.name; } }
        public bool isLoaded { get { return m_data != null && m_data.isLoaded; } }
        public int handle { get { return m_data?.handle ?? 0; } }
        /// <summary>
        /// Always -1 in this stub, unlike Unity, which gives the scene's index in the build
        /// settings, or -1 only for a scene not in them.
        /// </summary>
        public int buildIndex { get { return -1; } }
        /// <summary>
        /// Built from the name under a fixed folder in this stub, unlike Unity, which gives the
        /// scene asset's real path.
        /// </summary>
        public string path { get { return m_data == null ? "" : "Assets/Scenes/" + m_data.name + ".unity"; } }
        public int rootCount { get { return GetRootGameObjects().Length; } }
        public bool IsValid() { return m_data != null; }
        public GameObject[] GetRootGameObjects()
        {
            var l = new List<GameObject>();
            if (m_data != null) foreach (var go in PlayerLoop.Roots()) if (go.m_scene == m_data) l.Add(go);
            return l.ToArray();
        }
        public static bool operator ==(Scene a, Scene b) { return a.m_data == b.m_data; }
        public static bool operator !=(Scene a, Scene b) { return a.m_data != b.m_data; }
        public override bool Equals(object o) { return o is Scene s && s == this; }
        public override int GetHashCode() { return m_data?.handle ?? 0; }
    }

    public static class SceneManager
    {
        static readonly List<SceneData> s_scenes = new List<SceneData>();
        static int s_handles;
        internal static SceneData DontDestroyScene = new SceneData { name = "DontDestroyOnLoad", isLoaded = true, handle = -1 };
        internal static SceneData ActiveSceneData;
        internal static SceneData s_building;
        internal static SceneData CurrentNewScene { get { return s_building ?? ActiveSceneData; } }

        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;
        public static event UnityAction<Scene> sceneUnloaded;
        public static event UnityAction<Scene, Scene> activeSceneChanged;

        internal static void Clear()
        {
            s_scenes.Clear(); ActiveSceneData = null; s_building = null;
            sceneLoaded = null; sceneUnloaded = null; activeSceneChanged = null;
        }
        internal static SceneData Add(string name) { var d = new SceneData { name = name, handle = ++s_handles }; s_scenes.Add(d); return d; }
        internal static void UnloadAll()
        {
            foreach (var s in s_scenes.ToArray()) { s.isLoaded = false; sceneUnloaded?.Invoke(new Scene(s)); }
            s_scenes.Clear();
        }
        internal static void RaiseLoaded(SceneData d, LoadSceneMode mode)
        {
            if (mode == LoadSceneMode.Single && activeSceneChanged != null)
                foreach (UnityAction<Scene, Scene> h in activeSceneChanged.GetInvocationList()) { try { h(new Scene(null), new Scene(d)); } catch (Exception e) { Debug.LogException(e); } }
            if (sceneLoaded != null)
                foreach (UnityAction<Scene, LoadSceneMode> h in sceneLoaded.GetInvocationList()) { try { h(new Scene(d), mode); } catch (Exception e) { Debug.LogException(e); } }
        }

        public static int sceneCount { get { return s_scenes.Count; } }
        public static Scene GetSceneAt(int index) { return new Scene(s_scenes[index]); }
        public static Scene GetActiveScene() { return new Scene(ActiveSceneData); }
        /// <summary>
        /// Never raises activeSceneChanged in this stub, unlike Unity, which raises it when the
        /// active scene changes here.
        /// </summary>
        public static bool SetActiveScene(Scene scene) { if (!scene.isLoaded) return false; ActiveSceneData = scene.m_data; return true; }
        public static Scene GetSceneByName(string name)
        {
            foreach (var s in s_scenes) if (s.name == name) return new Scene(s);
            return new Scene(null);
        }
        public static void LoadScene(string sceneName) { UnityHost.LoadScene(sceneName, false); }
        public static void LoadScene(string sceneName, LoadSceneMode mode) { UnityHost.LoadScene(sceneName, mode == LoadSceneMode.Additive); }
        public static AsyncOperation LoadSceneAsync(string sceneName) { return LoadSceneAsync(sceneName, LoadSceneMode.Single); }
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            if (!UnityHost.IsDeclared(sceneName)) { UnityHost.DoLoad(sceneName, true); return null; }
            var op = new AsyncOperation { m_frame = Time.frameCount };
            PlayerLoop.s_asyncLoads.Add((op, sceneName, mode == LoadSceneMode.Additive));
            return op;
        }
        public static AsyncOperation UnloadSceneAsync(string sceneName) { return UnloadSceneAsync(GetSceneByName(sceneName)); }
        /// <summary>
        /// Destroys the roots and removes the scene at once and hands back an operation that is
        /// already done, unlike Unity, which unloads over later frames and refuses to unload the
        /// last loaded scene.
        /// </summary>
        public static AsyncOperation UnloadSceneAsync(Scene scene)
        {
            if (!scene.IsValid()) return null;
            foreach (var go in scene.GetRootGameObjects()) PlayerLoop.DestroyNow(go);
            scene.m_data.isLoaded = false; s_scenes.Remove(scene.m_data);
            sceneUnloaded?.Invoke(scene);
            var op = new AsyncOperation(); op.Finish(); return op;
        }
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);
    public delegate void UnityAction<T0, T1, T2>(T0 arg0, T1 arg1, T2 arg2);
}

namespace UnityEngine.EventSystems
{
    /// <summary>
    /// Empty in this stub, unlike Unity's UIBehaviour, which has virtual members such as IsActive
    /// and OnEnable for derived classes to override.
    /// </summary>
    public abstract class UIBehaviour : UnityEngine.MonoBehaviour { }
}
