// Stand-in for Unity's SceneManager, Scene and AsyncOperation: scenes built from a registry of builder delegates, loaded at the end of a frame.
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine
{
    public class AsyncOperation : YieldInstruction
    {
        Action<AsyncOperation> m_completed;

        public bool isDone { get; private set; }
        public float progress { get; internal set; }
        public bool allowSceneActivation { get; set; } = true;

        internal void Complete()
        {
            progress = 1f;
            isDone = true;
            Action<AsyncOperation> cb = m_completed;
            m_completed = null;
            if (cb != null)
            {
                try
                {
                    cb(this);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Single = 0,
        Additive = 1
    }

    public struct Scene
    {
        readonly int m_Handle;

        internal Scene(int handle) { m_Handle = handle; }

        public int handle { get { return m_Handle; } }

        SceneManager.SceneData Data { get { return SceneManager.DataOf(m_Handle); } }

        public bool IsValid() { return Data != null; }

        public int buildIndex { get { SceneManager.SceneData d = Data; return d != null ? d.buildIndex : -1; } }

        public bool isLoaded { get { SceneManager.SceneData d = Data; return d != null && d.loaded; } }

        public int rootCount { get { return GetRootGameObjects().Length; } }

        public GameObject[] GetRootGameObjects()
        {
            List<GameObject> list = new List<GameObject>();
            GetRootGameObjects(list);
            return list.ToArray();
        }

        public void GetRootGameObjects(List<GameObject> rootGameObjects)
        {
            rootGameObjects.Clear();
            if (!IsValid()) return;
            foreach (GameObject go in GameObject.RootsInOrder())
            {
                if (go.m_sceneHandle == m_Handle) rootGameObjects.Add(go);
            }
        }

        public static bool operator ==(Scene lhs, Scene rhs) { return lhs.m_Handle == rhs.m_Handle; }
        public static bool operator !=(Scene lhs, Scene rhs) { return lhs.m_Handle != rhs.m_Handle; }
        public override bool Equals(object other) { return other is Scene && ((Scene)other).m_Handle == m_Handle; }
        public override int GetHashCode() { return m_Handle; }
    }

    public static class SceneManager
    {
        internal sealed class SceneData
        {
            public int handle;
            public string name;
            public string path;
            public int buildIndex;
            public bool loaded;
        }

        sealed class Registered
        {
            public int buildIndex;
            public string name;
            public Action builder;
        }

        sealed class Request
        {
            public Registered scene;
            public LoadSceneMode mode;
            public AsyncOperation op;
            public int frame;
            public int unloadHandle;
        }

        static readonly List<Registered> s_registry = new List<Registered>();
        static readonly Dictionary<int, SceneData> s_scenes = new Dictionary<int, SceneData>();
        static readonly List<SceneData> s_loaded = new List<SceneData>();
        static readonly List<Request> s_requests = new List<Request>();
        static int s_nextHandle;
        static int s_active;
        static int s_building;
        static int s_ddol;

        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;
        public static event UnityAction<Scene> sceneUnloaded;
        public static event UnityAction<Scene, Scene> activeSceneChanged;

        static SceneManager() { Reset(); }

        internal static SceneData DataOf(int handle)
        {
            SceneData d;
            return handle != 0 && s_scenes.TryGetValue(handle, out d) ? d : null;
        }

        internal static int DontDestroyHandle { get { return s_ddol; } }

        // The scene a new GameObject belongs to: the one being built, else the active one.
        internal static int CreationSceneHandle { get { return s_building != 0 ? s_building : s_active; } }

        static SceneData NewScene(string registeredName, int buildIndex)
        {
            string n = registeredName ?? "";
            int slash = n.LastIndexOf('/');
            SceneData d = new SceneData
            {
                handle = ++s_nextHandle,
                name = slash >= 0 ? n.Substring(slash + 1) : n,
                path = n.Length > 0 ? "Assets/" + n + ".unity" : "",
                buildIndex = buildIndex,
                loaded = true
            };
            s_scenes[d.handle] = d;
            return d;
        }

        internal static void Reset()
        {
            s_registry.Clear();
            s_scenes.Clear();
            s_loaded.Clear();
            s_requests.Clear();
            s_building = 0;
            s_ddol = NewScene("DontDestroyOnLoad", -1).handle;
            s_scenes[s_ddol].path = "";
            SceneData start = NewScene("Untitled", -1);
            start.path = "";
            s_loaded.Add(start);
            s_active = start.handle;
        }

        internal static void Register(int buildIndex, string name, Action builder)
        {
            s_registry.RemoveAll(r => r.buildIndex == buildIndex && buildIndex >= 0 || r.name == name);
            s_registry.Add(new Registered { buildIndex = buildIndex, name = name, builder = builder });
        }

        static string Normalize(string p)
        {
            p = (p ?? "").Replace('\\', '/');
            if (p.StartsWith("Assets/")) p = p.Substring(7);
            if (p.EndsWith(".unity")) p = p.Substring(0, p.Length - 6);
            return p;
        }

        static bool NameMatches(string registered, string asked)
        {
            string a = Normalize(registered), b = Normalize(asked);
            return a == b || a.EndsWith("/" + b) || b.EndsWith("/" + a);
        }

        static Registered Find(string name)
        {
            foreach (Registered r in s_registry)
            {
                if (Normalize(r.name) == Normalize(name)) return r;
            }
            foreach (Registered r in s_registry)
            {
                if (NameMatches(r.name, name)) return r;
            }
            return null;
        }

        static Registered Find(int buildIndex)
        {
            foreach (Registered r in s_registry)
            {
                if (r.buildIndex == buildIndex) return r;
            }
            return null;
        }

        // ---- queries ----

        public static Scene GetActiveScene() { return new Scene(s_active); }

        public static Scene GetSceneByName(string name)
        {
            foreach (SceneData d in s_loaded)
            {
                if (d.name == name || NameMatches(d.path, name)) return new Scene(d.handle);
            }
            return new Scene(0);
        }

        // ---- loading ----

        static Registered Resolve(int buildIndex)
        {
            Registered r = Find(buildIndex);
            if (r == null)
                Debug.LogError("Scene with build index: " + buildIndex + " couldn't be loaded because it has not been added to the build settings.\nTo add a scene to the build settings use the menu File->Build Settings...");
            return r;
        }

        static Registered Resolve(string name)
        {
            Registered r = Find(name);
            if (r == null)
                Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings or the AssetBundle has not been loaded.\nTo add a scene to the build settings use the menu File->Build Settings...");
            return r;
        }

        static AsyncOperation Queue(Registered r, LoadSceneMode mode, bool async)
        {
            if (r == null) return null;
            Request q = new Request { scene = r, mode = mode, frame = Time.frameCount, op = async ? new AsyncOperation() : null };
            s_requests.Add(q);
            return q.op;
        }

        public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode) { Queue(Resolve(sceneBuildIndex), mode, false); }

        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex) { return LoadSceneAsync(sceneBuildIndex, LoadSceneMode.Single); }
        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex, LoadSceneMode mode) { return Queue(Resolve(sceneBuildIndex), mode, true); }
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode) { return Queue(Resolve(sceneName), mode, true); }

        public static AsyncOperation UnloadSceneAsync(string sceneName) { return Unload(GetSceneByName(sceneName)); }

        static AsyncOperation Unload(Scene scene)
        {
            SceneData d = DataOf(scene.handle);
            if (d == null || !d.loaded || d.handle == s_ddol)
            {
                Debug.LogError("Scene to unload is invalid");
                return null;
            }
            if (s_loaded.Count <= 1)
            {
                Debug.LogError("Unloading the last loaded scene " + d.path + "(build index: " + d.buildIndex + "), is not supported. Please use SceneManager.LoadScene()/EditorSceneManager.OpenScene() to switch to another scene.");
                return null;
            }
            Request q = new Request { unloadHandle = d.handle, frame = Time.frameCount, op = new AsyncOperation() };
            s_requests.Add(q);
            return q.op;
        }

        // End of frame: performs the loads asked (sync ones at once; async ones from the next frame, held while allowSceneActivation is false).
        internal static void ProcessLoads()
        {
            while (s_requests.Count > 0)
            {
                Request q = s_requests[0];
                if (q.op != null)
                {
                    if (q.frame >= Time.frameCount) return;
                    // Progress jumps from 0 straight to 0.9 here, unlike Unity, which reports
                    // loading progress in steps before 0.9.
                    q.op.progress = 0.9f;
                    if (q.unloadHandle == 0 && !q.op.allowSceneActivation) return;
                }
                s_requests.RemoveAt(0);
                if (q.unloadHandle != 0) DoUnload(q.unloadHandle);
                else DoLoad(q.scene, q.mode);
                if (q.op != null) q.op.Complete();
                if (!StandIn.Engine.Running) return;
            }
        }

        static void Safe(Action a)
        {
            try
            {
                a();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }

        static bool Survives(GameObject root)
        {
            return root.m_sceneHandle == s_ddol || (root.hideFlags & HideFlags.DontSaveInBuild) != 0;
        }

        static void DoLoad(Registered r, LoadSceneMode mode)
        {
            StandIn.Engine.RunInitializers(RuntimeInitializeLoadType.BeforeSceneLoad);
            Scene oldActive = new Scene(s_active);
            if (mode == LoadSceneMode.Single)
            {
                List<SceneData> unloaded = new List<SceneData>(s_loaded);
                PlayerLoop.DestroyRoots(g => !Survives(g));
                s_loaded.Clear();
                foreach (SceneData d in unloaded)
                {
                    d.loaded = false;
                    UnityAction<Scene> cb = sceneUnloaded;
                    if (cb != null) Safe(() => cb(new Scene(d.handle)));
                    s_scenes.Remove(d.handle);
                }
            }
            SceneData scene = NewScene(r.name, r.buildIndex);
            scene.loaded = true;
            s_loaded.Add(scene);
            if (mode == LoadSceneMode.Single)
            {
                s_active = scene.handle;
            }
            int previous = s_building;
            s_building = scene.handle;
            try
            {
                if (r.builder != null) StandIn.Engine.Build(r.builder);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
            finally
            {
                s_building = previous;
            }
            UnityAction<Scene, LoadSceneMode> loaded = sceneLoaded;
            if (loaded != null) Safe(() => loaded(new Scene(scene.handle), mode));
            if (mode == LoadSceneMode.Single)
            {
                UnityAction<Scene, Scene> changed = activeSceneChanged;
                if (changed != null) Safe(() => changed(oldActive, new Scene(scene.handle)));
            }
            StandIn.Engine.RunInitializers(RuntimeInitializeLoadType.AfterSceneLoad);
        }

        static void DoUnload(int handle)
        {
            SceneData d = DataOf(handle);
            if (d == null || !d.loaded) return;
            PlayerLoop.DestroyRoots(g => g.m_sceneHandle == handle);
            d.loaded = false;
            s_loaded.Remove(d);
            if (s_active == handle && s_loaded.Count > 0)
            {
                s_active = s_loaded[0].handle;
                UnityAction<Scene, Scene> changed = activeSceneChanged;
                if (changed != null) Safe(() => changed(new Scene(handle), new Scene(s_active)));
            }
            UnityAction<Scene> cb = sceneUnloaded;
            if (cb != null) Safe(() => cb(new Scene(handle)));
            s_scenes.Remove(handle);
        }
    }
}
