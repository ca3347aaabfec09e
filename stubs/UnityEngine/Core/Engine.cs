// Stand-in for the engine's outer control: reset, stepping frames, scene and prefab registries, application messages for the host and tests.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace StandIn
{
    public static class Engine
    {
        static readonly List<string> s_logLines = new List<string>();
        static bool s_initBefore, s_initAfter;
        static List<KeyValuePair<MethodInfo, RuntimeInitializeLoadType>> s_initializers;
        static int s_scannedAssemblies = -1;

        static Engine() { Running = true; }

        // Every Debug message since the last Reset, as printed ("[Log] ...", "[Warning] ...", "[Error] ...", "[Exception] ...").
        public static List<string> LogLines { get { return s_logLines; } }

        // Application.Quit was called.
        public static bool QuitRequested { get; internal set; }

        // False once a quit went through (not cancelled).
        public static bool Running { get; internal set; }

        public static void Reset()
        {
            PlayerLoop.Reset();
            SceneManager.Reset();
            Resources.Reset();
            UnityEngine.Time.Reset();
            Application.Reset();
            Screen.Reset();
            QualitySettings.Reset();
            InputDevice.Clear();
            PlayerPrefs.Reload();
            Physics.ResetState();
            NavMeshMarks.Clear();
            MediaEngine.Reset();
            UnityEngine.Random.InitState(0);
            QuitRequested = false;
            Running = true;
            s_initBefore = false;
            s_initAfter = false;
            lock (s_logLines) s_logLines.Clear();
        }

        public static void Step(int frames = 1)
        {
            for (int i = 0; i < frames; i++)
            {
                RunInitializers(RuntimeInitializeLoadType.BeforeSceneLoad);
                RunInitializers(RuntimeInitializeLoadType.AfterSceneLoad);
                PlayerLoop.Frame();
            }
        }

        // Runs builder as a scene load does: the objects it makes wake (Awake, OnEnable) only once it has
        // returned and their fields are set, in creation order; then the components it added to objects
        // that were already awake.
        public static void Build(Action builder)
        {
            HashSet<GameObject> before = new HashSet<GameObject>(GameObject.RootList);
            int registered = PlayerLoop.BehaviourCount;
            bool was = PlayerLoop.SuspendActivation;
            PlayerLoop.SuspendActivation = true;
            try
            {
                builder();
            }
            finally
            {
                PlayerLoop.SuspendActivation = was;
            }
            if (was) return;
            foreach (GameObject root in GameObject.RootsInOrder())
            {
                if (!before.Contains(root) && root.activeSelf && !root.m_destroyed) PlayerLoop.ActivateHierarchy(root);
            }
            PlayerLoop.WakeRegisteredSince(registered);
        }

        public static void RegisterScene(int buildIndex, string name, Action builder)
        {
            SceneManager.Register(buildIndex, name, builder);
        }

        public static void RegisterPrefab(string resourcesPath, Func<GameObject> builder)
        {
            Resources.RegisterPrefab(resourcesPath, builder);
        }

        // Loads the scene at once (as before the first frame) and runs one frame so it is in place and started.
        public static void LoadScene(int buildIndex)
        {
            SceneManager.LoadScene(buildIndex, LoadSceneMode.Single);
            SceneManager.ProcessLoads();
            Step(1);
        }

        public static void SendApplicationFocus(bool focus)
        {
            Application.isFocused = focus;
            PlayerLoop.Broadcast("OnApplicationFocus", focus, true);
        }

        public static void SendApplicationPause(bool pause)
        {
            PlayerLoop.Broadcast("OnApplicationPause", pause, true);
        }

        // [RuntimeInitializeOnLoadMethod] statics, once per Reset: BeforeSceneLoad ones before the first load, the rest after it.
        internal static void RunInitializers(RuntimeInitializeLoadType phase)
        {
            bool before = phase == RuntimeInitializeLoadType.BeforeSceneLoad;
            if (before ? s_initBefore : s_initAfter) return;
            if (before) s_initBefore = true;
            else s_initAfter = true;
            foreach (KeyValuePair<MethodInfo, RuntimeInitializeLoadType> m in Initializers())
            {
                // Every load type other than AfterSceneLoad falls into the early batch and runs in
                // the order the scan found it. Unity instead runs SubsystemRegistration,
                // AfterAssembliesLoaded and BeforeSplashScreen methods in their own stages ahead
                // of BeforeSceneLoad.
                bool early = m.Value != RuntimeInitializeLoadType.AfterSceneLoad;
                if (early != before) continue;
                try
                {
                    m.Key.Invoke(null, null);
                }
                catch (TargetInvocationException e)
                {
                    Debug.LogException(e.InnerException ?? e);
                }
            }
        }

        static List<KeyValuePair<MethodInfo, RuntimeInitializeLoadType>> Initializers()
        {
            Assembly[] assemblies = AppDomain.CurrentDomain.GetAssemblies();
            if (s_initializers != null && s_scannedAssemblies == assemblies.Length) return s_initializers;
            s_scannedAssemblies = assemblies.Length;
            s_initializers = new List<KeyValuePair<MethodInfo, RuntimeInitializeLoadType>>();
            foreach (Assembly a in assemblies)
            {
                string n = a.GetName().Name;
                if (n.StartsWith("System") || n.StartsWith("Microsoft") || n == "mscorlib" || n == "netstandard" || n.StartsWith("Newtonsoft") || n.StartsWith("xunit")) continue;
                Type[] types;
                try
                {
                    types = a.GetTypes();
                }
                catch (ReflectionTypeLoadException e)
                {
                    types = e.Types;
                }
                foreach (Type t in types)
                {
                    if (t == null) continue;
                    foreach (MethodInfo m in t.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (m.GetParameters().Length != 0 || m.ContainsGenericParameters) continue;
                        RuntimeInitializeOnLoadMethodAttribute attr = (RuntimeInitializeOnLoadMethodAttribute)Attribute.GetCustomAttribute(m, typeof(RuntimeInitializeOnLoadMethodAttribute));
                        if (attr != null) s_initializers.Add(new KeyValuePair<MethodInfo, RuntimeInitializeLoadType>(m, attr.loadType));
                    }
                }
            }
            return s_initializers;
        }
    }
}
