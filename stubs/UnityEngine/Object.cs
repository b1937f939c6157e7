// Stand-in for UnityEngine (engine of the game): Object base class with Unity's fake null, Destroy,
// Find*, Instantiate (deep copy of a hierarchy), written for this project.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        static int s_NextId;
        [NonSerialized] internal string m_Name = "";
        [NonSerialized] internal bool m_Destroyed;
        [NonSerialized] internal int m_InstanceId = ++s_NextId;

        public virtual string name { get { return m_Name; } set { m_Name = value; } }
        public int GetInstanceID() { return m_InstanceId; }
        public HideFlags hideFlags { get; set; }
        public override string ToString() { return name + " (" + GetType().FullName + ")"; }
        public override int GetHashCode() { return m_InstanceId; }
        public override bool Equals(object other)
        {
            Object o = other as Object;
            if (other != null && ReferenceEquals(o, null)) return false;
            return this == o;
        }

        internal static bool IsAlive(Object o) { return !ReferenceEquals(o, null) && !o.m_Destroyed; }

        public static implicit operator bool(Object exists) { return IsAlive(exists); }
        public static bool operator ==(Object x, Object y)
        {
            bool xn = ReferenceEquals(x, null), yn = ReferenceEquals(y, null);
            if (xn && yn) return true;
            if (yn) return x.m_Destroyed;
            if (xn) return y.m_Destroyed;
            return ReferenceEquals(x, y);
        }
        public static bool operator !=(Object x, Object y) { return !(x == y); }

        public static void Destroy(Object obj) { Destroy(obj, 0f); }
        public static void Destroy(Object obj, float t) { if (IsAlive(obj)) Engine.ScheduleDestroy(obj, t); }
        public static void DestroyImmediate(Object obj) { if (IsAlive(obj)) Engine.DestroyNow(obj); }
        /// <summary>
        /// allowDestroyingAssets is ignored, so anything alive is destroyed at once, unlike Unity,
        /// which refuses to destroy an asset unless this flag is true.
        /// </summary>
        public static void DestroyImmediate(Object obj, bool allowDestroyingAssets) { DestroyImmediate(obj); }
        public static void DestroyObject(Object obj) { Destroy(obj, 0f); }
        public static void DestroyObject(Object obj, float t) { Destroy(obj, t); }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject;
            if (ReferenceEquals(go, null) && target is Component) go = ((Component)target).gameObject;
            if (!IsAlive(go)) return;
            go.transform.root.gameObject.m_KeepOnLoad = true;
        }

        public static Object FindObjectOfType(Type type)
        {
            foreach (Object o in Engine.FindAll(type)) return o;
            return null;
        }
        public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }
        public static Object[] FindObjectsOfType(Type type) { return new List<Object>(Engine.FindAll(type)).ToArray(); }
        public static T[] FindObjectsOfType<T>() where T : Object
        {
            List<T> list = new List<T>();
            foreach (Object o in Engine.FindAll(typeof(T))) list.Add((T)o);
            return list.ToArray();
        }

        public static Object Instantiate(Object original) { return Clone(original, null, false, Vector3.zero, Quaternion.identity); }
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { return Clone(original, null, true, position, rotation); }
        public static Object Instantiate(Object original, Transform parent) { return Clone(original, parent, false, Vector3.zero, Quaternion.identity); }
        public static T Instantiate<T>(T original) where T : Object { return (T)Instantiate((Object)original); }
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object { return (T)Instantiate((Object)original, position, rotation); }
        public static T Instantiate<T>(T original, Transform parent) where T : Object { return (T)Instantiate((Object)original, parent); }

        // Copy of an object. A GameObject (or a component's GameObject) is copied with its whole
        // hierarchy: every component is created again and its fields copied by reflection; fields
        // that point at objects inside the copied hierarchy are pointed at the copies, others are
        // shared. Then the copy wakes up (Awake/OnEnable now, Start before its first Update).
        static Object Clone(Object original, Transform parent, bool placed, Vector3 pos, Quaternion rot)
        {
            if (!IsAlive(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject srcGo = original as GameObject;
            if (ReferenceEquals(srcGo, null) && original is Component) srcGo = ((Component)original).gameObject;
            if (ReferenceEquals(srcGo, null))
            {
                Object copy = (Object)Activator.CreateInstance(original.GetType(), true);
                Dictionary<object, object> none = new Dictionary<object, object>();
                CopyFields(original, copy, none);
                copy.m_Name = original.name + "(Clone)";
                return copy;
            }
            Dictionary<object, object> map = new Dictionary<object, object>();
            GameObject root;
            Engine.SuspendLifecycle++;
            try
            {
                root = CloneTree(srcGo, map);
                foreach (KeyValuePair<object, object> kv in new List<KeyValuePair<object, object>>(map))
                    if (kv.Key is Component && !(kv.Key is Transform)) CopyFields(kv.Key, kv.Value, map);
                root.m_Name = srcGo.name + "(Clone)";
                Transform t = root.transform, st = srcGo.transform;
                t.m_LocalScale = st.m_LocalScale;
                if (parent != null)
                {
                    t.SetParent(parent, false);
                    if (placed) { t.position = pos; t.rotation = rot; }
                    else { t.m_LocalPosition = st.m_LocalPosition; t.m_LocalRotation = st.m_LocalRotation; }
                }
                else
                {
                    t.m_LocalPosition = placed ? pos : st.position;
                    t.m_LocalRotation = placed ? rot : st.rotation;
                }
            }
            finally { Engine.SuspendLifecycle--; }
            Engine.ActivateTree(root);
            if (original is GameObject) return root;
            return (Object)map[original];
        }

        static GameObject CloneTree(GameObject src, Dictionary<object, object> map)
        {
            GameObject go = new GameObject(src.name);
            map[src] = go;
            map[src.transform] = go.transform;
            go.m_ActiveSelf = src.m_ActiveSelf;
            go.m_Layer = src.m_Layer;
            go.m_Tag = src.m_Tag;
            go.transform.m_LocalPosition = src.transform.m_LocalPosition;
            go.transform.m_LocalRotation = src.transform.m_LocalRotation;
            go.transform.m_LocalScale = src.transform.m_LocalScale;
            foreach (Component c in src.m_Components.ToArray())
            {
                if (c is Transform || c.m_Destroyed) continue;
                map[c] = go.AddComponentRaw(c.GetType());
            }
            foreach (Transform child in src.transform.m_Children.ToArray())
            {
                if (child.gameObject.m_Destroyed) continue;
                GameObject cc = CloneTree(child.gameObject, map);
                cc.transform.m_Parent = go.transform;
                go.transform.m_Children.Add(cc.transform);
            }
            return go;
        }

        static readonly Dictionary<Type, List<FieldInfo>> s_CopyFields = new Dictionary<Type, List<FieldInfo>>();

        // Instance fields to copy, from the concrete type down to (not including) the engine's
        // Object/Component/Behaviour/MonoBehaviour bases; [NonSerialized] fields and delegates are skipped.
        static List<FieldInfo> CopyableFields(Type type)
        {
            List<FieldInfo> list;
            if (s_CopyFields.TryGetValue(type, out list)) return list;
            list = new List<FieldInfo>();
            for (Type t = type; t != null && t != typeof(Object) && t != typeof(Component) && t != typeof(Behaviour) && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsNotSerialized || typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
                    list.Add(f);
                }
            }
            s_CopyFields[type] = list;
            return list;
        }

        static void CopyFields(object src, object dst, Dictionary<object, object> map)
        {
            if (src is Behaviour) ((Behaviour)dst).m_Enabled = ((Behaviour)src).m_Enabled;
            foreach (FieldInfo f in CopyableFields(src.GetType()))
            {
                object v = f.GetValue(src);
                if (v == null) continue;
                Type ft = v.GetType();
                if (ft.IsValueType || v is string) f.SetValue(dst, v);
                else if (v is Object) f.SetValue(dst, Remap(v, map));
                else if (v is Array)
                {
                    Array a = (Array)((Array)v).Clone();
                    if (a.Rank == 1) for (int i = 0; i < a.Length; i++) a.SetValue(Remap(a.GetValue(i), map), i);
                    f.SetValue(dst, a);
                }
                else if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>))
                {
                    IList l = (IList)Activator.CreateInstance(ft);
                    foreach (object e in (IList)v) l.Add(Remap(e, map));
                    f.SetValue(dst, l);
                }
                else if (ft.IsSerializable && (ft.Namespace == null || !ft.Namespace.StartsWith("System"))) f.SetValue(dst, v);
            }
        }

        static object Remap(object v, Dictionary<object, object> map)
        {
            object r;
            return v != null && map.TryGetValue(v, out r) ? r : v;
        }
    }

    public enum HideFlags { None = 0, HideInHierarchy = 1, HideInInspector = 2, DontSaveInEditor = 4, NotEditable = 8, DontSaveInBuild = 16, DontUnloadUnusedAsset = 32, DontSave = 52, HideAndDontSave = 61 }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }
        /// <summary>
        /// The object is only constructed here; Awake and OnEnable are not called, unlike Unity's
        /// CreateInstance, which runs both.
        /// </summary>
        public static ScriptableObject CreateInstance(Type type) { return (ScriptableObject)Activator.CreateInstance(type, true); }
    }
}
