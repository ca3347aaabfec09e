// Stand-in for Unity's GameObject: components, activation with Awake/OnEnable/OnDisable, tags, layers, scene membership, finds and messages.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public enum SendMessageOptions
    {
        RequireReceiver = 0,
        DontRequireReceiver = 1
    }

    public sealed class GameObject : Object
    {
        static readonly List<GameObject> s_roots = new List<GameObject>();

        internal readonly List<Component> m_components = new List<Component>();
        Transform m_transform;
        bool m_activeSelf = true;
        int m_layer;
        string m_tag = "Untagged";
        internal int m_sceneHandle;
        internal bool m_isPrefab;

        public GameObject() : this("New Game Object") { }

        public GameObject(string name) : this(name, null) { }

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            m_isPrefab = PlayerLoop.BuildingPrefab;
            m_sceneHandle = m_isPrefab ? 0 : SceneManager.CreationSceneHandle;
            m_transform = new Transform();
            AttachComponent(m_transform);
            s_roots.Add(this);
            if (components != null)
            {
                foreach (Type t in components) AddComponent(t);
            }
        }

        // ---- basic properties ----

        public Transform transform { get { return m_transform; } }

        public GameObject gameObject { get { return this; } }

        public int layer
        {
            get { return m_layer; }
            // Any int is stored as the layer here, whereas Unity allows only 0 to 31 and rejects
            // other values with an error.
            set { m_layer = value; }
        }

        public string tag
        {
            get { return m_tag; }
            // Any string is taken as a tag here, and null or empty becomes "Untagged". Unity
            // accepts only tags defined in the project and raises an error for any other.
            set { m_tag = string.IsNullOrEmpty(value) ? "Untagged" : value; }
        }

        public bool CompareTag(string tag) { return m_tag == tag; }

        public Scene scene
        {
            get
            {
                if (m_destroyed) return new Scene(0);
                GameObject root = m_transform.root.gameObject;
                return new Scene(root.m_sceneHandle);
            }
        }

        // ---- activation ----

        public bool activeSelf { get { return m_activeSelf; } }

        public bool activeInHierarchy
        {
            get
            {
                if (m_destroyed || m_isPrefab) return false;
                Transform t = m_transform;
                while (t != null)
                {
                    if (!t.gameObject.m_activeSelf) return false;
                    t = t.parent;
                }
                return true;
            }
        }

        public void SetActive(bool value)
        {
            if (m_destroyed || value == m_activeSelf) return;
            bool was = activeInHierarchy;
            m_activeSelf = value;
            bool now = activeInHierarchy;
            if (!was && now) PlayerLoop.ActivateHierarchy(this);
            else if (was && !now) PlayerLoop.DeactivateHierarchy(this);
        }

        // Sets activeSelf without any message (Instantiate builds clones this way).
        internal void SetActiveRaw(bool value) { m_activeSelf = value; }

        // ---- hierarchy bookkeeping ----

        internal static void AddRoot(GameObject go)
        {
            if (!s_roots.Contains(go)) s_roots.Add(go);
        }

        internal static void RemoveRoot(GameObject go)
        {
            s_roots.Remove(go);
        }

        internal static List<GameObject> RootList { get { return s_roots; } }

        internal static List<GameObject> RootsInOrder()
        {
            List<GameObject> list = new List<GameObject>();
            foreach (GameObject go in s_roots)
            {
                if (!go.m_destroyed && !go.m_isPrefab) list.Add(go);
            }
            return list;
        }

        internal static void ClearRoots() { s_roots.Clear(); }

        // Replaces the Transform with another (a RectTransform asked by a UI object), keeping place and hierarchy.
        internal void ReplaceTransform(Transform t)
        {
            Transform old = m_transform;
            t.m_gameObject = this;
            t.TakeOver(old);
            int index = m_components.IndexOf(old);
            if (index >= 0) m_components[index] = t;
            else m_components.Insert(0, t);
            m_transform = t;
            MarkDead(old);
        }

        // ---- components ----

        void AttachComponent(Component c)
        {
            c.m_gameObject = this;
            m_components.Add(c);
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type componentType)
        {
            if (m_destroyed) return null;
            if (componentType.IsAbstract || !typeof(Component).IsAssignableFrom(componentType))
            {
                Debug.LogError("AddComponent asking for invalid type " + componentType.Name);
                return null;
            }
            if (typeof(Transform).IsAssignableFrom(componentType))
            {
                if (componentType.IsInstanceOfType(m_transform)) return m_transform;
                Transform t = (Transform)Activator.CreateInstance(componentType, true);
                ReplaceTransform(t);
                return t;
            }
            foreach (RequireComponent req in componentType.GetCustomAttributes(typeof(RequireComponent), true))
            {
                foreach (Type rt in new[] { req.m_Type0, req.m_Type1, req.m_Type2 })
                {
                    if (rt != null && rt != componentType && GetComponent(rt) == null && !rt.IsAbstract) AddComponent(rt);
                }
            }
            Component c = (Component)Activator.CreateInstance(componentType, true);
            AttachComponent(c);
            SerializedFields.FillNulls(c);
            PlayerLoop.Register(c);
            if (!PlayerLoop.SuspendActivation && activeInHierarchy) PlayerLoop.AwakeAndEnable(c);
            return c;
        }

        // Used by Instantiate: attaches a fresh instance without running its messages.
        internal Component AddComponentRaw(Type componentType)
        {
            Component c = (Component)Activator.CreateInstance(componentType, true);
            AttachComponent(c);
            PlayerLoop.Register(c);
            return c;
        }

        internal void RemoveComponent(Component c)
        {
            m_components.Remove(c);
        }

        public T GetComponent<T>()
        {
            return (T)(object)GetComponent(typeof(T));
        }

        public Component GetComponent(Type type)
        {
            for (int i = 0; i < m_components.Count; i++)
            {
                Component c = m_components[i];
                if (!c.m_destroyed && type.IsInstanceOfType(c)) return c;
            }
            return null;
        }

        public T[] GetComponents<T>()
        {
            List<T> list = new List<T>();
            CollectComponents(typeof(T), list);
            return list.ToArray();
        }

        internal void CollectComponents<T>(Type type, List<T> list)
        {
            for (int i = 0; i < m_components.Count; i++)
            {
                Component c = m_components[i];
                if (!c.m_destroyed && type.IsInstanceOfType(c)) list.Add((T)(object)c);
            }
        }

        public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }

        public T GetComponentInChildren<T>(bool includeInactive)
        {
            return (T)(object)GetComponentInChildren(typeof(T), includeInactive);
        }

        public Component GetComponentInChildren(Type type, bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy) return null;
            Component c = GetComponent(type);
            if (c != null) return c;
            foreach (Transform child in m_transform.ChildList())
            {
                if (!includeInactive && !child.gameObject.m_activeSelf) continue;
                c = child.gameObject.GetComponentInChildren(type, includeInactive);
                if (c != null) return c;
            }
            return null;
        }

        public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            List<T> list = new List<T>();
            CollectInChildren(typeof(T), includeInactive, list);
            return list.ToArray();
        }

        void CollectInChildren<T>(Type type, bool includeInactive, List<T> list)
        {
            if (!includeInactive && !activeInHierarchy) return;
            CollectComponents(type, list);
            foreach (Transform child in m_transform.ChildList())
            {
                if (!includeInactive && !child.gameObject.m_activeSelf) continue;
                child.gameObject.CollectInChildren(type, includeInactive, list);
            }
        }

        public T GetComponentInParent<T>() { return GetComponentInParent<T>(false); }

        public T GetComponentInParent<T>(bool includeInactive)
        {
            return (T)(object)GetComponentInParent(typeof(T), includeInactive);
        }

        public Component GetComponentInParent(Type type, bool includeInactive)
        {
            Transform t = m_transform;
            while (t != null)
            {
                if (includeInactive || t.gameObject.activeInHierarchy)
                {
                    Component c = t.gameObject.GetComponent(type);
                    if (c != null) return c;
                }
                t = t.parent;
            }
            return null;
        }

        // ---- finds ----

        public static GameObject Find(string name)
        {
            if (string.IsNullOrEmpty(name)) return null;
            bool rootOnly = name.StartsWith("/");
            string[] parts = name.Trim('/').Split('/');
            foreach (GameObject go in AllGameObjects())
            {
                if (!go.activeInHierarchy || go.name != parts[parts.Length - 1]) continue;
                Transform t = go.m_transform;
                bool ok = true;
                for (int i = parts.Length - 2; i >= 0; i--)
                {
                    t = t.parent;
                    if (t == null || t.name != parts[i]) { ok = false; break; }
                }
                if (ok && rootOnly && t.parent != null) ok = false;
                if (ok) return go;
            }
            return null;
        }

        public static GameObject FindWithTag(string tag) { return FindGameObjectWithTag(tag); }

        /// <summary>
        /// A tag that is not defined simply finds nothing in this stub, whereas Unity throws a
        /// UnityException for a tag missing from the project's tag list.
        /// </summary>
        public static GameObject FindGameObjectWithTag(string tag)
        {
            foreach (GameObject go in AllGameObjects())
            {
                if (go.m_tag == tag && go.activeInHierarchy) return go;
            }
            return null;
        }

        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            List<GameObject> list = new List<GameObject>();
            foreach (GameObject go in AllGameObjects())
            {
                if (go.m_tag == tag && go.activeInHierarchy) list.Add(go);
            }
            return list.ToArray();
        }

        // ---- messages ----

        public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }
        public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }
        public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }

        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            bool received = activeInHierarchy && Messages.SendToObject(this, methodName, value, false);
            if (!received && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }

        public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options)
        {
            bool received = Broadcast(methodName, parameter);
            if (!received && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("BroadcastMessage " + methodName + " has no receiver!");
        }

        bool Broadcast(string methodName, object parameter)
        {
            if (!activeInHierarchy) return false;
            bool received = Messages.SendToObject(this, methodName, parameter, false);
            foreach (Transform child in m_transform.ChildList())
            {
                if (child.gameObject.Broadcast(methodName, parameter)) received = true;
            }
            return received;
        }
    }
}
