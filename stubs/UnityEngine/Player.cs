// Stand-in for the Unity player loop (engine not available here): scenes registered by the host, lifecycle
// messages by reflection, frames paced to real time, Time, Application, Screen, Input, SystemInfo and Debug.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    internal class SceneData
    {
        public string name;
        public bool isLoaded;
        public readonly List<GameObject> roots = new List<GameObject>();
    }

    public static partial class Player
    {
        static readonly Dictionary<string, Action> s_SceneBuilders = new Dictionary<string, Action>();
        internal static readonly Dictionary<string, GameObject> s_Prefabs = new Dictionary<string, GameObject>();
        internal static readonly List<SceneData> s_Scenes = new List<SceneData>();
        internal static readonly SceneData DontDestroyScene = new SceneData { name = "DontDestroyOnLoad", isLoaded = true };
        internal static SceneData s_Active;
        static SceneData s_Loading;
        static int s_Suspend;
        internal static bool BuildingAsset;
        static bool s_RanRuntimeInit;
        public static bool QuitRequested { get; private set; }

        static readonly List<MonoBehaviour> s_Behaviours = new List<MonoBehaviour>();
        static readonly List<KeyValuePair<Object, float>> s_DestroyQueue = new List<KeyValuePair<Object, float>>();
        static readonly List<Tuple<AsyncOperation, string, LoadSceneMode>> s_SceneLoads = new List<Tuple<AsyncOperation, string, LoadSceneMode>>();
        static readonly Stopwatch s_Clock = Stopwatch.StartNew();
        static double s_LastFrame;

        internal static SceneData SceneForNewObjects { get { return s_Loading ?? s_Active; } }
        internal static bool LifecycleSuspended { get { return s_Suspend > 0; } }

        // ---- host API ----
        public static void RegisterScene(string name, Action build) { s_SceneBuilders[name] = build; }
        public static GameObject RegisterPrefab(string path, Func<GameObject> build)
        {
            BuildingAsset = true;
            try { return s_Prefabs[path] = build(); }
            finally { BuildingAsset = false; }
        }
        public static void Start(string firstScene)
        {
            if (s_Active == null) s_Scenes.Add(DontDestroyScene);
            LoadSceneNow(firstScene, LoadSceneMode.Single);
            RunFrames(1);
        }
        public static void RunFrames(int count) { for (int i = 0; i < count && !QuitRequested; i++) Frame(); }
        public static void RunFor(float seconds)
        {
            var end = s_Clock.Elapsed.TotalSeconds + seconds;
            while (s_Clock.Elapsed.TotalSeconds < end && !QuitRequested) Frame();
        }
        public static bool RunUntil(Func<bool> done, float timeout)
        {
            var end = s_Clock.Elapsed.TotalSeconds + timeout;
            while (!done()) { if (s_Clock.Elapsed.TotalSeconds > end || QuitRequested) return false; Frame(); }
            return true;
        }

        // ---- lifecycle ----
        sealed class Resume : IDisposable { public void Dispose() { s_Suspend--; } }
        internal static IDisposable SuspendLifecycle() { s_Suspend++; return new Resume(); }

        static readonly Dictionary<Tuple<Type, string>, MethodInfo> s_Methods = new Dictionary<Tuple<Type, string>, MethodInfo>();
        static MethodInfo FindMessage(Type type, string message)
        {
            var key = Tuple.Create(type, message);
            MethodInfo m;
            if (s_Methods.TryGetValue(key, out m)) return m;
            for (var t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject); t = t.BaseType)
            {
                m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(x => x.Name == message && x.GetParameters().Length <= 1);
                if (m != null) break;
            }
            return s_Methods[key] = m;
        }
        internal static object SendMessage(Object target, string message, object arg = null)
        {
            if (!(target is MonoBehaviour) && !(target is ScriptableObject)) return null;
            var m = FindMessage(target.GetType(), message);
            if (m == null) return null;
            try { return m.Invoke(target, m.GetParameters().Length == 1 ? new[] { arg } : null); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); return null; }
        }

        static IEnumerable<Component> ComponentsOf(GameObject go)
        {
            foreach (var c in go.m_Components.ToList()) yield return c;
            foreach (Transform child in go.transform)
                if (child.gameObject.m_ActiveSelf) foreach (var c in ComponentsOf(child.gameObject)) yield return c;
        }
        internal static void Activate(GameObject go)
        {
            if (LifecycleSuspended) return;
            foreach (var c in ComponentsOf(go)) if (c.gameObject.activeInHierarchy) AwakeAndEnable(c);
        }
        internal static void Deactivate(GameObject go)
        {
            foreach (var c in ComponentsOf(go))
            {
                SendDisable(c);
                (c as MonoBehaviour)?.StopAllCoroutines();
            }
        }
        internal static void AwakeAndEnable(Component c)
        {
            if (LifecycleSuspended || c.m_Destroyed) return;
            if (!c.m_Awoken)
            {
                c.m_Awoken = true;
                SendMessage(c, "Awake");
                if (c.m_Destroyed || !c.gameObject.activeInHierarchy) return;
            }
            if (c is Behaviour b && b.enabled && !c.m_EnabledSent)
            {
                c.m_EnabledSent = true;
                if (c is MonoBehaviour mb && !s_Behaviours.Contains(mb)) s_Behaviours.Add(mb);
                SendMessage(c, "OnEnable");
            }
        }
        internal static void SendDisable(Component c)
        {
            if (!c.m_EnabledSent) return;
            c.m_EnabledSent = false;
            SendMessage(c, "OnDisable");
        }
        internal static void SendDestroy(Component c)
        {
            if (c.m_Awoken) SendMessage(c, "OnDestroy");
            var mb = c as MonoBehaviour;
            if (mb == null) return;
            mb.StopAllCoroutines();
            s_Behaviours.Remove(mb);
        }
        internal static void QueueDestroy(Object obj, float t) { s_DestroyQueue.Add(new KeyValuePair<Object, float>(obj, Time.time + t)); }

        // ---- frame ----
        static void Frame()
        {
            // A targetFrameRate of zero or below still paces frames here, at 30 per second. In
            // Unity, -1 means the platform's default rate instead.
            var frameTime = 1.0 / (Application.targetFrameRate > 0 ? Application.targetFrameRate : 30);
            var wait = s_LastFrame + frameTime - s_Clock.Elapsed.TotalSeconds;
            if (wait > 0) System.Threading.Thread.Sleep(TimeSpan.FromSeconds(wait));
            var now = s_Clock.Elapsed.TotalSeconds;
            Time.unscaledDeltaTime = s_LastFrame == 0 ? (float)frameTime : (float)Math.Min(now - s_LastFrame, 1.0 / 3);
            s_LastFrame = now;
            // deltaTime always equals unscaledDeltaTime in this stub, since it has no
            // Time.timeScale. In Unity, deltaTime is scaled by timeScale.
            Time.deltaTime = Time.unscaledDeltaTime;
            Time.time += Time.deltaTime;
            Time.frameCount++;

            foreach (var l in s_SceneLoads.ToList())
            {
                var op = l.Item1;
                if (op.m_Progress < 0.9f) { op.m_Progress = 0.9f; continue; }
                if (!op.allowSceneActivation) continue;
                s_SceneLoads.Remove(l);
                LoadSceneNow(l.Item2, l.Item3);
                op.m_IsDone = true;
            }
            var live = s_Behaviours.ToList();
            foreach (var mb in live)
            {
                if (!mb.m_EnabledSent || mb.m_Started) continue;
                mb.m_Started = true;
                if (SendMessage(mb, "Start") is IEnumerator routine && mb.m_EnabledSent) mb.StartCoroutine(routine);
            }
            foreach (var mb in live) if (mb.m_EnabledSent && mb.m_Started) SendMessage(mb, "Update");
            StepCoroutines(false);
            foreach (var mb in s_Behaviours.ToList()) if (mb.m_EnabledSent && mb.m_Started) SendMessage(mb, "LateUpdate");
            GUI.s_Drawn.Clear();
            foreach (var mb in s_Behaviours.ToList()) if (mb.m_EnabledSent && mb.m_Started) SendMessage(mb, "OnGUI");
            GUI.s_Clicks.Clear();
            StepCoroutines(true);
            Input.s_KeysDown.Clear();
            foreach (var d in s_DestroyQueue.Where(x => x.Value <= Time.time).ToList())
            {
                s_DestroyQueue.Remove(d);
                if (d.Key) d.Key.DestroyNow();
            }
        }
        static void StepCoroutines(bool endOfFrame)
        {
            foreach (var mb in s_Behaviours.ToList())
                foreach (var co in mb.m_Coroutines.ToList())
                    if (co.Ready(endOfFrame)) co.Step();
        }

        // ---- scenes ----
        internal static AsyncOperation LoadSceneAsync(string name, LoadSceneMode mode)
        {
            var op = new AsyncOperation();
            s_SceneLoads.Add(Tuple.Create(op, name, mode));
            return op;
        }
        static void LoadSceneNow(string name, LoadSceneMode mode)
        {
            Action build;
            if (!s_SceneBuilders.TryGetValue(name, out build))
            {
                Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings");
                return;
            }
            if (mode == LoadSceneMode.Single)
                foreach (var s in s_Scenes.Where(s => s != DontDestroyScene).ToList()) UnloadSceneNow(s);
            var scene = new SceneData { name = name };
            s_Scenes.Add(scene);
            s_Loading = scene;
            using (SuspendLifecycle()) build();
            s_Loading = null;
            scene.isLoaded = true;
            if (s_Active == null || mode == LoadSceneMode.Single) s_Active = scene;
            foreach (var root in scene.roots.ToList()) root.ActivateIfNeeded();
            if (!s_RanRuntimeInit)
            {
                s_RanRuntimeInit = true;
                // As Unity: the game's script assemblies (those built against the engine), not every loaded one.
                foreach (var m in AppDomain.CurrentDomain.GetAssemblies().Where(a => a.GetReferencedAssemblies().Any(r => r.Name == "UnityEngine")).SelectMany(SafeTypes)
                    .SelectMany(t => t.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
                    .Where(m => m.IsDefined(typeof(RuntimeInitializeOnLoadMethodAttribute), false)))
                    m.Invoke(null, null);
            }
        }
        static IEnumerable<Type> SafeTypes(Assembly a)
        {
            try { return a.GetTypes(); } catch (ReflectionTypeLoadException e) { return e.Types.Where(t => t != null); }
        }
        internal static void UnloadSceneNow(SceneData scene)
        {
            foreach (var root in scene.roots.ToList()) root.DestroyNow();
            scene.isLoaded = false;
            s_Scenes.Remove(scene);
            if (s_Active == scene) s_Active = s_Scenes.LastOrDefault(s => s != DontDestroyScene);
        }
        internal static List<SceneData> LoadedScenes { get { return s_Scenes.Where(s => s != DontDestroyScene).ToList(); } }

        internal static void Quit()
        {
            foreach (var mb in s_Behaviours.ToList()) SendMessage(mb, "OnApplicationQuit");
            QuitRequested = true;
        }
        public static void Pause(bool paused) { foreach (var mb in s_Behaviours.ToList()) SendMessage(mb, "OnApplicationPause", paused); }
    }

    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
        public static float unscaledDeltaTime { get; internal set; }
        public static int frameCount { get; internal set; }
    }

    public static class Application
    {
        static string Env(string name, string fallback) { var v = Environment.GetEnvironmentVariable(name); return string.IsNullOrEmpty(v) ? fallback : v; }
        static string s_Persistent;
        public static string persistentDataPath
        {
            get
            {
                // The default is a fixed folder under the system temp directory, unless
                // UNITY_PERSISTENT_DATA_PATH is set. Unity builds the path from the company and
                // product names instead.
                if (s_Persistent == null) { s_Persistent = Env("UNITY_PERSISTENT_DATA_PATH", Path.Combine(Path.GetTempPath(), "kl-player")); Directory.CreateDirectory(s_Persistent); }
                return s_Persistent;
            }
        }
        // The project's Assets folder: UNITY_DATA_PATH, else the nearest "Assets" folder above the program.
        public static string dataPath
        {
            get
            {
                var dir = new DirectoryInfo(AppContext.BaseDirectory);
                while (dir != null && !Directory.Exists(Path.Combine(dir.FullName, "Assets"))) dir = dir.Parent;
                return Env("UNITY_DATA_PATH", Path.Combine(dir == null ? AppContext.BaseDirectory : dir.FullName, "Assets"));
            }
        }
        public static string streamingAssetsPath { get { return Path.Combine(dataPath, "StreamingAssets"); } }
        public static SystemLanguage systemLanguage
        {
            // The language comes from UNITY_SYSTEM_LANGUAGE (English when unset), not from the
            // operating system as in Unity. A name that does not parse gives Unknown.
            get { SystemLanguage l; return Enum.TryParse(Env("UNITY_SYSTEM_LANGUAGE", "English"), out l) ? l : SystemLanguage.Unknown; }
        }
        public static string identifier { get { return Env("UNITY_APP_IDENTIFIER", "com.example.klotski"); } }
        /// <summary>
        /// These three are fixed values in this stub: always LinuxPlayer, never mobile, always
        /// playing. Unity reports the real platform, and isPlaying is false in the Editor outside
        /// Play mode.
        /// </summary>
        public static RuntimePlatform platform { get { return RuntimePlatform.LinuxPlayer; } }
        public static bool isMobilePlatform { get { return false; } }
        public static bool isPlaying { get { return true; } }
        /// <summary>
        /// Starts at 30 here. Unity's default is -1.
        /// </summary>
        public static int targetFrameRate { get; set; } = 30;
        /// <summary>
        /// Only logs the URL. Unity opens it in the system browser.
        /// </summary>
        public static void OpenURL(string url) { Debug.Log("Application.OpenURL: " + url); }
        /// <summary>
        /// Sends OnApplicationQuit at once and sets QuitRequested, which only ends the RunFrames,
        /// RunFor and RunUntil loops. Unity ends the player instead.
        /// </summary>
        public static void Quit() { Debug.Log("Application.Quit"); Player.Quit(); }
    }

    public static class Screen
    {
        /// <summary>
        /// The size comes from UNITY_SCREEN_WIDTH and UNITY_SCREEN_HEIGHT, or 720 by 1280 when
        /// unset or not an integer. Unity reports the real display size.
        /// </summary>
        public static int width { get { int v; return int.TryParse(Environment.GetEnvironmentVariable("UNITY_SCREEN_WIDTH"), out v) ? v : 720; } }
        public static int height { get { int v; return int.TryParse(Environment.GetEnvironmentVariable("UNITY_SCREEN_HEIGHT"), out v) ? v : 1280; } }
    }

    public static class SystemInfo
    {
        /// <summary>
        /// Comes from UNITY_DEVICE_ID, or else from a fixed string, so every run of the stub shares
        /// one identifier. Unity derives it from the device.
        /// </summary>
        public static string deviceUniqueIdentifier { get { return Environment.GetEnvironmentVariable("UNITY_DEVICE_ID") ?? "0123456789abcdef0123456789abcdef"; } }
    }

    public static class Input
    {
        internal static readonly HashSet<KeyCode> s_KeysDown = new HashSet<KeyCode>();
        public static bool GetKeyDown(KeyCode key) { return s_KeysDown.Contains(key); }
    }

    public static class Debug
    {
        static void Write(string level, object message) { Console.Error.WriteLine(level + message); }
        public static void Log(object message) { Write("", message); }
        /// <summary>
        /// The context argument is ignored by all the overloads that take one. In Unity, the
        /// context is the object the Editor highlights when the entry is selected.
        /// </summary>
        public static void Log(object message, Object context) { Write("", message); }
        public static void LogFormat(string format, params object[] args) { Write("", string.Format(format, args)); }
        public static void LogWarning(object message) { Write("Warning: ", message); }
        public static void LogWarning(object message, Object context) { Write("Warning: ", message); }
        public static void LogWarningFormat(string format, params object[] args) { Write("Warning: ", string.Format(format, args)); }
        public static void LogError(object message) { Write("Error: ", message); }
        public static void LogError(object message, Object context) { Write("Error: ", message); }
        public static void LogErrorFormat(string format, params object[] args) { Write("Error: ", string.Format(format, args)); }
        public static void LogException(Exception exception) { Write("Exception: ", exception); }
        public static void LogException(Exception exception, Object context) { Write("Exception: ", exception); }
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene
    {
        internal SceneData m_Data;
        internal Scene(SceneData data) { m_Data = data; }
        public string name { get { return m_Data == null ? null : m_Data.name; } }
    }

    public static class SceneManager
    {
        public static int sceneCount { get { return Player.LoadedScenes.Count; } }
        public static Scene GetActiveScene() { return new Scene(Player.s_Active); }
        public static Scene GetSceneAt(int index) { return new Scene(Player.LoadedScenes[index]); }
        public static Scene GetSceneByName(string name) { return new Scene(Player.LoadedScenes.FirstOrDefault(s => s.name == name)); }
        public static bool SetActiveScene(Scene scene) { if (scene.m_Data == null) return false; Player.s_Active = scene.m_Data; return true; }
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode) { return Player.LoadSceneAsync(sceneName, mode); }
        public static bool UnloadScene(string sceneName) { var s = Player.LoadedScenes.FirstOrDefault(x => x.name == sceneName); if (s != null) Player.UnloadSceneNow(s); return s != null; }
    }
}
