// Stand-in for the engine's Time, Debug, Application and PlayerPrefs. Time advances by the loop's fixed step.
// Debug prints to the console. Application.persistentDataPath and the PlayerPrefs file live in the folder that the
// ENGINE_DATA_PATH environment variable names (by default a folder under the user's local application data).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;

namespace UnityEngine
{
    public static class Time
    {
        public static float time { get; private set; }
        public static float unscaledTime { get; private set; }
        public static float deltaTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float timeScale { get; set; } = 1f;
        public static int frameCount { get; private set; }
        /// <summary>
        /// Sums the fixed steps given to advance, so it always equals unscaledTime in this stub,
        /// where Unity gives wall-clock time since start.
        /// </summary>
        public static float realtimeSinceStartup => unscaledTime;
        public static float timeSinceLevelLoad => time - levelLoadTime;
        public static float fixedDeltaTime { get; set; } = 0.02f;
        internal static float levelLoadTime;

        internal static void advance(float step)
        {
            unscaledDeltaTime = step;
            deltaTime = step * timeScale;
            unscaledTime += step;
            time += deltaTime;
            frameCount++;
        }
    }

    public enum LogType { Error, Assert, Warning, Log, Exception }

    public static class Debug
    {
        public static void Log(object message) => write(LogType.Log, message);
        public static void Log(object message, Object context) => write(LogType.Log, message);
        public static void LogWarning(object message) => write(LogType.Warning, message);
        public static void LogWarning(object message, Object context) => write(LogType.Warning, message);
        public static void LogError(object message) => write(LogType.Error, message);
        public static void LogError(object message, Object context) => write(LogType.Error, message);
        public static void LogException(Exception exception) => write(LogType.Exception, exception);
        public static void LogFormat(string format, params object[] args) => write(LogType.Log, string.Format(format, args));
        /// <summary> The game is a release build, not a development build. </summary>
        public static bool isDebugBuild => false;
        public static void DrawLine(Vector3 start, Vector3 end, Color color = default, float duration = 0f) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color = default, float duration = 0f) { }

        static void write(LogType type, object message)
        {
            string text = message?.ToString() ?? "Null";
            Application.on_log(text, type);
            if (type == LogType.Log) Console.WriteLine(text);
            else Console.Error.WriteLine($"[{type}] {text}");
        }
    }

    public enum RuntimePlatform { OSXEditor, OSXPlayer, WindowsPlayer, WindowsEditor, IPhonePlayer, Android, LinuxPlayer, LinuxEditor, WebGLPlayer }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);
        public static event LogCallback logMessageReceived;
        internal static void on_log(string text, LogType type) => logMessageReceived?.Invoke(text, "", type);

        /// <summary> The game is a Windows standalone build. </summary>
        public static RuntimePlatform platform => RuntimePlatform.WindowsPlayer;
        public static bool isEditor => false;
        public static bool isPlaying => true;
        public static bool isFocused { get; internal set; } = true;
        /// <summary>
        /// Without ENGINE_APP_VERSION the version is always "1.0.0" in this stub, where Unity
        /// returns the version set for the build.
        /// </summary>
        public static string version => Environment.GetEnvironmentVariable("ENGINE_APP_VERSION") ?? "1.0.0";
        public static int targetFrameRate { get; set; } = -1;
        public static bool runInBackground { get; set; }
        public static event Action quitting;
        public static event Action<string> openedURLs;
        public static bool isQuitRequested { get; private set; }
        /// <summary> Whether a scene of that name is registered (the build's scene list). </summary>
        public static bool CanStreamedLevelBeLoaded(string levelName) => SceneManagement.SceneManager.is_registered(levelName);

        public static string persistentDataPath
        {
            get
            {
                string path = Environment.GetEnvironmentVariable("ENGINE_DATA_PATH")
                    ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "EngineStandIn");
                Directory.CreateDirectory(path);
                return path;
            }
        }

        /// <summary> The folder holding Game.sln (or ENGINE_PROJECT_ROOT), where the parts' Assets and StreamingAssets are. </summary>
        public static string projectRoot
        {
            get
            {
                string root = Environment.GetEnvironmentVariable("ENGINE_PROJECT_ROOT");
                if (root != null) return root;
                foreach (string start in new[] { Directory.GetCurrentDirectory(), AppContext.BaseDirectory })
                    for (DirectoryInfo d = new DirectoryInfo(start); d != null; d = d.Parent)
                        if (File.Exists(Path.Combine(d.FullName, "Game.sln"))) return d.FullName;
                return Directory.GetCurrentDirectory();
            }
        }

        public static string streamingAssetsPath => Environment.GetEnvironmentVariable("ENGINE_STREAMING_ASSETS")
            ?? Directory.GetDirectories(projectRoot, "StreamingAssets", SearchOption.AllDirectories).FirstOrDefault()
            ?? Path.Combine(projectRoot, "StreamingAssets");

        public static void OpenURL(string url) { Debug.Log($"[Application] OpenURL {url}"); openedURLs?.Invoke(url); }
        public static void Quit() { isQuitRequested = true; EngineLoop.Do_Broadcast("OnApplicationQuit"); quitting?.Invoke(); }
    }

    public static class PlayerPrefs
    {
        static Dictionary<string, object> values;
        static string file => Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");

        static Dictionary<string, object> prefs
        {
            get
            {
                if (values == null)
                    values = File.Exists(file) ? JsonConvert.DeserializeObject<Dictionary<string, object>>(File.ReadAllText(file)) : new Dictionary<string, object>();
                return values;
            }
        }

        public static bool HasKey(string key) => prefs.ContainsKey(key);
        public static void DeleteKey(string key) { prefs.Remove(key); Save(); }
        public static void DeleteAll() { prefs.Clear(); Save(); }
        /// <summary>
        /// Every Set, DeleteKey and DeleteAll writes the whole file at once through Save. Unity
        /// keeps changes in memory until Save is called or the application quits.
        /// </summary>
        public static void SetInt(string key, int value) { prefs[key] = value; Save(); }
        public static void SetFloat(string key, float value) { prefs[key] = value; Save(); }
        public static void SetString(string key, string value) { prefs[key] = value; Save(); }
        public static int GetInt(string key, int defaultValue = 0) => prefs.TryGetValue(key, out object v) && v is long or int or double ? Convert.ToInt32(v) : defaultValue;
        public static float GetFloat(string key, float defaultValue = 0f) => prefs.TryGetValue(key, out object v) && v is long or int or double or float ? Convert.ToSingle(v) : defaultValue;
        public static string GetString(string key, string defaultValue = "") => prefs.TryGetValue(key, out object v) && v is string s ? s : defaultValue;
        public static void Save() => File.WriteAllText(file, JsonConvert.SerializeObject(prefs));
        /// <summary> Forgets what is in memory, so the next read comes from the file, as on the next start. </summary>
        public static void Do_Reload() => values = null;
    }
}
