using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Plays the game as the example does: its scenes loaded into the stand-in, frames stepped, keys held
/// and buttons clicked as the host does.
/// </summary>
static class Play
{
    public static readonly List<string> Log = new List<string>();

    public static void Start(string scene, System.Action beforeLoad = null, string prefsFile = null)
    {
        EngineHost.Reset(1);
        if (prefsFile != null) EngineHost.PrefsFile = prefsFile;
        Log.Clear();
        EngineHost.Output = Log.Add;
        Scenes.Register();
        Scenes.Persistent();
        beforeLoad?.Invoke();
        SceneManager.LoadScene(scene);
        EngineHost.Run(2f);
    }

    /// <summary>
    /// Each word an arrow key ("up", "down", "left", "right"), "jump", "esc", "enter" (Return and
    /// the Submit button), "x" or "b": held one frame, then the frames run until the player may
    /// move again.
    /// </summary>
    public static void Keys(params string[] words)
    {
        foreach (var w in words)
        {
            if (w == "jump") EngineHost.Button("Jump", true);
            if (w == "enter") EngineHost.Button("Submit", true);
            var key = w switch { "enter" => KeyCode.Return, "up" => KeyCode.UpArrow, "down" => KeyCode.DownArrow, "left" => KeyCode.LeftArrow, "right" => KeyCode.RightArrow, "esc" => KeyCode.Escape, "x" => KeyCode.X, "b" => KeyCode.B, _ => KeyCode.None };
            EngineHost.Key(key, true);
            EngineHost.Step();
            EngineHost.Key(key, false);
            EngineHost.Button("Jump", false);
            EngineHost.Button("Submit", false);
            Settle();
        }
    }

    /// <summary>
    /// Runs the frames until the player may move again, at most ten seconds.
    /// </summary>
    public static void Settle()
    {
        EngineHost.Step(2);
        for (int i = 0; i < 500 && !(PlayerManager.Inst != null && PlayerManager.Inst.PlayerMovement && !PlayerManager.Inst.isMoving); i++)
            EngineHost.Step();
    }

    /// <summary>
    /// Runs the frames until the condition holds; false when it doesn't within the time.
    /// </summary>
    public static bool Within(float seconds, System.Func<bool> condition)
    {
        for (int i = 0; i < seconds / Time.deltaTime; i++)
        {
            if (condition()) return true;
            EngineHost.Step();
        }
        return condition();
    }

    /// <summary>
    /// Walks a standard level's spine from the start to the end star.
    /// </summary>
    public static void ToEndStar() => Keys("up", "up", "up", "up", "up", "up", "up", "up", "up");

    public static string Node => PathManager.Inst.PathList[PathManager.Inst.currentPathNodeId].name;
    public static string Scene => SceneManager.GetActiveScene().name;
    public static PlayerManager Player => PlayerManager.Inst;

    public static T Find<T>(string name = null) where T : Component =>
        Object.FindObjectsOfType<T>().First(c => name == null || c.name == name);

    public static object Click(Component target, string method, params object[] args)
    {
        var result = EngineHost.Invoke(target, method, args);
        EngineHost.Step();
        return result;
    }

    public static void NoErrors() => Assert.Empty(EngineHost.Errors);
}
