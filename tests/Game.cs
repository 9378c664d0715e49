using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using StandIn;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>The example started as a new user starts it, with its own save file, played by commands.</summary>
public sealed class Game : IDisposable
{
    /// <summary>
    /// Each game gets a new temp file, so no save carries over from another test.
    /// </summary>
    public readonly string prefs = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".json");
    private readonly Player player = new Player(realTime: false);
    private string levels;

    /// <param name="save">the prepared PlayerPrefs, as JSON; none for a first start</param>
    public Game(string save = null)
    {
        if (save != null) File.WriteAllText(prefs, save);
        // Set before Host.Start so the game reads this file from the start. It is process-wide,
        // like Engine's static state, hence DisableTestParallelization.
        Environment.SetEnvironmentVariable("PLAYERPREFS", prefs);
        Host.Start();
        // wait 0 still runs the second of frames after each command, so the first scene is up
        // before a test looks.
        player.Do("wait 0");
    }

    /// <summary>Plays the commands; returns what they printed.</summary>
    public string Do(params string[] commands) => string.Concat(commands.Select(player.Do));

    public string Show() => player.Do("show");

    public void StartLevel(int level) => Do("press Level_" + level, "press StartButton");

    /// <summary>Has the game read its levels from a new folder, whose Level_1 deals these (cardType, cardNumber).</summary>
    public void Level(IEnumerable<(int, int)> cards)
    {
        levels = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
        Directory.CreateDirectory(levels + "/Resources/Levels/BaseWorld");
        File.WriteAllText(levels + "/Resources/Levels/BaseWorld/Level_1.txt",
            "{\"allCards\":[" + string.Join(",", cards.Select(c => $"{{\"cardType\":{c.Item1},\"cardNumber\":{c.Item2}}}")) + "]}");
        UnityEngine.Application.dataPath = levels;
    }

    public void Dispose()
    {
        Engine.Reset();
        // File.Delete does nothing if the game never wrote the file.
        File.Delete(prefs);
        if (levels != null) Directory.Delete(levels, true);
    }
}
