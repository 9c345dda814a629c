// Host side of the engine stand-in: NOT engine API. What the engine's editor and player do around the
// scripts: registers scenes and resources, names the PlayerPrefs file, steps frames, holds keys,
// buttons and axes down, and resets everything between tests.
using System;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class EngineHost
    {
        public static void Reset(int seed = 1)
        {
            Engine.Reset();
            SceneManagement.SceneManager.Reset();
            Input.down.Clear(); Input.axes.Clear();
            PlayerPrefs.File = null;
            Debug.errors.Clear();
            Application.quit = false;
            Random.rng = new System.Random(seed);
            QualitySettings.level = 3;
            DarkTonic.MasterAudio.MasterAudio.muted.Clear();
            DarkTonic.MasterAudio.MasterAudio.PlaylistsMuted = DarkTonic.MasterAudio.MasterAudio.PlaylistsPaused = false;
        }

        public static void RegisterScene(string name, Action builder) => Engine.scenes[name] = builder;
        public static void RegisterResource(string path, Object resource) => Engine.resources[path] = resource;
        public static string PrefsFile { set => PlayerPrefs.File = value; }
        public static Action<string> Output { set => Debug.output = value; }
        public static string[] Errors => Debug.errors.ToArray();
        public static bool QuitRequested => Application.quit;
        public static bool Playing { set => Engine.playing = value; }

        // Builds objects outside a scene load; they get Awake/OnEnable when the builder returns.
        public static void Build(Action builder) { Engine.BeginBuild(); builder(); Engine.EndBuild(); }

        // Marks a built object as a prefab: never in a scene, never sent messages, copied by Instantiate.
        public static T Prefab<T>(T go) where T : Object
        {
            ((go as GameObject) ?? (go as Component).gameObject).isPrefab = true;
            return go;
        }

        public static void Step(int frames = 1) { for (int i = 0; i < frames; i++) Engine.Frame(); }
        public static void Run(float seconds) => Step(Mathf.RoundToInt(seconds / Time.deltaTime));

        public static void Key(KeyCode key, bool held) => Hold("key:" + key, held);
        public static void Button(string name, bool held) => Hold("button:" + name, held);
        public static void Axis(string name, float value) => Input.axes[name] = value;
        static void Hold(string k, bool held)
        {
            if (!held) Input.down.Remove(k);
            else if (!Input.down.ContainsKey(k)) Input.down[k] = Engine.frameCount + 1;
        }

        // What the animator was last told to play, and whether a trigger was set.
        public static string AnimatorState(Animator animator) => animator.state;
        public static bool Triggered(Animator animator, string name) => animator.parameters.TryGetValue(name, out var v) && v is string;

        // An inspector button or a UI event: calls the method by name, whatever its access.
        public static object Invoke(object target, string method, params object[] args)
        {
            var m = Engine.FindMethod(target.GetType(), method, args.Length);
            if (m == null) throw new MissingMethodException(target.GetType().Name, method);
            var p = m.GetParameters();
            var converted = args.Select((a, i) => a is string s && p[i].ParameterType != typeof(string)
                ? (p[i].ParameterType.IsEnum ? Enum.Parse(p[i].ParameterType, s, true) : Convert.ChangeType(s, p[i].ParameterType, System.Globalization.CultureInfo.InvariantCulture))
                : a).ToArray();
            try { return m.Invoke(target, converted); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); return null; }
        }

        // The editor's scene view: every scene behaviour draws its gizmos.
        public static void DrawGizmos()
        {
            foreach (var mb in Engine.SceneObjects().SelectMany(g => g.GetComponents<MonoBehaviour>()).ToList())
            {
                Engine.Send(mb, "OnDrawGizmos", true);
                Engine.Send(mb, "OnDrawGizmosSelected", true);
            }
        }
    }
}
