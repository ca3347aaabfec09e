// Stand-in for Unity's Component, Behaviour, MonoBehaviour and ScriptableObject: lifecycle state, coroutines, Invoke and forwarding helpers.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject m_gameObject;

        public GameObject gameObject { get { return m_gameObject; } }

        public Transform transform { get { return m_gameObject != null ? m_gameObject.transform : null; } }

        internal override string GetNameInternal() { return m_gameObject != null ? m_gameObject.name : base.GetNameInternal(); }

        internal override void SetNameInternal(string value)
        {
            if (m_gameObject != null) m_gameObject.name = value;
            else base.SetNameInternal(value);
        }

        public string tag
        {
            get { return m_gameObject.tag; }
            set { m_gameObject.tag = value; }
        }

        public bool CompareTag(string tag) { return m_gameObject.CompareTag(tag); }

        // Hooks for built-in engine components; see the contract in the brief.
        protected internal virtual void EngineUpdate() { }
        protected internal virtual void EngineFixedUpdate() { }

        public T GetComponent<T>() { return m_gameObject.GetComponent<T>(); }
        public T[] GetComponents<T>() { return m_gameObject.GetComponents<T>(); }
        public T GetComponentInChildren<T>() { return m_gameObject.GetComponentInChildren<T>(false); }
        public T GetComponentInChildren<T>(bool includeInactive) { return m_gameObject.GetComponentInChildren<T>(includeInactive); }
        public T[] GetComponentsInChildren<T>() { return m_gameObject.GetComponentsInChildren<T>(false); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) { return m_gameObject.GetComponentsInChildren<T>(includeInactive); }
        public T GetComponentInParent<T>() { return m_gameObject.GetComponentInParent<T>(false); }
        public T GetComponentInParent<T>(bool includeInactive) { return m_gameObject.GetComponentInParent<T>(includeInactive); }

        public void SendMessage(string methodName) { m_gameObject.SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }
        public void SendMessage(string methodName, object value) { m_gameObject.SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }
        public void SendMessage(string methodName, object value, SendMessageOptions options) { m_gameObject.SendMessage(methodName, value, options); }
    }

    public class Behaviour : Component
    {
        internal bool m_enabled = true;

        public bool enabled
        {
            get { return m_enabled; }
            set
            {
                if (m_enabled == value) return;
                m_enabled = value;
                PlayerLoop.EnabledChanged(this);
            }
        }

        public bool isActiveAndEnabled
        {
            get { return m_enabled && !m_destroyed && m_gameObject != null && m_gameObject.activeInHierarchy; }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool m_awoken;
        internal bool m_running;     // OnEnable was sent and OnDisable not yet
        internal bool m_started;
        internal readonly List<Coroutine> m_coroutines = new List<Coroutine>();
        internal readonly List<InvokeEntry> m_invokes = new List<InvokeEntry>();

        // ---- coroutines ----

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            if (m_destroyed || m_gameObject == null || !m_gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            return CoroutineScheduler.Start(this, routine, null);
        }

        public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }

        public Coroutine StartCoroutine(string methodName, object value)
        {
            IEnumerator routine = Messages.InvokeForEnumerator(this, methodName, value);
            if (routine == null)
            {
                Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
                return null;
            }
            if (m_destroyed || !m_gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            return CoroutineScheduler.Start(this, routine, methodName);
        }

        /// <summary>
        /// Unity also has a StopCoroutine(string) overload, which this class lacks.
        /// </summary>
        public void StopCoroutine(IEnumerator routine)
        {
            if (routine == null) return;
            foreach (Coroutine c in m_coroutines.ToArray())
            {
                if (c.m_root == routine) CoroutineScheduler.Stop(c);
            }
        }

        public void StopCoroutine(Coroutine routine)
        {
            if (routine == null) return;
            if (routine.m_owner == this) CoroutineScheduler.Stop(routine);
        }

        public void StopAllCoroutines()
        {
            foreach (Coroutine c in m_coroutines.ToArray()) CoroutineScheduler.Stop(c);
        }

        // ---- Invoke ----

        public void Invoke(string methodName, float time)
        {
            m_invokes.Add(new InvokeEntry { methodName = methodName, time = Time.timeAsDouble + Math.Max(0f, time), repeatRate = -1f });
            PlayerLoop.RegisterInvoker(this);
        }

        public void InvokeRepeating(string methodName, float time, float repeatRate)
        {
            if (repeatRate <= 0.00001f && repeatRate != 0f) throw new UnityException("Invoke repeat rate has to be larger than 0.00001F)");
            m_invokes.Add(new InvokeEntry { methodName = methodName, time = Time.timeAsDouble + Math.Max(0f, time), repeatRate = repeatRate });
            PlayerLoop.RegisterInvoker(this);
        }

        public void CancelInvoke() { m_invokes.Clear(); }

        public void CancelInvoke(string methodName) { m_invokes.RemoveAll(e => e.methodName == methodName); }

        public bool IsInvoking() { return m_invokes.Count > 0; }

        public bool IsInvoking(string methodName) { return m_invokes.Exists(e => e.methodName == methodName); }
    }

    internal class InvokeEntry
    {
        public string methodName;
        public double time;
        public float repeatRate;   // negative: once
    }

    public class UnityException : Exception
    {
        public UnityException() { }
        public UnityException(string message) : base(message) { }
        public UnityException(string message, Exception innerException) : base(message, innerException) { }
    }

    public class ScriptableObject : Object
    {
        internal bool m_awoken;

        public static T CreateInstance<T>() where T : ScriptableObject
        {
            return (T)CreateInstance(typeof(T));
        }

        public static ScriptableObject CreateInstance(Type type)
        {
            ScriptableObject so = CreateRaw(type);
            if (so == null) return null;
            so.SendCreated();
            return so;
        }

        // An instance with serialized nulls filled, no messages sent yet.
        internal static ScriptableObject CreateRaw(Type type)
        {
            if (type == null || type.IsAbstract || !typeof(ScriptableObject).IsAssignableFrom(type)) return null;
            ScriptableObject so = (ScriptableObject)Activator.CreateInstance(type, true);
            SerializedFields.FillNulls(so);
            return so;
        }

        internal void SendCreated()
        {
            m_awoken = true;
            Messages.CallLifecycle(this, "Awake");
            if (!m_destroyed) Messages.CallLifecycle(this, "OnEnable");
        }
    }

}
