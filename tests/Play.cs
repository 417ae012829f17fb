using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Drives the example host as a player would: a fresh data folder, the menu, a world slot.
/// </summary>
public static class Play
{
    public static string NewData()
    {
        var dir = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        return dir;
    }

    public static string Menu(string data = null)
    {
        data ??= NewData();
        Host.Start(data);
        return data;
    }

    /// <summary>Starts the program, picks world slot 0, plays and waits for the world.</summary>
    public static string World(string data = null)
    {
        data = Menu(data);
        Run("tap World0", "tap PlayButton", "wait 5");
        return data;
    }

    /// <summary>Runs host commands and returns what they printed.</summary>
    public static string Run(params string[] lines)
    {
        var old = Console.Out;
        var text = new StringWriter();
        Console.SetOut(text);
        try
        {
            foreach (var line in lines) Host.Execute(line);
        }
        finally
        {
            Console.SetOut(old);
        }
        return text.ToString();
    }
}
