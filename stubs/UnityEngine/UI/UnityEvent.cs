// Stand-in for Unity's UnityEvent family: runtime listeners kept in order and called by Invoke (no persistent calls).
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    [Serializable]
    public abstract class UnityEventBase
    {
        // Runtime listeners are not serialized, so a cloned event starts without them, as in Unity.
        [NonSerialized]
        private List<Delegate> m_Calls;

        protected void AddCall(Delegate call)
        {
            if (call == null)
            {
                return;
            }
            if (m_Calls == null)
            {
                m_Calls = new List<Delegate>();
            }
            m_Calls.Add(call);
        }

        protected void RemoveCall(Delegate call)
        {
            if (call == null || m_Calls == null)
            {
                return;
            }
            m_Calls.RemoveAll(d => d.Target == call.Target && d.Method == call.Method);
        }

        public void RemoveAllListeners()
        {
            if (m_Calls != null)
            {
                m_Calls.Clear();
            }
        }

        // Listeners added or removed while invoking take effect from the next Invoke.
        protected Delegate[] Calls()
        {
            return m_Calls == null ? new Delegate[0] : m_Calls.FindAll(d => d != null).ToArray();
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) { AddCall(call); }
        public void RemoveListener(UnityAction call) { RemoveCall(call); }

        public void Invoke()
        {
            foreach (Delegate d in Calls())
            {
                ((UnityAction)d)();
            }
        }
    }

    [Serializable]
    public abstract class UnityEvent<T0> : UnityEventBase
    {
        /// <summary>
        /// Unity's one- and two-argument events also offer RemoveListener, but this stub gives them
        /// only AddListener, so their listeners can go only through RemoveAllListeners.
        /// </summary>
        public void AddListener(UnityAction<T0> call) { AddCall(call); }

        public void Invoke(T0 arg0)
        {
            foreach (Delegate d in Calls())
            {
                ((UnityAction<T0>)d)(arg0);
            }
        }
    }

    [Serializable]
    public abstract class UnityEvent<T0, T1> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1> call) { AddCall(call); }

        public void Invoke(T0 arg0, T1 arg1)
        {
            foreach (Delegate d in Calls())
            {
                ((UnityAction<T0, T1>)d)(arg0, arg1);
            }
        }
    }
}
