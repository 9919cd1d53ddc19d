using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>A start of the program as the player does it, in a fresh data folder, with its printed output kept.</summary>
public sealed class GameRun : IDisposable
{
    readonly StringWriter output = new StringWriter();
    readonly TextWriter console = Console.Out;
    public readonly string DataPath;

    public GameRun(string firstScene = null, int seed = 1, string dataPath = null)
    {
        DataPath = dataPath ?? Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
        Console.SetOut(output);
        Program.Start(DataPath, firstScene);
        UnityEngine.Random.seed = seed;
    }

    /// <summary>Runs typed commands as the start does.</summary>
    public GameRun Do(params string[] commands)
    {
        foreach (string line in commands)
        {
            Commands.Run(line);
        }
        return this;
    }

    public string Output
    {
        get { return output.ToString(); }
    }

    public void Dispose()
    {
        Application.Quit();
        Console.SetOut(console);
    }
}
