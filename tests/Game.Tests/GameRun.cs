using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>A start of the program as the player does it, in a fresh data folder (or a given one, for a second
/// start), with its printed output kept. The game's static fields are set back as a new process would have them.</summary>
public sealed class GameRun : IDisposable
{
    readonly StringWriter output = new StringWriter();
    readonly TextWriter console = Console.Out;
    public readonly string DataPath;

    public GameRun(string firstScene = null, int seed = 1, string dataPath = null)
    {
        DataPath = dataPath ?? Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
        Console.SetOut(output);
        FreshStatics(typeof(MainController).Assembly);
        UnityEngine.Random.seed = seed;
        Program.Start(DataPath, firstScene);
    }

    static Dictionary<FieldInfo, object> initialStatics;

    /// <summary>Sets every static field of the game's classes back to the value it had when the classes were first
    /// initialised (collections copied), as a new process would have them.</summary>
    static void FreshStatics(Assembly game)
    {
        if (initialStatics == null)
        {
            initialStatics = new Dictionary<FieldInfo, object>();
            foreach (Type type in game.GetTypes().Where(t => !t.IsGenericTypeDefinition))
            {
                RuntimeHelpers.RunClassConstructor(type.TypeHandle);
                foreach (FieldInfo f in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!f.IsLiteral && !f.IsInitOnly)
                    {
                        initialStatics[f] = Copy(f.GetValue(null));
                    }
                }
            }
        }
        foreach (KeyValuePair<FieldInfo, object> field in initialStatics)
        {
            field.Key.SetValue(null, Copy(field.Value));
        }
    }

    static object Copy(object value)
    {
        if (value is Array array)
        {
            return array.Clone();
        }
        if (value is ICollection && value.GetType().IsGenericType)
        {
            return Activator.CreateInstance(value.GetType(), value);
        }
        return value;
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

    /// <summary>Runs frames until the condition holds, at most the given seconds of simulated time.</summary>
    public bool RunUntil(Func<bool> condition, float seconds = 60f)
    {
        for (float t = 0f; t < seconds; t += EngineHost.FrameTime)
        {
            if (condition())
            {
                return true;
            }
            EngineHost.Step();
        }
        return condition();
    }

    /// <summary>From the start through the title screen to Home, as a player's first taps do.</summary>
    public GameRun ToHome()
    {
        Assert.True(RunUntil(() => Application.loadedLevelName == "Title"), "the start reaches Title");
        Do("wait 1", "tap PlayButton");
        Assert.True(RunUntil(() => EngineHost.OpenScenes.Contains("Home")), "Title goes on to Home");
        Do("wait 2");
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
