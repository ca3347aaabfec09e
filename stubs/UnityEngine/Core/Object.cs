// Stand-in for Unity's Object: names, instance ids, destruction at the end of the frame, lookups, Instantiate; a destroyed object equals null.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    [Flags]
    public enum HideFlags
    {
        None = 0,
        HideInHierarchy = 1,
        HideInInspector = 2,
        DontSaveInEditor = 4,
        NotEditable = 8,
        DontSaveInBuild = 16,
        DontUnloadUnusedAsset = 32,
        DontSave = 52,
        HideAndDontSave = 61
    }

    public class Object
    {
        static int s_nextId;
        static readonly List<Object> s_all = new List<Object>();
        static int s_deadCount;

        readonly int m_instanceId;
        string m_name = "";
        internal bool m_destroyed;
        internal bool m_destroyPending;

        public Object()
        {
            // Ids rise by one per object from 1, whereas Unity gives objects created at runtime
            // negative instance ids.
            m_instanceId = ++s_nextId;
            s_all.Add(this);
        }

        public string name
        {
            get { return GetNameInternal(); }
            set { SetNameInternal(value); }
        }

        internal virtual string GetNameInternal() { return m_name; }
        internal virtual void SetNameInternal(string value) { m_name = value ?? ""; }

        public HideFlags hideFlags { get; set; }

        public int GetInstanceID() { return m_instanceId; }

        public override int GetHashCode() { return m_instanceId; }

        public override bool Equals(object other)
        {
            Object o = other as Object;
            if (o == null && other != null && !(other is Object)) return false;
            return CompareBaseObjects(this, o);
        }

        public override string ToString()
        {
            return name + " (" + GetType().FullName + ")";
        }

        static bool CompareBaseObjects(Object a, Object b)
        {
            bool aNull = (object)a == null || a.m_destroyed;
            bool bNull = (object)b == null || b.m_destroyed;
            if (aNull || bNull) return aNull && bNull;
            return ReferenceEquals(a, b);
        }

        public static bool operator ==(Object x, Object y) { return CompareBaseObjects(x, y); }
        public static bool operator !=(Object x, Object y) { return !CompareBaseObjects(x, y); }
        public static implicit operator bool(Object exists) { return (object)exists != null && !exists.m_destroyed; }

        // ---- registry ----

        internal static void MarkDead(Object o)
        {
            if (o.m_destroyed) return;
            o.m_destroyed = true;
            s_deadCount++;
            if (s_deadCount > 256 && s_deadCount > s_all.Count / 2)
            {
                s_all.RemoveAll(x => x.m_destroyed);
                s_deadCount = 0;
            }
        }

        internal static List<Object> LiveSnapshot()
        {
            List<Object> list = new List<Object>(s_all.Count);
            for (int i = 0; i < s_all.Count; i++)
            {
                if (!s_all[i].m_destroyed) list.Add(s_all[i]);
            }
            return list;
        }

        internal static void ClearRegistry()
        {
            foreach (Object o in s_all) o.m_destroyed = true;
            s_all.Clear();
            s_deadCount = 0;
        }

        internal static IEnumerable<GameObject> AllGameObjects()
        {
            foreach (Object o in LiveSnapshot())
            {
                GameObject go = o as GameObject;
                if (go != null) yield return go;
            }
        }

        // ---- destruction ----

        public static void Destroy(Object obj)
        {
            Destroy(obj, 0f);
        }

        public static void Destroy(Object obj, float t)
        {
            if (obj == null) return;
            if (obj is Transform)
            {
                Debug.LogError("Destroying the transform component is not allowed.");
                return;
            }
            if (t > 0f) PlayerLoop.DestroyLater(obj, Time.time + t);
            else PlayerLoop.DestroyAtEndOfFrame(obj);
        }

        public static void DestroyImmediate(Object obj)
        {
            if (obj == null) return;
            if (obj is Transform)
            {
                Debug.LogError("Destroying the transform component is not allowed.");
                return;
            }
            PlayerLoop.DestroyNow(obj);
        }

        public static void DontDestroyOnLoad(Object target)
        {
            if (target == null) return;
            GameObject go = target as GameObject;
            Component c = target as Component;
            if (c != null) go = c.gameObject;
            if (go == null) return;
            if (go.transform.parent != null)
            {
                Debug.LogWarning("DontDestroyOnLoad only works for root GameObjects or components on root GameObjects.");
                return;
            }
            go.m_sceneHandle = SceneManagement.SceneManager.DontDestroyHandle;
        }

        // ---- lookups ----

        static bool IsFindable(Object o, bool includeInactive)
        {
            if (o.m_destroyed) return false;
            GameObject go = o as GameObject;
            Component c = o as Component;
            if (c != null) go = c.gameObject;
            if (go == null) return true;
            if (go.m_isPrefab) return false;
            return includeInactive || go.activeInHierarchy;
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            return (T)FindObjectOfType(typeof(T));
        }

        public static Object FindObjectOfType(Type type)
        {
            foreach (Object o in LiveSnapshot())
            {
                if (type.IsInstanceOfType(o) && IsFindable(o, false)) return o;
            }
            return null;
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            List<T> list = new List<T>();
            foreach (Object o in LiveSnapshot())
            {
                T t = o as T;
                if ((object)t != null && IsFindable(o, false)) list.Add(t);
            }
            return list.ToArray();
        }

        // Every live object of the type, including inactive ones and prefabs (Resources.FindObjectsOfTypeAll).
        internal static Object[] FindAllIncludingAssets(Type type)
        {
            List<Object> list = new List<Object>();
            foreach (Object o in LiveSnapshot())
            {
                if (type.IsInstanceOfType(o)) list.Add(o);
            }
            return list.ToArray();
        }

        // ---- Instantiate ----

        public static Object Instantiate(Object original)
        {
            CheckOriginal(original);
            GameObject src = SourceObject(original);
            if (src == null) return Cloner.CloneNonGameObject(original);
            Transform st = src.transform;
            return Cloner.CloneGameObject(original, null, true, st.position, st.rotation, false);
        }

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation, Transform parent)
        {
            CheckOriginal(original);
            GameObject src = SourceObject(original);
            if (src == null) return Cloner.CloneNonGameObject(original);
            return Cloner.CloneGameObject(original, parent, true, position, rotation, true);
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)Instantiate((Object)original);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            return (T)Instantiate((Object)original, position, rotation, null);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
        {
            return (T)Instantiate((Object)original, position, rotation, parent);
        }

        static void CheckOriginal(Object original)
        {
            if (original == null)
                throw new ArgumentException("The Object you want to instantiate is null.");
        }

        static GameObject SourceObject(Object original)
        {
            GameObject go = original as GameObject;
            if (go != null) return go;
            Component c = original as Component;
            return c != null ? c.gameObject : null;
        }
    }
}
