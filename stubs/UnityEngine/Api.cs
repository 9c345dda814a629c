// Stand-in for the engine's static services and attributes (Time, Input, Application, Debug,
// PlayerPrefs, Resources, SceneManager, QualitySettings, Gizmos, Handheld): the members the project
// calls, fed by the host through EngineHost.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Class)] public sealed class ExecuteInEditMode : Attribute { }
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute { public RequireComponent(Type type) { } }
    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
    [AttributeUsage(AttributeTargets.Field)] public sealed class RangeAttribute : Attribute { public RangeAttribute(float min, float max) { } }

    public enum KeyCode { None, Return, Escape, B, X, UpArrow, DownArrow, RightArrow, LeftArrow }

    public static class Time
    {
        /// <summary>
        /// Always 0.02 seconds here, unlike Unity, where deltaTime is the measured length of the
        /// last frame.
        /// </summary>
        public static float deltaTime => 0.02f;
        public static float time => (float)Engine.time;
    }

    public static class Input
    {
        internal static readonly Dictionary<string, int> down = new Dictionary<string, int>();
        internal static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
        static bool Held(string k) => down.ContainsKey(k);
        static bool WentDown(string k) => down.TryGetValue(k, out int f) && f == Engine.frameCount;
        public static bool GetKey(KeyCode key) => Held("key:" + key);
        public static bool GetKeyDown(KeyCode key) => WentDown("key:" + key);
        public static bool GetButton(string name) => Held("button:" + name);
        public static bool GetButtonDown(string name) => WentDown("button:" + name);
        public static float GetAxis(string name) => axes.TryGetValue(name, out float v) ? v : 0f;
    }

    public static class Application
    {
        public static bool isPlaying => Engine.playing;
        public static string version { get; internal set; } = "1.0";
        internal static bool quit;
        /// <summary>
        /// Only sets a flag, where a Unity player closes the application.
        /// </summary>
        public static void Quit() => quit = true;
    }

    public static class Debug
    {
        internal static Action<string> output = Console.WriteLine;
        internal static readonly List<string> errors = new List<string>();
        public static void Log(object message) => output(message?.ToString());
        public static void LogWarning(object message) => output("Warning: " + message);
        public static void LogError(object message) { errors.Add(message?.ToString()); output("Error: " + message); }
        internal static void LogException(Exception e) { errors.Add(e.ToString()); output("Exception: " + e); }
    }

    // A real store: in memory, and kept in the file the host names.
    public static class PlayerPrefs
    {
        internal static readonly Dictionary<string, object> values = new Dictionary<string, object>();
        static string file;

        internal static string File
        {
            set
            {
                file = value;
                values.Clear();
                if (file == null || !System.IO.File.Exists(file)) return;
                foreach (var line in System.IO.File.ReadAllLines(file))
                {
                    var p = line.Split('\t');
                    if (p.Length < 3) continue;
                    values[Uri.UnescapeDataString(p[1])] = p[0] == "i" ? int.Parse(p[2], CultureInfo.InvariantCulture)
                        : p[0] == "f" ? float.Parse(p[2], CultureInfo.InvariantCulture) : (object)Uri.UnescapeDataString(p[2]);
                }
            }
        }

        static T Get<T>(string key, T fallback) => values.TryGetValue(key, out var v) && v is T t ? t : fallback;
        /// <summary>
        /// Every Set or Delete here writes the whole store to the file at once, where Unity keeps
        /// changes in memory until Save or quit.
        /// </summary>
        static void Set(string key, object value) { values[key] = value; Save(); }
        public static int GetInt(string key, int defaultValue = 0) => Get(key, defaultValue);
        public static float GetFloat(string key, float defaultValue = 0f) => Get(key, defaultValue);
        public static void SetInt(string key, int value) => Set(key, value);
        public static void SetFloat(string key, float value) => Set(key, value);
        public static bool HasKey(string key) => values.ContainsKey(key);
        public static void DeleteKey(string key) { values.Remove(key); Save(); }
        public static void DeleteAll() { values.Clear(); Save(); }

        public static void Save()
        {
            if (file == null) return;
            System.IO.File.WriteAllLines(file, values.Select(kv =>
                (kv.Value is int ? "i" : kv.Value is float ? "f" : "s") + "\t" + Uri.EscapeDataString(kv.Key) + "\t" +
                (kv.Value is string s ? Uri.EscapeDataString(s) : Convert.ToString(kv.Value, CultureInfo.InvariantCulture))));
        }
    }

    public static class Resources
    {
        public static Object Load(string path) => Engine.resources.TryGetValue(path, out var o) ? o : null;
        public static Object Load(string path, Type systemTypeInstance) { var o = Load(path); return systemTypeInstance.IsInstanceOfType(o) ? o : null; }
    }

    public static class QualitySettings
    {
        /// <summary>
        /// A fixed list here, where Unity takes the names from the project's quality settings.
        /// </summary>
        public static string[] names { get; } = { "Very Low", "Low", "Medium", "High", "Very High", "Ultra" };
        internal static int level = 3;
        public static int GetQualityLevel() => level;
        public static void SetQualityLevel(int index, bool applyExpensiveChanges) => level = Math.Clamp(index, 0, names.Length - 1);
    }

    public static class Gizmos
    {
        public static Color color { get; set; } = Color.white;
        /// <summary>
        /// These draw nothing, unlike Unity's Gizmos, which draw in the Scene view.
        /// </summary>
        public static void DrawLine(Vector3 from, Vector3 to) { }
        public static void DrawSphere(Vector3 center, float radius) { }
        public static void DrawWireSphere(Vector3 center, float radius) { }
        public static void DrawCube(Vector3 center, Vector3 size) { }
        public static void DrawWireCube(Vector3 center, Vector3 size) { }
    }

    public static class Handheld
    {
        /// <summary>
        /// Does nothing, where Unity vibrates a mobile device.
        /// </summary>
        public static void Vibrate() { }
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene
    {
        public string name { get; internal set; }
    }

    public static class SceneManager
    {
        public static event Action<Scene, LoadSceneMode> sceneLoaded;
        public static void LoadScene(string sceneName, LoadSceneMode mode = LoadSceneMode.Single) => Engine.pendingLoads.Add((sceneName, mode));
        public static Scene GetActiveScene() => new Scene { name = Engine.activeScene };
        internal static void Loaded(string name, LoadSceneMode mode) => sceneLoaded?.Invoke(new Scene { name = name }, mode);
        internal static void Reset() => sceneLoaded = null;
    }
}
