/*
 * Runs the game without a window, driven from the console. Main seeds the host, keeps prefs in a
 * file beside this source file, registers the scene builders and the objects that persist across
 * loads, loads the first scene and runs two seconds of frames. It then reads standard input one
 * line at a time. Each line becomes a key or button press, a wait, a reflective method call, a
 * status request or quit, and every handled command ends with a printed status line. Press and the
 * jump case share Settle, which keeps stepping frames until PlayerManager reports that the player
 * can move again.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// The start: does the engine's part and no more. Makes what outlives scene loads, registers the
/// scenes, loads "Shell" (or the scene named on the command line), runs the frames and reads typed
/// commands, one a line, printing a status line after each.
/// </summary>
static class Program
{
    static int Main(string[] args)
    {
        // The seed comes from Environment.TickCount, so separate starts get different seeds.
        EngineHost.Reset(Environment.TickCount);
        // The file goes in the folder this source file was compiled from (see Here), not in the
        // working directory.
        EngineHost.PrefsFile = Path.Combine(Here(), "playerprefs.txt");
        // Registration must come before LoadScene, because the scene is looked up by the name
        // registered here.
        Scenes.Register();
        Scenes.Persistent();
        // The first command-line argument, if given, names the start scene, e.g. "World1_Level1"
        // or "Boss"; with no argument the run starts in "Shell".
        SceneManager.LoadScene(args.Length > 0 ? args[0] : "Shell");
        EngineHost.Run(2f);
        Status();
        string line;
        // QuitRequested is tested before the read, so a quit raised by the previous command ends
        // the loop without waiting for another line; the loop also ends when input runs out
        // (ReadLine returns null).
        while (!EngineHost.QuitRequested && (line = Console.ReadLine()) != null)
        {
            // Splitting on spaces and dropping empty entries turns "wait   3" into ["wait", "3"];
            // a blank line is skipped with no echo and no status.
            var words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0) continue;
            Console.WriteLine("> " + line.Trim());
            switch (words[0].ToLowerInvariant())
            {
                case "up": Press(KeyCode.UpArrow); break;
                case "down": Press(KeyCode.DownArrow); break;
                case "left": Press(KeyCode.LeftArrow); break;
                case "right": Press(KeyCode.RightArrow); break;
                case "esc": Press(KeyCode.Escape); break;
                case "enter":
                    // Return is also the Submit button, as the engine's default input has it.
                    EngineHost.Button("Submit", true);
                    // Submit stays held through the whole Press, including its Settle frames, and
                    // is released only afterwards.
                    Press(KeyCode.Return);
                    EngineHost.Button("Submit", false);
                    break;
                case "x": Press(KeyCode.X); break;
                case "b": Press(KeyCode.B); break;
                case "jump":
                    // Jump is held for exactly one frame, then the frames are settled just as for
                    // a key press.
                    EngineHost.Button("Jump", true);
                    EngineHost.Step();
                    EngineHost.Button("Jump", false);
                    Settle();
                    break;
                case "wait":
                    // The number is parsed with the invariant culture, so "0.5" is read with a dot
                    // whatever the machine's locale; with no number the wait is one second.
                    EngineHost.Run(words.Length > 1 ? float.Parse(words[1], CultureInfo.InvariantCulture) : 1f);
                    break;
                case "click": Click(words); break;
                case "status": break;
                // This returns straight away, so the "game quit" line is not printed.
                case "quit": return 0;
                // continue skips the status line, so an unknown word prints only the usage text.
                default: Console.WriteLine(Usage); continue;
            }
            Status();
        }
        // This prints only when the game asked to quit, not when input ran out.
        if (EngineHost.QuitRequested) Console.WriteLine("The game quit.");
        return 0;
    }

    const string Usage = "Commands: up, down, left, right, jump, esc, enter, x, b, wait <seconds>, click <Component>.<Method> [arguments], status, quit";

    /// <summary>
    /// CallerFilePath fills path with this source file's compile-time path, so the result is that
    /// file's folder.
    /// </summary>
    static string Here([CallerFilePath] string path = "") => Path.GetDirectoryName(path);

    /// <summary>
    /// Holds the key for one frame, then runs the frames until the player may move again (at most
    /// ten seconds).
    /// </summary>
    static void Press(KeyCode key)
    {
        EngineHost.Key(key, true);
        EngineHost.Step();
        EngineHost.Key(key, false);
        Settle();
    }

    /// <summary>
    /// Settle first takes two frames so the input can take effect. It then steps one frame at a
    /// time and stops once a PlayerManager exists, movement is allowed and the player is not
    /// moving. While no PlayerManager exists (for example during a scene load) it keeps stepping.
    /// It gives up after 500 frames, or sooner if a quit is requested.
    /// </summary>
    static void Settle()
    {
        EngineHost.Step(2);
        for (int i = 0; i < 500 && !EngineHost.QuitRequested; i++)
        {
            var pm = PlayerManager.Inst;
            if (pm != null && pm.PlayerMovement && !pm.isMoving) break;
            EngineHost.Step();
        }
    }

    /// <summary>
    /// What a scene's button or an animation event calls: a public method of the active component
    /// of that type (the one nearest the player when there are several).
    /// </summary>
    static void Click(string[] words)
    {
        // "Component.Method" splits into a type name and a method name; anything other than
        // exactly two parts falls through to "no such component".
        var parts = words.Length > 1 ? words[1].Split('.') : new string[0];
        // Types are matched by short name in the assembly that holds GameManager; if two types
        // share that name, the first one found wins.
        Type type = parts.Length == 2 ? typeof(GameManager).Assembly.GetTypes().FirstOrDefault(t => t.Name == parts[0]) : null;
        if (type == null)
        {
            Console.WriteLine("click <Component>.<Method> [arguments]: no such component");
            return;
        }
        // IsInstanceOfType also matches subclasses, so naming a base type reaches components of
        // derived types too.
        var found = UnityEngine.Object.FindObjectsOfType<Component>().Where(c => type.IsInstanceOfType(c)).ToList();
        if (found.Count == 0)
        {
            Console.WriteLine("No active " + parts[0] + ".");
            return;
        }
        // With no player in the scene, the distances are measured from the origin.
        Vector3 at = PlayerManager.Inst != null ? PlayerManager.Inst.transform.position : Vector3.zero;
        // OrderBy is stable, so among components at the same distance the first one found is
        // picked.
        var target = found.OrderBy(c => Vector3.Distance(c.transform.position, at)).First();
        object result;
        // The remaining words are passed as strings, e.g. "click A.B 3 x" passes "3" and "x"; the
        // error message reports that count of arguments.
        try { result = EngineHost.Invoke(target, parts[1], words.Skip(2).ToArray<object>()); }
        catch (MissingMethodException)
        {
            Console.WriteLine(parts[0] + " has no method " + parts[1] + " taking " + (words.Length - 2) + " argument(s). " + Usage);
            return;
        }
        if (result != null) Console.WriteLine(result);
        // One frame runs after the call so its effects appear in the status line.
        EngineHost.Step();
    }

    static void Status()
    {
        var lm = LevelManager.Inst;
        var pm = PlayerManager.Inst;
        var paths = PathManager.Inst;
        // A node name is shown only when currentPathNodeId falls inside PathList and that entry is
        // not null; otherwise "-" is shown.
        string node = paths != null && paths.currentPathNodeId < paths.PathList.Count && paths.PathList[paths.currentPathNodeId] != null
            ? paths.PathList[paths.currentPathNodeId].name : "-";
        // Each field prints "-" when its manager is absent. The shell fields (continue, time,
        // quality, beautify) appear only while a ShellManager exists, and that branch expects a
        // Beautify object in the scene. The world 1 and world 2 fields appear only when a matching
        // ShellLevelSelect is found.
        Console.WriteLine("[scene " + SceneManager.GetActiveScene().name
            + " | node " + node
            + " | pos " + (pm != null ? pm.transform.position.ToString() : "-")
            + " | discovery " + (lm != null && lm.DiscoverTotal > 0 ? lm.DiscoverAmount + "%" : "-")
            + " | hp " + (pm != null ? pm.PlayerHitPoints.ToString() : "-")
            + " | aura " + (pm != null ? pm.currentColorId.ToString() : "-")
            + " perm " + (pm != null && pm.PlayerHasPermAura ? GameManager.Inst.PlayerPermAura.ToString() : "-")
            + " | state " + (lm != null ? lm.LevelState.ToString() : "-")
            + " | pellets " + SaveManager.PlayerPelletSaved
            + (ShellManager.Inst != null ? " | continue " + ShellManager.Inst.PlayFromLevelName.text + " | time " + SaveManager.PlayerTimeText
                + " | quality " + ShellManager.Inst.Shell_Options.QualityText.text + " beautify " + (UnityEngine.Object.FindObjectOfType<BeautifyEffect.Beautify>().enabled ? "on" : "off") : "")
            + (UnityEngine.Object.FindObjectsOfType<ShellLevelSelect>().FirstOrDefault(s => s.LevelWorld == LevelManager.LevelWorlds.World1) is ShellLevelSelect select ? " | world 1 stars " + select.LevelStarText.text : "")
            + (UnityEngine.Object.FindObjectsOfType<ShellLevelSelect>().FirstOrDefault(s => s.LevelWorld == LevelManager.LevelWorlds.World2) is ShellLevelSelect world2 ? " | world 2 door " + (world2.WorldDoor.GetComponent<Animator>().GetBool("isDoorOpen") ? "open" : "shut") : "")
            + "]");
    }
}
