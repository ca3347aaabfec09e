// Stand-in for Unity's coroutines and yield instructions: resumed by the player loop after FixedUpdate, after Update and at the end of the frame.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float m_Seconds;
        public WaitForSeconds(float seconds) { m_Seconds = seconds; }
    }

    public sealed class WaitForFixedUpdate : YieldInstruction { }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current { get { return null; } }
        public bool MoveNext() { return keepWaiting; }
        public virtual void Reset() { }
    }

    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        double m_until = -1;
        public float waitTime { get; set; }

        public WaitForSecondsRealtime(float time) { waitTime = time; }

        public override bool keepWaiting
        {
            get
            {
                if (m_until < 0) m_until = Time.realtimeAsDouble + waitTime;
                if (Time.realtimeAsDouble + 1e-9 < m_until) return true;
                m_until = -1;
                return false;
            }
        }

        public override void Reset() { m_until = -1; }
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> m_Predicate;
        public WaitUntil(Func<bool> predicate) { m_Predicate = predicate; }
        public override bool keepWaiting { get { return !m_Predicate(); } }
    }

    public sealed class WaitWhile : CustomYieldInstruction
    {
        readonly Func<bool> m_Predicate;
        public WaitWhile(Func<bool> predicate) { m_Predicate = predicate; }
        public override bool keepWaiting { get { return m_Predicate(); } }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour m_owner;
        internal IEnumerator m_root;
        internal string m_methodName;
        internal bool m_finished;
        internal YieldPhase m_phase;
        internal object m_waitOn;
        internal double m_until;
        internal int m_yieldFrame;
        internal readonly List<Coroutine> m_waiters = new List<Coroutine>();

        internal Coroutine() { }
    }

    internal enum YieldPhase
    {
        Update,
        FixedUpdate,
        EndOfFrame
    }

    internal static class CoroutineScheduler
    {
        static readonly List<Coroutine> s_active = new List<Coroutine>();

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            Coroutine c = new Coroutine { m_owner = owner, m_root = routine, m_methodName = methodName };
            owner.m_coroutines.Add(c);
            s_active.Add(c);
            Advance(c);
            return c;
        }

        internal static void Stop(Coroutine c)
        {
            if (c.m_finished) return;
            c.m_finished = true;
            s_active.Remove(c);
            if (c.m_owner != null) c.m_owner.m_coroutines.Remove(c);
            Coroutine child = c.m_waitOn as Coroutine;
            if (child != null) child.m_waiters.Remove(c);
        }

        internal static void StopAll(MonoBehaviour mb)
        {
            if (mb.m_coroutines.Count == 0) return;
            foreach (Coroutine c in mb.m_coroutines.ToArray()) Stop(c);
        }

        internal static void Clear()
        {
            s_active.Clear();
        }

        static void Finish(Coroutine c)
        {
            Stop(c);
            foreach (Coroutine w in c.m_waiters.ToArray())
            {
                if (!w.m_finished && w.m_waitOn == c)
                {
                    w.m_waitOn = null;
                    Advance(w);
                }
            }
            c.m_waiters.Clear();
        }

        // Runs the routine until its next yield and records what it waits for.
        static void Advance(Coroutine c)
        {
            while (true)
            {
                if (c.m_finished) return;
                if (c.m_owner == null || c.m_owner.m_destroyed)
                {
                    Stop(c);
                    return;
                }
                bool more;
                try
                {
                    more = c.m_root.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    more = false;
                }
                if (c.m_finished) return;
                if (!more)
                {
                    Finish(c);
                    return;
                }
                object y = c.m_root.Current;
                c.m_yieldFrame = Time.frameCount;
                c.m_waitOn = y;
                c.m_phase = YieldPhase.Update;
                if (y is WaitForFixedUpdate) c.m_phase = YieldPhase.FixedUpdate;
                else if (y is WaitForEndOfFrame) c.m_phase = YieldPhase.EndOfFrame;
                else if (y is WaitForSeconds) c.m_until = Time.timeAsDouble + ((WaitForSeconds)y).m_Seconds;
                else if (y is Coroutine)
                {
                    Coroutine child = (Coroutine)y;
                    if (child.m_finished) continue;
                    child.m_waiters.Add(c);
                }
                else if (y is CustomYieldInstruction)
                {
                    // Asked at once, as Unity runs a yielded enumerator's first step in the same frame:
                    // a realtime wait counts from here.
                    if (!((CustomYieldInstruction)y).keepWaiting) continue;
                }
                else if (y is IEnumerator)
                {
                    Coroutine child = Start(c.m_owner, (IEnumerator)y, null);
                    if (child.m_finished) continue;
                    c.m_waitOn = child;
                    child.m_waiters.Add(c);
                }
                return;
            }
        }

        static bool Ready(Coroutine c, YieldPhase phase)
        {
            if (c.m_finished || c.m_phase != phase) return false;
            object y = c.m_waitOn;
            if (y is Coroutine) return false;
            if (phase == YieldPhase.Update && c.m_yieldFrame >= Time.frameCount) return false;
            if (phase == YieldPhase.FixedUpdate && c.m_yieldFrame > Time.frameCount) return false;
            if (y is WaitForSeconds) return Time.timeAsDouble + 1e-9 >= c.m_until;
            CustomYieldInstruction custom = y as CustomYieldInstruction;
            if (custom != null)
            {
                try
                {
                    return !custom.keepWaiting;
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    Stop(c);
                    return false;
                }
            }
            AsyncOperation op = y as AsyncOperation;
            if (op != null) return op.isDone;
            return true;
        }

        internal static void RunPhase(YieldPhase phase)
        {
            foreach (Coroutine c in s_active.ToArray())
            {
                if (c.m_owner == null || c.m_owner.m_destroyed)
                {
                    Stop(c);
                    continue;
                }
                if (!Ready(c, phase)) continue;
                c.m_waitOn = null;
                Advance(c);
            }
        }
    }
}
