/*
 * Runs one game session from text commands. The constructor prepares the data folder, registers
 * the game and starts the Title scene. Each Run call then presses keys, waits frames or clicks an
 * object and returns a report built by Print. Print adds the log messages that are new since the
 * last call, then compares the current Facts with the set kept from the previous call. It lists
 * only new, changed or vanished entries unless a full listing is asked for. Facts collects the
 * scene name, the visible texts and the selected object, and World.AddFacts adds the rest.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;

/// <summary>
/// One run of the game from its title screen: it takes the player's commands, runs the frames and
/// tells what changed on the screen.
/// </summary>
public class Session
{
    /// <summary>
    /// Facts from the previous Print. Print replaces this whole dictionary each time, so the next
    /// report is a difference against it.
    /// </summary>
    private Dictionary<string, string> shown = new Dictionary<string, string>();
    /// <summary>
    /// Number of Debug messages already printed, used as a skip offset so each log line is printed
    /// once.
    /// </summary>
    private int messagesShown;

    public Session(string dataPath = null)
    {
        Engine.Reset();
        Art.Reset();
        // When dataPath is null the existing persistentDataPath is kept. Either way the folder is
        // created, and CreateDirectory does nothing if it already exists.
        if (dataPath != null) Application.persistentDataPath = dataPath;
        Directory.CreateDirectory(Application.persistentDataPath);
        Game.Register();
        Engine.Start("Title");
    }

    public bool Quit => Engine.HasQuit;

    /// <summary>Runs one command line and returns what it printed.</summary>
    public string Run(string line)
    {
        var hash = line.IndexOf('#');
        // Everything after a '#' is dropped, and splitting with a null separator array splits on
        // whitespace and drops empty entries. So "press Enter  # go" becomes ["press", "Enter"].
        var words = (hash >= 0 ? line.Substring(0, hash) : line).Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
        // Blank lines, comment-only lines and every command after the game has quit print nothing.
        if (words.Length == 0 || Engine.HasQuit) return string.Empty;

        var all = false;
        switch (words[0].ToLowerInvariant())
        {
            // A press is one frame with the keys down and one frame with them released, so the
            // game sees both the press and the release.
            case "press":
                Keys(words.Skip(1), down: true);
                Engine.Frame();
                Keys(words.Skip(1), down: false);
                Engine.Frame();
                break;
            case "hold":
                // The last word is the frame count and the words between the command and it are
                // key names. "hold Right 30" holds Right for 30 frames, then releases it and runs
                // one more frame.
                var frames = int.Parse(words[^1], CultureInfo.InvariantCulture);
                Keys(words.Skip(1).Take(words.Length - 2), down: true);
                Engine.Frames(frames);
                Keys(words.Skip(1).Take(words.Length - 2), down: false);
                Engine.Frame();
                break;
            case "wait":
                Wait(words.Length > 1 ? words[1] : "1");
                break;
            case "click":
                // The FindExt lookup is tried first, with GameObject.Find as the fallback. A miss
                // returns a message without running a frame.
                var target = GameObjectExtensions.FindExt(words[1]) ?? GameObject.Find(words[1]);
                if (target == null) return $"no object at {words[1]}\n";
                EventSystem.Click(target);
                Engine.Frame();
                break;
            case "show":
                all = true;
                break;
            case "quit":
                Application.Quit();
                break;
            default:
                return $"unknown command: {words[0]}\n";
        }

        return Print(all);
    }

    private static void Keys(IEnumerable<string> names, bool down)
    {
        foreach (var name in names)
        {
            // An unknown key name throws ArgumentException out of Run. Keys earlier in the list
            // have already been pressed or released by then.
            if (!Keyboard.TryParseKey(name, out var key)) throw new ArgumentException($"unknown key: {name}");
            if (down) Keyboard.current.Press(key);
            else Keyboard.current.Release(key);
        }
    }

    private static void Wait(string amount)
    {
        // A trailing 's' means seconds at 60 frames each, rounded: "1.5s" gives 90 frames and
        // "0.01s" rounds 0.6 up to 1. Otherwise the amount is a plain frame count.
        var frames = amount.EndsWith("s")
            ? (int)Math.Round(double.Parse(amount.TrimEnd('s'), CultureInfo.InvariantCulture) * 60)
            : int.Parse(amount, CultureInfo.InvariantCulture);
        Engine.Frames(frames);
    }

    /// <summary>What the screen shows now, one fact a line, keyed by what it is about.</summary>
    public Dictionary<string, string> Facts()
    {
        var facts = new Dictionary<string, string> { ["scene"] = SceneManager.GetActiveScene().name };
        foreach (var (path, text) in EventSystem.VisibleTexts())
        {
            if (string.IsNullOrEmpty(text)) continue;
            var key = "text " + path;
            // Texts sharing a path get numbered keys: the second is "text P #2" and the third is
            // "text P #3".
            for (var copy = 2; facts.ContainsKey(key); copy++) key = $"text {path} #{copy}";
            // Newlines become " / " so each fact stays on a single output line.
            facts[key] = text.Replace("\n", " / ");
        }

        var selected = EventSystem.current?.currentSelectedGameObject;
        facts["selected"] = selected != null ? selected.transform.GetPath() : "none";
        World.AddFacts(facts);
        return facts;
    }

    private string Print(bool all)
    {
        var output = new StringBuilder();
        // Only messages past the saved offset are printed, and then the offset moves to the end of
        // the list.
        foreach (var message in UnityEngine.Debug.Messages.Skip(messagesShown)) output.AppendLine("log: " + message);
        messagesShown = UnityEngine.Debug.Messages.Count;

        var facts = Facts();
        foreach (var fact in facts)
        {
            // A fact is printed when a full listing was asked for, when its key is new, or when
            // its value differs from the previous report.
            if (all || !shown.TryGetValue(fact.Key, out var before) || before != fact.Value) output.AppendLine($"{fact.Key}: {fact.Value}");
        }

        // Keys from the previous report that are missing now are printed as gone, so facts from an
        // object that disappears still show up once.
        foreach (var gone in shown.Keys.Where(key => !facts.ContainsKey(key)))
        {
            output.AppendLine($"{gone}: (gone)");
        }

        shown = facts;
        if (Engine.HasQuit) output.AppendLine("the game has quit");
        return output.ToString();
    }
}
