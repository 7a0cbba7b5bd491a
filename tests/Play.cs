using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// A game started from its title screen in a temporary save folder, driven with the example's
/// commands as a player drives it.
/// </summary>
public sealed class Play : IDisposable
{
    public readonly string DataPath = Path.Combine(Path.GetTempPath(), "play-" + Guid.NewGuid().ToString("N"));
    public Session Session { get; private set; }

    public Play()
    {
        Session = new Session(DataPath);
    }

    /// <summary>Starts the game again from the title in the same save folder.</summary>
    public void Restart()
    {
        Session = new Session(DataPath);
    }

    public Play Do(params string[] commands)
    {
        foreach (var command in commands) Session.Run(command);
        return this;
    }

    /// <summary>From the title: New Game, then waits until the fade-in has ended.</summary>
    public Play NewGame() => Do("wait 1s", "press Enter", "wait 3s");

    public Dictionary<string, string> Facts => Session.Facts();

    public string Fact(string key) => Facts.TryGetValue(key, out var value) ? value : null;

    /// <summary>The visible text whose object path ends with the given path, or null.</summary>
    public string Text(string pathEnd) =>
        Facts.Where(f => f.Key.StartsWith("text ") && f.Key.EndsWith(pathEnd)).Select(f => f.Value).FirstOrDefault();

    public float HeroX => float.Parse(Fact("hero").Split(' ')[0].Trim('(', ','), System.Globalization.CultureInfo.InvariantCulture);
    public float HeroY => float.Parse(Fact("hero").Split(' ')[1].Trim(')', ','), System.Globalization.CultureInfo.InvariantCulture);
    public string HeroState => Fact("hero").Split(' ')[2];

    public void NoErrors() => Assert.Empty(UnityEngine.Debug.Exceptions.Select(e => e.ToString()));

    public void Dispose()
    {
        Engine.Reset();
        if (Directory.Exists(DataPath)) Directory.Delete(DataPath, true);
    }
}
