// Stand-in for Unity's player loop and scene loading (engine): the host (UnityHost) declares scenes, runs frames and quits; life-cycle calls, coroutines, Invoke and Destroy run here.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    /// <summary>
    /// Drives an imitation of Unity's player loop from the host, which resets state, declares
    /// scenes as build callbacks, loads them and steps frames. PlayerLoop keeps the lists of
    /// objects, behaviours, coroutines, invokes and delayed destroys, and sends the life-cycle
    /// messages through reflection. After a scene's build callback runs, SceneFill fills the
    /// serialized fields that a scene file would have set.
    /// </summary>
    public static class UnityHost
    {
        public static string ResourcesRoot = Path.Combine(AppContext.BaseDirectory, "Resources");
        static string s_dataFolder = Path.Combine(Path.GetTempPath(), "unity-host-data");
        public static string DataFolder { get { return s_dataFolder; } }
        public static NetworkReachability Reachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        internal static bool s_quitRequested;
        public static bool QuitRequested { get { return s_quitRequested; } }
        static readonly Dictionary<string, Action> s_declared = new Dictionary<string, Action>();

        public static void Reset(string dataFolder, int seed)
        {
            s_dataFolder = Path.GetFullPath(dataFolder);
            Directory.CreateDirectory(s_dataFolder);
            PlayerLoop.Clear();
            SceneFill.Clear();
            SceneManager.Clear();
            Time.Reset();
            Input.Reset();
            Random.InitState(seed);
            Application.Reset();
            PlayerPrefs.Load();
            s_quitRequested = false;
        }

        public static void DeclareScene(string name, Action build) { s_declared[name] = build; }
        public static bool IsDeclared(string name) { return s_declared.ContainsKey(name); }

        public static void LoadScene(string name, bool additive)
        {
            // Outside a frame the scene loads at once, unlike Unity, where a non-async scene load
            // completes in the next frame.
            if (PlayerLoop.InFrame || s_inLoad) PlayerLoop.s_pendingLoads.Add((name, additive));
            else DoLoad(name, additive);
        }

        static bool s_inLoad;
        internal static bool DoLoad(string name, bool additive)
        {
            s_inLoad = true;
            try { return Load(name, additive); } finally { s_inLoad = false; }
        }
        static bool Load(string name, bool additive)
        {
            if (!s_declared.TryGetValue(name, out var build))
            {
                Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings or the AssetBundle has not been loaded.");
                return false;
            }
            if (!additive)
            {
                foreach (var go in PlayerLoop.Roots())
                    if (go.m_scene != SceneManager.DontDestroyScene) PlayerLoop.DestroyNow(go);
                SceneManager.UnloadAll();
            }
            var sd = SceneManager.Add(name);
            if (!additive) SceneManager.ActiveSceneData = sd;
            var prev = SceneManager.s_building;
            SceneManager.s_building = sd;
            var created = PlayerLoop.BeginLoad();
            try { build(); }
            catch (Exception e) { Debug.LogException(e); }
            SceneFill.Run(created);
            SceneManager.s_building = prev;
            PlayerLoop.EndLoad(created);
            sd.isLoaded = true;
            Time.s_levelLoadTime = Time.s_time;
            SceneManager.RaiseLoaded(sd, additive ? LoadSceneMode.Additive : LoadSceneMode.Single);
            return true;
        }

        public static void Frame(float dt) { PlayerLoop.Frame(dt); }

        public static void Quit()
        {
            foreach (var mb in PlayerLoop.Behaviours())
                if (mb.m_awoken && mb.gameObject.activeInHierarchy) PlayerLoop.Send(mb, Messages.Of(mb.GetType()).OnApplicationPause, true);
            foreach (var mb in PlayerLoop.Behaviours())
                if (mb.m_awoken && mb.gameObject.activeInHierarchy) PlayerLoop.Send(mb, Messages.Of(mb.GetType()).OnApplicationQuit, null);
            PlayerPrefs.Save();
            s_quitRequested = true;
        }

        public static IEnumerable<GameObject> AllObjects
        {
            get
            {
                var l = PlayerLoop.Roots();
                for (int i = 0; i < l.Count; i++)
                    foreach (var c in l[i].transform.m_children) l.Add(c.gameObject);
                return l;
            }
        }
    }

    internal static class PlayerLoop
    {
        static readonly List<GameObject> s_objects = new List<GameObject>();
        static readonly List<MonoBehaviour> s_behaviours = new List<MonoBehaviour>();
        static readonly List<Coroutine> s_coroutines = new List<Coroutine>();
        sealed class Invocation { public MonoBehaviour mb; public string name; public double due; public float rate; }
        static readonly List<Invocation> s_invokes = new List<Invocation>();
        static readonly List<(Object obj, double due)> s_destroys = new List<(Object, double)>();
        internal static readonly List<(string, bool)> s_pendingLoads = new List<(string, bool)>();
        internal static readonly List<(AsyncOperation op, string name, bool additive)> s_asyncLoads = new List<(AsyncOperation, string, bool)>();
        internal static readonly List<Action> s_nextFrame = new List<Action>();
        static List<MonoBehaviour> s_loading;
        internal static bool InFrame;

        internal static void Clear()
        {
            foreach (var go in s_objects) { go.m_destroyed = true; foreach (var c in go.m_components) c.m_destroyed = true; }
            s_objects.Clear(); s_behaviours.Clear(); s_coroutines.Clear(); s_invokes.Clear(); s_destroys.Clear();
            s_pendingLoads.Clear(); s_asyncLoads.Clear(); s_nextFrame.Clear(); s_loading = null; InFrame = false;
        }

        internal static void Register(GameObject go) { s_objects.Add(go); }
        internal static void Register(MonoBehaviour mb) { s_behaviours.Add(mb); }
        internal static List<GameObject> Roots()
        {
            var l = new List<GameObject>();
            foreach (var go in s_objects) if (!go.m_destroyed && go.transform.m_parent == null) l.Add(go);
            return l;
        }
        internal static MonoBehaviour[] Behaviours() { return s_behaviours.ToArray(); }

        // ---- calls ----
        internal static object Call(object target, MethodInfo m, object[] args)
        {
            try { return m.Invoke(target, args); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
            catch (Exception e) { Debug.LogException(e); }
            return null;
        }
        internal static object Send(MonoBehaviour mb, MethodInfo m, object arg)
        {
            if (m == null) return null;
            return Call(mb, m, m.GetParameters().Length == 0 ? null : new[] { arg });
        }

        // ---- life cycle ----
        internal static List<MonoBehaviour> BeginLoad() { return s_loading = new List<MonoBehaviour>(); }
        internal static void EndLoad(List<MonoBehaviour> created)
        {
            s_loading = null;
            foreach (var mb in created) mb.m_deferred = false;
            foreach (var mb in created) if (mb && mb.gameObject.activeInHierarchy) Activate(mb);
        }
        internal static void Created(List<MonoBehaviour> list)
        {
            if (s_loading != null) { foreach (var mb in list) { mb.m_deferred = true; s_loading.Add(mb); } return; }
            foreach (var mb in list) if (mb && mb.gameObject.activeInHierarchy) Activate(mb);
        }
        internal static void Activate(MonoBehaviour mb)
        {
            if (mb.m_deferred || mb.m_destroyed) return;
            if (!mb.m_awoken) { mb.m_awoken = true; Send(mb, Messages.Of(mb.GetType()).Awake, null); }
            if (mb.m_enabled && !mb.m_onEnabled && !mb.m_destroyed && mb.gameObject.activeInHierarchy)
            {
                mb.m_onEnabled = true;
                Send(mb, Messages.Of(mb.GetType()).OnEnable, null);
            }
        }
        internal static void Deactivate(MonoBehaviour mb)
        {
            if (mb.m_onEnabled) { mb.m_onEnabled = false; Send(mb, Messages.Of(mb.GetType()).OnDisable, null); }
            StopCoroutines(mb, c => true);
        }
        internal static void EnabledChanged(MonoBehaviour mb)
        {
            if (!mb.m_awoken || mb.m_deferred || mb.m_destroyed || !mb.gameObject.activeInHierarchy) return;
            if (mb.m_enabled && !mb.m_onEnabled) { mb.m_onEnabled = true; Send(mb, Messages.Of(mb.GetType()).OnEnable, null); }
            else if (!mb.m_enabled && mb.m_onEnabled) { mb.m_onEnabled = false; Send(mb, Messages.Of(mb.GetType()).OnDisable, null); }
        }

        // ---- destroy ----
        internal static void ScheduleDestroy(Object obj, float t) { s_destroys.Add((obj, Time.s_time + Math.Max(0f, t))); }
        internal static void DestroyNow(Object obj)
        {
            if (obj == null || obj.m_destroyed) return;
            if (obj is GameObject go)
            {
                var all = new List<GameObject>(); go.Collect(all);
                foreach (var g in all)
                    foreach (var c in g.m_components.ToArray())
                        if (c is MonoBehaviour mb && mb.m_onEnabled) { mb.m_onEnabled = false; Send(mb, Messages.Of(mb.GetType()).OnDisable, null); }
                foreach (var g in all)
                    foreach (var c in g.m_components.ToArray())
                        if (c is MonoBehaviour mb && mb.m_awoken && !mb.m_destroyed) Send(mb, Messages.Of(mb.GetType()).OnDestroy, null);
                if (go.transform.m_parent != null) go.transform.m_parent.m_children.Remove(go.transform);
                foreach (var g in all) { g.m_destroyed = true; foreach (var c in g.m_components) c.m_destroyed = true; }
                Cleanup();
            }
            else if (obj is Transform) Debug.LogError("Destroying the transform component is not allowed.");
            else if (obj is Component comp)
            {
                if (comp is MonoBehaviour mb)
                {
                    if (mb.m_onEnabled) { mb.m_onEnabled = false; Send(mb, Messages.Of(mb.GetType()).OnDisable, null); }
                    if (mb.m_awoken) Send(mb, Messages.Of(mb.GetType()).OnDestroy, null);
                }
                comp.m_destroyed = true;
                comp.gameObject?.m_components.Remove(comp);
                Cleanup();
            }
            else obj.m_destroyed = true;
        }
        static void Cleanup()
        {
            s_objects.RemoveAll(g => g.m_destroyed);
            s_behaviours.RemoveAll(b => b.m_destroyed);
            s_coroutines.RemoveAll(c => c.owner.m_destroyed);
            s_invokes.RemoveAll(i => i.mb.m_destroyed);
        }

        // ---- coroutines ----
        internal static void StartCoroutine(Coroutine co) { s_coroutines.Add(co); Step(co); }
        internal static void StopCoroutines(MonoBehaviour mb, Predicate<Coroutine> which)
        {
            foreach (var c in s_coroutines) if (c.owner == (object)mb && which(c)) c.done = true;
            s_coroutines.RemoveAll(c => c.done);
        }
        static void Step(Coroutine co)
        {
            while (true)
            {
                if (co.stack.Count == 0) { co.done = true; return; }
                var top = co.stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); co.done = true; return; }
                if (co.done) return;
                if (!moved) { co.stack.Pop(); continue; }
                object y = top.Current;
                co.setFrame = Time.frameCount; co.kind = 0;
                if (y is WaitForSeconds w) { co.kind = 1; co.until = Time.s_time + w.m_Seconds; }
                else if (y is WaitForEndOfFrame) co.kind = 2;
                else if (y is Coroutine other) { co.kind = 3; co.waitFor = other; }
                else if (y is AsyncOperation op) { co.kind = 4; co.op = op; }
                else if (y is IEnumerator inner) { co.stack.Push(inner); continue; }
                return;
            }
        }
        static void RunCoroutines(bool endOfFrame)
        {
            int frame = Time.frameCount;
            foreach (var co in s_coroutines.ToArray())
            {
                if (co.done || !co.owner) continue;
                bool ready;
                switch (co.kind)
                {
                    case 0: ready = !endOfFrame && frame > co.setFrame; break;
                    case 1: ready = !endOfFrame && frame > co.setFrame && Time.s_time >= co.until - 1e-6; break;
                    case 2: ready = endOfFrame; break;
                    case 3: ready = !endOfFrame && (co.waitFor == null || co.waitFor.done); break;
                    default: ready = !endOfFrame && frame > co.setFrame && co.op.isDone; break;
                }
                if (ready) Step(co);
            }
            s_coroutines.RemoveAll(c => c.done);
        }

        // ---- Invoke ----
        internal static void AddInvoke(MonoBehaviour mb, string name, float time, float rate)
        {
            s_invokes.Add(new Invocation { mb = mb, name = name, due = Time.s_time + Math.Max(0f, time), rate = rate });
        }
        internal static void CancelInvoke(MonoBehaviour mb, string name) { s_invokes.RemoveAll(i => i.mb == (object)mb && (name == null || i.name == name)); }
        internal static bool IsInvoking(MonoBehaviour mb, string name) { return s_invokes.Exists(i => i.mb == (object)mb && (name == null || i.name == name)); }
        static void RunInvokes()
        {
            foreach (var inv in s_invokes.ToArray())
            {
                if (!s_invokes.Contains(inv) || inv.due > Time.s_time + 1e-6 || !inv.mb) continue;
                if (inv.rate > 0f) inv.due += inv.rate; else s_invokes.Remove(inv);
                var m = Messages.Find(inv.mb.GetType(), inv.name, null);
                if (m == null || m.GetParameters().Length != 0) { Debug.LogError("Trying to Invoke method: " + inv.mb.GetType().Name + "." + inv.name + " couldn't be called."); continue; }
                Call(inv.mb, m, null);
            }
        }

        // ---- the frame ----
        internal static void Frame(float dt)
        {
            // A frame here sends no FixedUpdate and does no physics or rendering, unlike Unity's
            // loop.
            InFrame = true;
            Time.BeginFrame(dt);
            Input.BeginFrame();
            if (s_nextFrame.Count > 0) { var acts = s_nextFrame.ToArray(); s_nextFrame.Clear(); foreach (var a in acts) { try { a(); } catch (Exception e) { Debug.LogException(e); } } }
            foreach (var mb in s_behaviours.ToArray())
            {
                if (mb.m_started || !mb.m_awoken || mb.m_destroyed || !mb.m_onEnabled) continue;
                mb.m_started = true;
                var r = Send(mb, Messages.Of(mb.GetType()).Start, null);
                if (r is IEnumerator e && mb && mb.gameObject.activeInHierarchy) mb.StartCoroutine(e);
            }
            foreach (var mb in s_behaviours.ToArray())
                if (mb.m_started && mb.m_onEnabled && !mb.m_destroyed) Send(mb, Messages.Of(mb.GetType()).Update, null);
            RunCoroutines(false);
            RunInvokes();
            foreach (var mb in s_behaviours.ToArray())
                if (mb.m_started && mb.m_onEnabled && !mb.m_destroyed) Send(mb, Messages.Of(mb.GetType()).LateUpdate, null);
            // End-of-frame coroutines run before this frame's due destroys, so they still find
            // objects destroyed with no delay in this frame. In Unity such objects are gone before
            // the end of the frame.
            RunCoroutines(true);
            for (int guard = 0; guard < 16; guard++)
            {
                var due = s_destroys.FindAll(d => d.due <= Time.s_time + 1e-6);
                if (due.Count == 0) break;
                s_destroys.RemoveAll(d => d.due <= Time.s_time + 1e-6);
                foreach (var d in due) DestroyNow(d.obj);
            }
            if (s_pendingLoads.Count > 0) { var l = s_pendingLoads.ToArray(); s_pendingLoads.Clear(); foreach (var p in l) UnityHost.DoLoad(p.Item1, p.Item2); }
            foreach (var a in s_asyncLoads.ToArray())
            {
                if (a.op.m_frame >= Time.frameCount) continue;
                if (!a.op.allowSceneActivation) { a.op.m_progress = 0.9f; continue; }
                s_asyncLoads.Remove(a);
                UnityHost.DoLoad(a.name, a.additive);
                a.op.Finish();
            }
            InFrame = false;
            Time.EndFrame();
        }
    }

    // Fills the still-null serialized fields of the components a scene load made, as the scene file would have.
    internal static class SceneFill
    {
        static readonly HashSet<Component> s_placeholders = new HashSet<Component>();
        static readonly Dictionary<Component, int> s_depth = new Dictionary<Component, int>();

        internal static void Clear() { s_placeholders.Clear(); s_depth.Clear(); }
        static readonly Dictionary<Type, Component> s_found = new Dictionary<Type, Component>();
        internal static void Run(List<MonoBehaviour> created)
        {
            s_depth.Clear(); s_found.Clear();
            for (int i = 0; i < created.Count; i++)
            {
                var c = created[i];
                if (!c) continue;
                int depth = s_depth.TryGetValue(c, out var d) ? d : 0;
                foreach (var f in Clone.SerializedFields(c.GetType(), true))
                {
                    var ft = f.FieldType;
                    object v = f.GetValue(c);
                    if (v == null)
                    {
                        v = typeof(Object).IsAssignableFrom(ft) ? ObjectFor(c, f.Name, ft, depth) : NewSerialized(ft, 0);
                        if (v != null) f.SetValue(c, v);
                    }
                    if (!typeof(Object).IsAssignableFrom(ft)) FillNested(c, v, depth, 0);
                }
            }
        }

        // The object fields of the component's [Serializable] plain members are scene references too.
        static void FillNested(Component c, object o, int depth, int nest)
        {
            if (o == null || nest > 3 || o is string || o is IList) return;
            Type t = o.GetType();
            if (t.IsValueType || !Clone.Serializable(t)) return;
            foreach (var f in Clone.SerializedFields(t, true))
            {
                object v = f.GetValue(o);
                if (typeof(Object).IsAssignableFrom(f.FieldType))
                {
                    if (v == null && (v = ObjectFor(c, f.Name, f.FieldType, depth)) != null) f.SetValue(o, v);
                }
                else FillNested(c, v, depth, nest + 1);
            }
        }

        static object ObjectFor(Component owner, string fieldName, Type ft, int depth)
        {
            if (ft.IsAbstract || ft.IsInterface || ft == typeof(Object) || ft == typeof(Component) || ft == typeof(Behaviour) || ft == typeof(MonoBehaviour)) return null;
            if (typeof(Component).IsAssignableFrom(ft) && ft != typeof(Transform))
            {
                // a scene refers to objects of its own: when the type is in several loaded scenes, the one in this scene
                if (!s_found.TryGetValue(ft, out Component hit)) // one search a type and load: the scene's objects don't change meanwhile
                {
                    Component found = null, own = null; int n = 0, nOwn = 0;
                    foreach (var go in UnityHost.AllObjects)
                        foreach (var c in go.m_components)
                            if (ft.IsInstanceOfType(c) && !s_placeholders.Contains(c))
                            {
                                found = c; n++;
                                if (go.m_scene == SceneManager.s_building) { own = c; nOwn++; }
                            }
                    s_found[ft] = hit = n == 1 ? found : nOwn == 1 ? own : null;
                }
                // an NGUI or engine object: the scene linked it only within the owner's own object
                if (hit != null && (ft.Assembly != typeof(Object).Assembly || hit.transform.IsChildOf(owner.transform))) return hit;
            }
            // Where no single existing match is found, a new child GameObject named after the
            // field is made, carrying the component as a placeholder, up to three levels deep. In
            // Unity an unassigned reference stays null.
            if (depth >= 3) return null;
            if (ft == typeof(GameObject) || typeof(Component).IsAssignableFrom(ft))
            {
                var go = new GameObject(fieldName);
                go.transform.SetParent(owner.transform, false);
                if (ft == typeof(GameObject)) return go;
                if (ft == typeof(Transform)) return go.transform;
                var comp = go.AddComponent(ft);
                s_placeholders.Add(comp);
                s_depth[comp] = depth + 1;
                return comp;
            }
            try { var o = (Object)Activator.CreateInstance(ft, true); o.name = fieldName; return o; }
            catch { return null; }
        }

        internal static object NewSerialized(Type ft, int depth)
        {
            if (ft == typeof(string)) return "";
            if (depth > 6 || !Clone.Serializable(ft) || ft.IsValueType || typeof(Object).IsAssignableFrom(ft)) return null;
            if (ft.IsArray) return Array.CreateInstance(ft.GetElementType(), 0);
            object n;
            try { n = Activator.CreateInstance(ft, true); } catch { return null; }
            if (n is IList) return n;
            foreach (var f in Clone.SerializedFields(ft, true))
                if (f.GetValue(n) == null && !typeof(Object).IsAssignableFrom(f.FieldType))
                {
                    var v = NewSerialized(f.FieldType, depth + 1);
                    if (v != null) f.SetValue(n, v);
                }
            return n;
        }
    }
}
