// Stand-in for the Unity player loop and runtime services: Time, Screen, Debug, Application,
// PlayerPrefs and Input. Engine is the host-facing part: Step runs one frame, Reset drops the
// scene, and the host feeds touches through Input.SetTouches.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;

namespace UnityEngine
{
    public static class Engine
    {
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<AsyncOperation> operations = new List<AsyncOperation>();
        static readonly List<(float at, Action action)> delayed = new List<(float, Action)>();

        /// <summary>Runs one frame of dt seconds: time, Start, Update, finished loads and requests,
        /// coroutines, LateUpdate.</summary>
        public static void Step(float dt)
        {
            Time.frameCount++;
            Time.unscaledDeltaTime = dt;
            Time.realtimeSinceStartup += dt;
            Time.deltaTime = dt * Time.timeScale;
            Time.time += Time.deltaTime;

            foreach (var b in Live()) if (IsLive(b) && !b.started) { b.started = true; b.Call("Start"); }
            foreach (var b in Live()) if (IsLive(b) && b.started) b.Call("Update");

            foreach (var op in operations.Where(o => o.startFrame < Time.frameCount).ToList())
                Guard(() => { if (op.Advance()) { operations.Remove(op); op.Finish(); } });

            foreach (var d in delayed.Where(d => d.at <= Time.time).ToList()) { delayed.Remove(d); Guard(d.action); }

            foreach (var co in coroutines.ToList()) Guard(co.Step);
            coroutines.RemoveAll(c => c.done);

            foreach (var b in Live()) if (IsLive(b) && b.started) b.Call("LateUpdate");
            Input.EndFrame();
        }

        /// <summary>As in Unity, an exception is logged and the frame goes on.</summary>
        internal static void Guard(Action action)
        {
            try { action(); }
            catch (Exception e)
            {
                if (e is System.Reflection.TargetInvocationException && e.InnerException != null) e = e.InnerException;
                Debug.LogError(e.GetType().Name + ": " + e.Message + "\n" + e.StackTrace);
            }
        }

        static bool IsLive(MonoBehaviour b) => !b.destroyed && b.enabled && b.gameObject.activeInHierarchy;
        static List<MonoBehaviour> Live() => behaviours.Where(IsLive).ToList();

        /// <summary>Drops every object, coroutine, load and delayed call, as a new start of the game
        /// would.</summary>
        public static void Reset()
        {
            foreach (var b in behaviours.ToList()) if (!b.gameObject.destroyed) Object.Destroy(b.gameObject);
            behaviours.Clear(); coroutines.Clear(); operations.Clear(); delayed.Clear();
            Time.timeScale = 1;
        }

        internal static void After(float delay, Action action) => delayed.Add((Time.time + delay, action));

        internal static void Added(Component c)
        {
            if (c is MonoBehaviour b)
            {
                behaviours.Add(b);
                if (b.gameObject.activeInHierarchy) Wake(b);
            }
        }

        static void Wake(MonoBehaviour b)
        {
            if (!b.awoken) { b.awoken = true; b.Call("Awake"); }
            if (b.enabled && !b.destroyed) b.Call("OnEnable");
        }

        internal static void Removed(Component c, bool wasActive)
        {
            if (c is MonoBehaviour b)
            {
                if (wasActive && b.awoken) b.Call("OnDisable");
                if (b.awoken) b.Call("OnDestroy");
                behaviours.Remove(b);
            }
        }

        internal static void ActivationChanged(GameObject go, bool nowActive)
        {
            var all = new List<MonoBehaviour>();
            void Walk(GameObject g)
            {
                if (!g.activeSelf) return;
                all.AddRange(g.components.OfType<MonoBehaviour>());
                foreach (var t in g.transform.children.ToList()) Walk(t.gameObject);
            }
            bool self = go.activeSelf;
            if (!self) { all.AddRange(go.components.OfType<MonoBehaviour>()); foreach (var t in go.transform.children.ToList()) Walk(t.gameObject); }
            else Walk(go);
            foreach (var b in all.Where(b => behaviours.Contains(b)))
            {
                if (nowActive) Wake(b);
                else if (b.awoken && b.enabled) b.Call("OnDisable");
            }
        }
    }

    public static class Time
    {
        public static float time, deltaTime, unscaledDeltaTime, realtimeSinceStartup;
        public static float timeScale = 1;
        public static int frameCount = 1;
    }

    public static class Screen
    {
        /// <summary>
        /// Fixed sizes, unlike Unity, which reports the actual display.
        /// </summary>
        public static int width = 1080;
        public static int height = 2340;
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogError(object message) => Console.WriteLine("ERROR: " + message);
    }

    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

    public enum SystemLanguage { Chinese, English, ChineseSimplified, ChineseTraditional, Unknown }

    public static class Application
    {
        /// <summary>Setting GAME_DATA_DIR, by default ~/.local/share/FindItems.</summary>
        public static string persistentDataPath
        {
            get
            {
                var dir = Environment.GetEnvironmentVariable("GAME_DATA_DIR");
                if (string.IsNullOrEmpty(dir))
                    dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".local", "share", "FindItems");
                Directory.CreateDirectory(dir);
                return dir;
            }
        }
        /// <summary>
        /// Always reachable over a local network, unlike Unity, which reports the device's real
        /// state.
        /// </summary>
        public static NetworkReachability internetReachability => NetworkReachability.ReachableViaLocalAreaNetwork;
    }

    /// <summary>Kept in PlayerPrefs.json under persistentDataPath.</summary>
    public static class PlayerPrefs
    {
        static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");
        /// <summary>
        /// Every call reads the file and every set or delete writes it at once, unlike Unity, which
        /// keeps the values in memory until PlayerPrefs.Save or exit.
        /// </summary>
        static Dictionary<string, string> Load() => File.Exists(FilePath)
            ? JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(FilePath)) : new Dictionary<string, string>();
        static void Save(Dictionary<string, string> d) => File.WriteAllText(FilePath, JsonConvert.SerializeObject(d));

        public static bool HasKey(string key) => Load().ContainsKey(key);
        public static string GetString(string key, string defaultValue = "") => Load().TryGetValue(key, out var v) ? v : defaultValue;
        public static void SetString(string key, string value) { var d = Load(); d[key] = value; Save(d); }
        public static void DeleteKey(string key) { var d = Load(); d.Remove(key); Save(d); }
    }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public Vector2 position;
        public Vector2 deltaPosition;
        public TouchPhase phase;
    }

    public static class Input
    {
        static Touch[] current = new Touch[0];
        public static int touchCount => current.Length;
        public static Touch GetTouch(int index) => current[index];

        /// <summary>Host-facing: the touches of the next frame.</summary>
        public static void SetTouches(params Touch[] next) => current = next;

        internal static void EndFrame()
        {
            current = current.Where(t => t.phase != TouchPhase.Ended && t.phase != TouchPhase.Canceled)
                .Select(t => { t.phase = TouchPhase.Stationary; t.deltaPosition = Vector2.zero; return t; }).ToArray();
        }
    }
}
