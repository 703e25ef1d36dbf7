// Stand-in for Unity's UnityEngine.SceneManagement: a scene is what the builder that the host registered for its name
// (FrameLoop.RegisterScene) makes. LoadScene runs at the end of the current frame (at once when called between frames);
// LoadSceneAsync on the next frame. A single load destroys every root object that isn't marked DontDestroyOnLoad.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single = 0, Additive = 1 }
    public enum UnloadSceneOptions { None = 0, UnloadAllEmbeddedSceneObjects = 1 }
    public enum LocalPhysicsMode { None = 0, Physics2D = 1, Physics3D = 2 }

    public struct LoadSceneParameters
    {
        public LoadSceneMode loadSceneMode { get; set; }
        public LocalPhysicsMode localPhysicsMode { get; set; }
        public LoadSceneParameters(LoadSceneMode mode) { loadSceneMode = mode; localPhysicsMode = LocalPhysicsMode.None; }
    }

    public struct Scene : IEquatable<Scene>
    {
        readonly int m_Handle;
        internal Scene(int handle) { m_Handle = handle; }
        internal int Handle => m_Handle;

        public int handle => m_Handle;
        public string name => SceneManager.Info(m_Handle)?.name;
        public string path => SceneManager.Info(m_Handle) is SceneManager.SceneInfo i ? "Assets/Scenes/" + i.name + ".unity" : null;
        public int buildIndex => SceneManager.Info(m_Handle)?.buildIndex ?? -1;
        public bool isLoaded => SceneManager.Info(m_Handle)?.loaded ?? false;
        public bool IsValid() => SceneManager.Info(m_Handle) != null;

        public static bool operator ==(Scene a, Scene b) => a.m_Handle == b.m_Handle;
        public static bool operator !=(Scene a, Scene b) => a.m_Handle != b.m_Handle;
        public bool Equals(Scene other) => m_Handle == other.m_Handle;
        public override bool Equals(object other) => other is Scene s && Equals(s);
        public override int GetHashCode() => m_Handle;
    }

    public static class SceneManager
    {
        internal sealed class SceneInfo { public string name; public int buildIndex; public bool loaded; }

        static readonly List<(string name, Action build)> s_Registered = new List<(string, Action)>();
        static readonly Dictionary<int, SceneInfo> s_Scenes = new Dictionary<int, SceneInfo>();
        static int s_NextHandle = 2;
        internal static int s_ActiveHandle = 1;
        internal const int DontDestroyHandle = -1;

        static SceneManager() { ResetScenes(); }

        public static event UnityEngine.Events.UnityAction<Scene, LoadSceneMode> sceneLoaded;
        public static event UnityEngine.Events.UnityAction<Scene> sceneUnloaded;
        public static event UnityEngine.Events.UnityAction<Scene, Scene> activeSceneChanged;

        internal static SceneInfo Info(int handle) => s_Scenes.TryGetValue(handle, out var i) ? i : null;

        internal static void Register(string name, Action build)
        {
            int i = s_Registered.FindIndex(r => r.name == name);
            if (i >= 0) s_Registered[i] = (name, build); else s_Registered.Add((name, build));
        }

        internal static void ResetScenes()
        {
            s_Scenes.Clear();
            s_Scenes[1] = new SceneInfo { name = "Untitled", buildIndex = -1, loaded = true };
            s_Scenes[DontDestroyHandle] = new SceneInfo { name = "DontDestroyOnLoad", buildIndex = -1, loaded = true };
            s_ActiveHandle = 1;
        }

        public static int sceneCount => s_Scenes.Count(s => s.Key != DontDestroyHandle && s.Value.loaded);

        public static Scene GetActiveScene() => new Scene(s_ActiveHandle);
        public static bool SetActiveScene(Scene scene)
        {
            if (!scene.IsValid() || !scene.isLoaded) return false;
            var old = GetActiveScene();
            s_ActiveHandle = scene.Handle;
            if (old != scene) activeSceneChanged?.Invoke(old, scene);
            return true;
        }
        public static Scene GetSceneAt(int index) => new Scene(s_Scenes.Where(s => s.Key != DontDestroyHandle && s.Value.loaded).ElementAt(index).Key);
        public static Scene GetSceneByName(string name) => new Scene(s_Scenes.FirstOrDefault(s => s.Key != DontDestroyHandle && s.Value.loaded && s.Value.name == name).Key);
        public static Scene GetSceneByBuildIndex(int buildIndex) => new Scene(s_Scenes.FirstOrDefault(s => s.Key != DontDestroyHandle && s.Value.loaded && s.Value.buildIndex == buildIndex).Key);

        static string NameOf(int buildIndex) => buildIndex >= 0 && buildIndex < s_Registered.Count ? s_Registered[buildIndex].name : null;

        public static void LoadScene(int sceneBuildIndex) => LoadScene(NameOf(sceneBuildIndex) ?? sceneBuildIndex.ToString(), LoadSceneMode.Single);
        public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode) => LoadScene(NameOf(sceneBuildIndex) ?? sceneBuildIndex.ToString(), mode);
        public static void LoadScene(string sceneName) => LoadScene(sceneName, LoadSceneMode.Single);
        public static Scene LoadScene(string sceneName, LoadSceneParameters parameters) { LoadScene(sceneName, parameters.loadSceneMode); return GetSceneByName(sceneName); }
        public static void LoadScene(string sceneName, LoadSceneMode mode)
        {
            if (!Exists(sceneName)) { Debug.LogError($"Scene '{sceneName}' couldn't be loaded because it has not been added to the build settings or the AssetBundle has not been loaded."); return; }
            if (FrameLoop.InTick) FrameLoop.s_AfterTick.Add(() => Load(sceneName, mode));
            else Load(sceneName, mode);
        }
        static bool Exists(string name) => s_Registered.Any(r => r.name == name || name.EndsWith("/" + r.name + ".unity") || name.EndsWith("/" + r.name));

        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex) => LoadSceneAsync(NameOf(sceneBuildIndex) ?? sceneBuildIndex.ToString(), LoadSceneMode.Single);
        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex, LoadSceneMode mode) => LoadSceneAsync(NameOf(sceneBuildIndex) ?? sceneBuildIndex.ToString(), mode);
        public static AsyncOperation LoadSceneAsync(string sceneName) => LoadSceneAsync(sceneName, LoadSceneMode.Single);
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneParameters parameters) => LoadSceneAsync(sceneName, parameters.loadSceneMode);
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            if (!Exists(sceneName)) { Debug.LogError($"Scene '{sceneName}' couldn't be loaded because it has not been added to the build settings or the AssetBundle has not been loaded."); return null; }
            var op = new AsyncOperation();
            op.m_Progress = 0.9f;
            void Try()
            {
                if (!op.allowSceneActivation) { FrameLoop.s_AfterTick.Add(Try); return; }
                Load(sceneName, mode);
                op.SetDone();
            }
            FrameLoop.s_AfterTick.Add(Try);
            return op;
        }

        public static AsyncOperation UnloadSceneAsync(int sceneBuildIndex) => UnloadSceneAsync(GetSceneByBuildIndex(sceneBuildIndex));
        public static AsyncOperation UnloadSceneAsync(string sceneName) => UnloadSceneAsync(GetSceneByName(sceneName));
        public static AsyncOperation UnloadSceneAsync(Scene scene) => UnloadSceneAsync(scene, UnloadSceneOptions.None);
        public static AsyncOperation UnloadSceneAsync(Scene scene, UnloadSceneOptions options)
        {
            if (!scene.IsValid() || scene.Handle == DontDestroyHandle || sceneCount <= 1) return null;
            var op = new AsyncOperation();
            FrameLoop.s_AfterTick.Add(() => { Unload(scene.Handle); op.SetDone(); });
            return op;
        }

        static void Unload(int handle)
        {
            foreach (var go in FrameLoop.AllGameObjects())
                if (!go.m_Destroyed && !go.IsAsset && go.transform.parent == null && !go.m_DontDestroyOnLoad && go.m_SceneHandle == handle) go.DestroyNow();
            var scene = new Scene(handle);
            if (s_Scenes.TryGetValue(handle, out var info)) info.loaded = false;
            sceneUnloaded?.Invoke(scene);
            s_Scenes.Remove(handle);
            if (s_ActiveHandle == handle)
            {
                s_ActiveHandle = s_Scenes.Keys.FirstOrDefault(k => k != DontDestroyHandle && s_Scenes[k].loaded);
            }
        }

        static void Load(string sceneName, LoadSceneMode mode)
        {
            int index = s_Registered.FindIndex(r => r.name == sceneName || sceneName.EndsWith("/" + r.name + ".unity") || sceneName.EndsWith("/" + r.name));
            var (name, build) = s_Registered[index];
            var old = GetActiveScene();
            if (mode == LoadSceneMode.Single)
                foreach (var h in s_Scenes.Keys.Where(k => k != DontDestroyHandle).ToList()) Unload(h);
            int handle = s_NextHandle++;
            s_Scenes[handle] = new SceneInfo { name = name, buildIndex = index, loaded = true };
            int prevActive = s_ActiveHandle;
            s_ActiveHandle = handle;
            try { FrameLoop.Build(build); }
            finally { if (mode == LoadSceneMode.Additive) s_ActiveHandle = prevActive; }
            var scene = new Scene(handle);
            if (mode == LoadSceneMode.Single) Time.s_LevelLoadTime = Time.s_Time;
            sceneLoaded?.Invoke(scene, mode);
            if (mode == LoadSceneMode.Single) activeSceneChanged?.Invoke(old, scene);
        }
    }
}
