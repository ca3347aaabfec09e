// Stand-in for Unity's player loop: activation messages, one frame per Step (Start, FixedUpdate, Update, coroutines, Invoke, animation and navigation, LateUpdate, OnGUI), destruction and scene loads.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    internal static class PlayerLoop
    {
        static readonly List<MonoBehaviour> s_behaviours = new List<MonoBehaviour>();
        static readonly List<Component> s_engineComponents = new List<Component>();
        static readonly List<MonoBehaviour> s_invokers = new List<MonoBehaviour>();
        static readonly List<Object> s_pendingDestroy = new List<Object>();
        static readonly List<KeyValuePair<Object, double>> s_delayedDestroy = new List<KeyValuePair<Object, double>>();
        static readonly Dictionary<Type, bool> s_hasEngineHooks = new Dictionary<Type, bool>();

        internal static bool SuspendActivation;
        internal static bool BuildingPrefab;

        // ---- registration ----

        internal static void Register(Component c)
        {
            MonoBehaviour mb = c as MonoBehaviour;
            if (mb != null) s_behaviours.Add(mb);
            if (HasEngineHooks(c.GetType())) s_engineComponents.Add(c);
        }

        static bool HasEngineHooks(Type t)
        {
            bool has;
            if (!s_hasEngineHooks.TryGetValue(t, out has))
            {
                const BindingFlags f = BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public;
                MethodInfo u = t.GetMethod("EngineUpdate", f, null, Type.EmptyTypes, null);
                MethodInfo fu = t.GetMethod("EngineFixedUpdate", f, null, Type.EmptyTypes, null);
                has = (u != null && u.DeclaringType != typeof(Component)) || (fu != null && fu.DeclaringType != typeof(Component));
                s_hasEngineHooks[t] = has;
            }
            return has;
        }

        internal static void RegisterInvoker(MonoBehaviour mb)
        {
            if (!s_invokers.Exists(x => ReferenceEquals(x, mb))) s_invokers.Add(mb);
        }

        // ---- activation ----

        internal static void ActivateHierarchy(GameObject go)
        {
            if (SuspendActivation) return;
            foreach (Component c in go.m_components.ToArray())
            {
                if (!go.activeInHierarchy) return;
                if (!c.m_destroyed) AwakeAndEnable(c);
            }
            foreach (Transform child in go.transform.ChildList())
            {
                if (!go.activeInHierarchy) return;
                if (child.gameObject.activeSelf && !child.m_destroyed) ActivateHierarchy(child.gameObject);
            }
        }

        internal static void AwakeAndEnable(Component c)
        {
            MonoBehaviour mb = c as MonoBehaviour;
            if (mb == null || SuspendActivation) return;
            if (!mb.m_awoken)
            {
                mb.m_awoken = true;
                Messages.CallLifecycle(mb, "Awake");
            }
            if (mb.m_destroyed || !mb.gameObject.activeInHierarchy) return;
            if (mb.m_enabled && !mb.m_running)
            {
                mb.m_running = true;
                Messages.CallLifecycle(mb, "OnEnable");
            }
        }

        internal static int BehaviourCount { get { return s_behaviours.Count; } }

        // Wakes the behaviours registered from index first on whose objects are active.
        internal static void WakeRegisteredSince(int first)
        {
            for (int i = first; i < s_behaviours.Count; i++)
            {
                MonoBehaviour mb = s_behaviours[i];
                if (!mb.m_destroyed && mb.gameObject != null && mb.gameObject.activeInHierarchy) AwakeAndEnable(mb);
            }
        }

        internal static void DeactivateHierarchy(GameObject go)
        {
            foreach (Component c in go.m_components.ToArray())
            {
                MonoBehaviour mb = c as MonoBehaviour;
                if (mb == null || mb.m_destroyed) continue;
                CoroutineScheduler.StopAll(mb);
                if (mb.m_running)
                {
                    mb.m_running = false;
                    Messages.CallLifecycle(mb, "OnDisable");
                }
            }
            foreach (Transform child in go.transform.ChildList())
            {
                if (child.gameObject.activeSelf && !child.m_destroyed) DeactivateHierarchy(child.gameObject);
            }
        }

        internal static void EnabledChanged(Behaviour b)
        {
            MonoBehaviour mb = b as MonoBehaviour;
            if (mb == null || mb.m_destroyed || SuspendActivation || mb.gameObject == null || !mb.gameObject.activeInHierarchy) return;
            if (mb.m_enabled && !mb.m_running)
            {
                if (!mb.m_awoken)
                {
                    mb.m_awoken = true;
                    Messages.CallLifecycle(mb, "Awake");
                }
                mb.m_running = true;
                Messages.CallLifecycle(mb, "OnEnable");
            }
            else if (!mb.m_enabled && mb.m_running)
            {
                mb.m_running = false;
                Messages.CallLifecycle(mb, "OnDisable");
            }
        }

        // ---- destruction ----

        internal static void DestroyAtEndOfFrame(Object obj)
        {
            if (obj.m_destroyPending) return;
            obj.m_destroyPending = true;
            s_pendingDestroy.Add(obj);
        }

        internal static void DestroyLater(Object obj, double time)
        {
            s_delayedDestroy.Add(new KeyValuePair<Object, double>(obj, time));
        }

        internal static void DestroyNow(Object obj)
        {
            if ((object)obj == null || obj.m_destroyed) return;
            GameObject go = obj as GameObject;
            if (go != null)
            {
                if (go.activeInHierarchy) DeactivateHierarchy(go);
                SendDestroy(go);
                go.transform.DetachRaw();
                MarkTree(go);
                return;
            }
            MonoBehaviour mb = obj as MonoBehaviour;
            if (mb != null)
            {
                CoroutineScheduler.StopAll(mb);
                mb.m_invokes.Clear();
                if (mb.m_running)
                {
                    mb.m_running = false;
                    Messages.CallLifecycle(mb, "OnDisable");
                }
                if (mb.m_awoken) Messages.CallLifecycle(mb, "OnDestroy");
            }
            ScriptableObject so = obj as ScriptableObject;
            if (so != null && so.m_awoken)
            {
                Messages.CallLifecycle(so, "OnDisable");
                Messages.CallLifecycle(so, "OnDestroy");
            }
            Component c = obj as Component;
            if (c != null && c.gameObject != null) c.gameObject.RemoveComponent(c);
            Object.MarkDead(obj);
        }

        static void SendDestroy(GameObject go)
        {
            foreach (Component c in go.m_components.ToArray())
            {
                MonoBehaviour mb = c as MonoBehaviour;
                if (mb == null || mb.m_destroyed) continue;
                CoroutineScheduler.StopAll(mb);
                mb.m_invokes.Clear();
                if (mb.m_awoken) Messages.CallLifecycle(mb, "OnDestroy");
            }
            foreach (Transform child in go.transform.ChildList()) SendDestroy(child.gameObject);
        }

        static void MarkTree(GameObject go)
        {
            foreach (Transform child in go.transform.ChildList()) MarkTree(child.gameObject);
            foreach (Component c in go.m_components.ToArray()) Object.MarkDead(c);
            Object.MarkDead(go);
        }

        static void ProcessDestroys()
        {
            if (s_delayedDestroy.Count > 0)
            {
                double now = Time.timeAsDouble;
                for (int i = 0; i < s_delayedDestroy.Count; i++)
                {
                    if (s_delayedDestroy[i].Value <= now + 1e-9)
                    {
                        DestroyAtEndOfFrame(s_delayedDestroy[i].Key);
                        s_delayedDestroy.RemoveAt(i);
                        i--;
                    }
                }
            }
            int guard = 0;
            while (s_pendingDestroy.Count > 0 && guard++ < 100)
            {
                Object[] batch = s_pendingDestroy.ToArray();
                s_pendingDestroy.Clear();
                foreach (Object o in batch) DestroyNow(o);
            }
        }

        // Destroys every object now (scene unloads, quit, reset). keep: objects to spare.
        internal static void DestroyRoots(Predicate<GameObject> which)
        {
            foreach (GameObject root in GameObject.RootsInOrder())
            {
                if (which(root)) DestroyNow(root);
            }
        }

        // ---- the frame ----

        static void StartPass()
        {
            foreach (MonoBehaviour mb in s_behaviours.ToArray())
            {
                if (mb.m_destroyed || !mb.m_running || mb.m_started) continue;
                mb.m_started = true;
                Messages.CallLifecycle(mb, "Start");
            }
        }

        // Runs over the behaviours that were running and started when the pass began: one enabled
        // during the pass gets the message from the next pass on, as in Unity.
        static void UpdatePass(string message)
        {
            foreach (MonoBehaviour mb in s_behaviours.FindAll(b => !b.m_destroyed && b.m_running && b.m_started))
            {
                if (mb.m_destroyed || !mb.m_running) continue;
                Messages.CallLifecycle(mb, message);
            }
        }

        // Animation and navigation update between Update and LateUpdate (Unity's PreLateUpdate); the rest after LateUpdate.
        static void EngineHooks(bool fixedStep, bool preLate = false)
        {
            foreach (Component c in s_engineComponents.ToArray())
            {
                if (c.m_destroyed || c.gameObject == null || !c.gameObject.activeInHierarchy) continue;
                if (!fixedStep && (c is Animator || c is Animation || c is UnityEngine.AI.NavMeshAgent) != preLate) continue;
                Behaviour b = c as Behaviour;
                if (b != null && !b.m_enabled) continue;
                try
                {
                    if (fixedStep) c.EngineFixedUpdate();
                    else c.EngineUpdate();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }

        static void RunInvokes()
        {
            double now = Time.timeAsDouble;
            foreach (MonoBehaviour mb in s_invokers.ToArray())
            {
                if (mb.m_destroyed || mb.m_invokes.Count == 0)
                {
                    s_invokers.RemoveAll(x => ReferenceEquals(x, mb));
                    continue;
                }
                foreach (InvokeEntry e in mb.m_invokes.ToArray())
                {
                    if (e.time > now + 1e-9 || !mb.m_invokes.Contains(e)) continue;
                    if (e.repeatRate > 0f) e.time += e.repeatRate;
                    else mb.m_invokes.Remove(e);
                    Messages.CallByName(mb, e.methodName);
                    if (mb.m_destroyed) break;
                }
            }
        }

        static void Compact()
        {
            s_behaviours.RemoveAll(b => b.m_destroyed);
            s_engineComponents.RemoveAll(c => c.m_destroyed);
        }

        internal static void Frame()
        {
            Compact();
            Time.BeginFrame();
            StandIn.InputDevice.AdvanceFrame();

            StartPass();
            while (Time.BeginFixedStep())
            {
                UpdatePass("FixedUpdate");
                EngineHooks(true);
                try
                {
                    Physics.EngineFixedStep();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
                CoroutineScheduler.RunPhase(YieldPhase.FixedUpdate);
                Time.EndFixedStep();
            }
            StartPass();
            UpdatePass("Update");
            CoroutineScheduler.RunPhase(YieldPhase.Update);
            RunInvokes();
            EngineHooks(false, true);
            UpdatePass("LateUpdate");
            EngineHooks(false);
            try
            {
                CullingGroup.EngineUpdateAll();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
            // OnGUI gets one call per frame here, after LateUpdate; Unity calls it several times a
            // frame, once for each GUI event such as layout and repaint.
            UpdatePass("OnGUI");
            CoroutineScheduler.RunPhase(YieldPhase.EndOfFrame);
            ProcessDestroys();
            Application.ProcessQuit();
            if (StandIn.Engine.Running) SceneManager.ProcessLoads();
            Time.EndFrame();
        }

        // OnApplicationQuit / OnApplicationFocus / OnApplicationPause to the behaviours of active objects.
        internal static void Broadcast(string message, object arg, bool hasArg)
        {
            foreach (MonoBehaviour mb in s_behaviours.ToArray())
            {
                if (mb.m_destroyed || mb.gameObject == null || !mb.gameObject.activeInHierarchy) continue;
                if (hasArg) Messages.CallWithArg(mb, message, arg);
                else Messages.CallLifecycle(mb, message);
            }
        }

        internal static void Reset()
        {
            DestroyRoots(g => true);
            foreach (Object o in Object.LiveSnapshot())
            {
                if (o is GameObject || o is Component) continue;
                DestroyNow(o);
            }
            Object.ClearRegistry();
            GameObject.ClearRoots();
            s_behaviours.Clear();
            s_engineComponents.Clear();
            s_invokers.Clear();
            s_pendingDestroy.Clear();
            s_delayedDestroy.Clear();
            CoroutineScheduler.Clear();
            SuspendActivation = false;
            BuildingPrefab = false;
        }
    }
}
