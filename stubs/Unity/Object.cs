// Stand-in for Unity's UnityEngine.Object (engine): names, instance ids, Unity-style null, Instantiate (deep copy), Destroy, Find.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    [Flags] public enum HideFlags { None = 0, HideInHierarchy = 1, HideInInspector = 2, DontSaveInEditor = 4, NotEditable = 8, DontSaveInBuild = 16, DontUnloadUnusedAsset = 32, DontSave = 52, HideAndDontSave = 61 }

    public class Object
    {
        static int s_nextId = 1;
        internal bool m_destroyed;
        internal int m_id = s_nextId++;
        string m_name = "";
        public HideFlags hideFlags;

        public virtual string name { get { return m_name; } set { m_name = value; } }
        public int GetInstanceID() { return m_id; }
        public override string ToString() { return name + " (" + GetType().FullName + ")"; }
        public override bool Equals(object o) { return o is Object other ? this == other : (o == null && !this); }
        public override int GetHashCode() { return m_id; }

        public static implicit operator bool(Object o) { return (object)o != null && !o.m_destroyed; }
        public static bool operator ==(Object a, Object b)
        {
            bool an = !a, bn = !b;
            if (an || bn) return an && bn;
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) { return !(a == b); }

        internal virtual Object CloneAsset() { var o = (Object)MemberwiseClone(); o.m_id = s_nextId++; o.m_destroyed = false; return o; }

        // ---- Instantiate ----
        public static Object Instantiate(Object original) { return Clone.Make(original, null, false, null, null); }
        public static Object Instantiate(Object original, Transform parent) { return Clone.Make(original, parent, false, null, null); }
        public static Object Instantiate(Object original, Transform parent, bool instantiateInWorldSpace) { return Clone.Make(original, parent, instantiateInWorldSpace, null, null); }
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { return Clone.Make(original, null, true, position, rotation); }
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation, Transform parent) { return Clone.Make(original, parent, true, position, rotation); }
        public static T Instantiate<T>(T original) where T : Object { return (T)Clone.Make(original, null, false, null, null); }
        public static T Instantiate<T>(T original, Transform parent) where T : Object { return (T)Clone.Make(original, parent, false, null, null); }
        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object { return (T)Clone.Make(original, parent, worldPositionStays, null, null); }
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object { return (T)Clone.Make(original, null, true, position, rotation); }
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object { return (T)Clone.Make(original, parent, true, position, rotation); }

        // ---- Destroy ----
        public static void Destroy(Object obj) { Destroy(obj, 0f); }
        public static void Destroy(Object obj, float t) { if (obj) PlayerLoop.ScheduleDestroy(obj, t); }
        public static void DestroyImmediate(Object obj) { if (obj) PlayerLoop.DestroyNow(obj); }
        /// <summary>
        /// The flag is ignored here, whereas Unity refuses to destroy an asset unless it is true.
        /// </summary>
        public static void DestroyImmediate(Object obj, bool allowDestroyingAssets) { DestroyImmediate(obj); }
        /// <summary>
        /// Unity keeps only root objects (or components on them) and warns otherwise; this stub
        /// moves the whole hierarchy of the target's root to the kept scene.
        /// </summary>
        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (!go) return;
            var all = new List<GameObject>(); go.transform.root.gameObject.Collect(all);
            foreach (var g in all) g.m_scene = SceneManagement.SceneManager.DontDestroyScene;
        }

        // ---- Find ----
        public static Object FindObjectOfType(Type type)
        {
            foreach (var o in FindAll(type)) return o;
            return null;
        }
        public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }
        public static Object[] FindObjectsOfType(Type type) { return new List<Object>(FindAll(type)).ToArray(); }
        public static T[] FindObjectsOfType<T>() where T : Object { var l = new List<T>(); foreach (var o in FindAll(typeof(T))) l.Add((T)o); return l.ToArray(); }

        static IEnumerable<Object> FindAll(Type type)
        {
            foreach (var go in UnityHost.AllObjects)
            {
                if (!go.activeInHierarchy) continue;
                if (type.IsInstanceOfType(go)) { yield return go; continue; }
                foreach (var c in go.m_components)
                    if (c && type.IsInstanceOfType(c)) yield return c;
            }
        }
    }

    // Deep copy of a GameObject hierarchy as Unity's Instantiate does it.
    static class Clone
    {
        internal static Object Make(Object original, Transform parent, bool worldStays, Vector3? pos, Quaternion? rot)
        {
            if (!original) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject srcGo = original as GameObject ?? (original as Component)?.gameObject;
            if (srcGo == null) { var a = original.CloneAsset(); a.name = original.name + "(Clone)"; return a; }
            var map = new Dictionary<Object, Object>();
            var created = new List<Component>();
            GameObject copy = CopyTree(srcGo, null, map, created);
            copy.name = srcGo.name + "(Clone)";
            foreach (var c in created) CopyFields(c, map[c], map);
            Transform t = copy.transform, st = srcGo.transform;
            if (pos.HasValue)
            {
                t.SetParent(parent, false);
                t.position = pos.Value; t.rotation = rot.Value;
            }
            else if (parent == null || worldStays)
            {
                t.SetParent(parent, false);
                t.position = st.position; t.rotation = st.rotation;
            }
            else t.SetParent(parent, false);
            copy.m_scene = parent != null ? parent.gameObject.m_scene : SceneManagement.SceneManager.CurrentNewScene;
            var behaviours = new List<MonoBehaviour>();
            foreach (var c in created) if (map[c] is MonoBehaviour mb) behaviours.Add(mb);
            PlayerLoop.Created(behaviours);
            return map[original];
        }

        static GameObject CopyTree(GameObject src, Transform parent, Dictionary<Object, Object> map, List<Component> created)
        {
            var go = new GameObject(src.name, false);
            go.m_activeSelf = src.m_activeSelf; go.layer = src.layer; go.m_tag = src.m_tag;
            map[src] = go; map[src.transform] = go.transform; created.Add(src.transform);
            var st = src.transform; var t = go.transform;
            t.m_localPosition = st.m_localPosition; t.m_localRotation = st.m_localRotation; t.m_localScale = st.m_localScale;
            if (parent != null) t.SetParent(parent, false);
            foreach (var c in src.m_components)
            {
                if (c is Transform || !c) continue;
                var nc = go.RawAdd(c.GetType());
                map[c] = nc; created.Add(c);
            }
            for (int i = 0; i < st.m_children.Count; i++) CopyTree(st.m_children[i].gameObject, t, map, created);
            return go;
        }

        static readonly Dictionary<Type, FieldInfo[]> s_fields = new Dictionary<Type, FieldInfo[]>();
        internal static FieldInfo[] SerializedFields(Type type, bool userScript)
        {
            lock (s_fields)
            {
                if (s_fields.TryGetValue(type, out var r)) return r;
                var l = new List<FieldInfo>();
                for (var t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(Object) && t != typeof(object); t = t.BaseType)
                    foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (f.IsDefined(typeof(NonSerializedAttribute), false)) continue;
                        if (userScript)
                        {
                            if (f.IsInitOnly) continue;
                            if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), false)) continue;
                        }
                        l.Add(f);
                    }
                return s_fields[type] = l.ToArray();
            }
        }

        static void CopyFields(Component src, Object dst, Dictionary<Object, Object> map)
        {
            if (src is Transform) return;
            bool user = src is MonoBehaviour;
            if (src is Behaviour b) ((Behaviour)dst).m_enabled = b.m_enabled;
            foreach (var f in SerializedFields(src.GetType(), user))
            {
                object v = f.GetValue(src);
                if (!user) { f.SetValue(dst, MapValue(v, map, 0, false)); continue; }
                if (!Serializable(f.FieldType)) continue;
                f.SetValue(dst, v == null ? SceneFill.NewSerialized(f.FieldType, 0) : MapValue(v, map, 0, true));
            }
        }

        internal static bool Serializable(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            if (t.IsArray) return t.GetArrayRank() == 1 && Serializable(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Serializable(t.GetGenericArguments()[0]);
            if (typeof(Delegate).IsAssignableFrom(t)) return false;
            if (t.IsValueType) return true;
            if (t.Namespace != null && t.Namespace.StartsWith("System")) return false;
            return t.IsDefined(typeof(SerializableAttribute), false) && !t.IsAbstract && !(t.IsGenericType && typeof(IDictionary).IsAssignableFrom(t));
        }

        static object MapValue(object v, Dictionary<Object, Object> map, int depth, bool deep)
        {
            if (v == null) return null;
            if (v is Object o) return map.TryGetValue(o, out var m) ? m : o;
            var t = v.GetType();
            if (t.IsPrimitive || t.IsEnum || v is string) return v;
            if (!deep && !(v is IList)) return v;
            if (v is Array arr)
            {
                var na = Array.CreateInstance(t.GetElementType(), arr.Length);
                for (int i = 0; i < arr.Length; i++) na.SetValue(MapValue(arr.GetValue(i), map, depth + 1, deep), i);
                return na;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var nl = (IList)Activator.CreateInstance(t);
                foreach (var e in (IList)v) nl.Add(MapValue(e, map, depth + 1, deep));
                return nl;
            }
            if (t.IsValueType || depth > 8 || !t.IsDefined(typeof(SerializableAttribute), false)) return v;
            object n;
            try { n = Activator.CreateInstance(t, true); } catch { return v; }
            foreach (var f in SerializedFields(t, true))
                if (Serializable(f.FieldType)) f.SetValue(n, MapValue(f.GetValue(v), map, depth + 1, true));
            return n;
        }
    }
}
