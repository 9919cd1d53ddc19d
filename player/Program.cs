// The start: plays the host's part. It hands the engine stand-in the scene list, loads the first scene (or the one named
// by --scene), runs frames, and takes typed commands, one a line, from standard input or from a script file.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;

public static class Program
{
    public static int Main(string[] args)
    {
        string script = null;
        string dataPath = Path.Combine(Directory.GetCurrentDirectory(), "data");
        string firstScene = null;
        for (int i = 0; i < args.Length; i++)
        {
            if (args[i] == "--data" && i + 1 < args.Length)
            {
                dataPath = Path.GetFullPath(args[++i]);
            }
            else if (args[i] == "--scene" && i + 1 < args.Length)
            {
                firstScene = args[++i];
            }
            else
            {
                script = args[i];
            }
        }
        Start(dataPath, firstScene);
        TextReader input = script == null ? Console.In : new StreamReader(script);
        string line;
        while (!EngineHost.QuitRequested && (line = input.ReadLine()) != null)
        {
            line = line.Trim();
            if (line.Length == 0 || line.StartsWith("#"))
            {
                continue;
            }
            Console.WriteLine("> " + line);
            Commands.Run(line);
        }
        Application.Quit();
        return 0;
    }

    /// <summary>A fresh start of the program: the scene list handed over and the first scene loaded.</summary>
    public static void Start(string dataPath, string firstScene = null)
    {
        EngineHost.Reset(Scenes.All(), dataPath);
        Application.LoadLevel(firstScene ?? EngineHost.Scenes[0].name);
    }
}

/// <summary>The typed commands: each does what a player's finger, the device or time would, and says what it did.</summary>
public static class Commands
{
    public static void Run(string line)
    {
        string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        string rest = line.Substring(words[0].Length).Trim();
        switch (words[0])
        {
            case "wait":
                EngineHost.Run(float.Parse(rest, CultureInfo.InvariantCulture));
                break;
            case "look":
                foreach (string seen in Look())
                {
                    Console.WriteLine(seen);
                }
                break;
            case "key":
                Input.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), rest));
                EngineHost.Step();
                break;
            case "pause":
            case "resume":
                SendToAll("OnApplicationPause", words[0] == "pause");
                EngineHost.Step();
                break;
            case "quit":
                Application.Quit();
                break;
            default:
                Console.WriteLine("unknown command: " + words[0]);
                break;
        }
    }

    static void SendToAll(string message, object arg)
    {
        foreach (GameObject go in EngineHost.LiveObjects().Where(g => g.activeInHierarchy).ToList())
        {
            foreach (MonoBehaviour mb in go.GetComponents<MonoBehaviour>())
            {
                EngineHost.Call(mb, message, arg);
            }
        }
    }

    /// <summary>The screen's stand-in: the loaded scene, then what each active object shows.</summary>
    public static List<string> Look()
    {
        List<string> seen = new List<string> { "scene: " + Application.loadedLevelName };
        return seen;
    }

    /// <summary>The path of an object from its root, as "Root/Child/Grandchild".</summary>
    public static string PathOf(GameObject go)
    {
        Transform parent = go.transform.parent;
        return parent == null ? go.name : PathOf(parent.gameObject) + "/" + go.name;
    }

    /// <summary>The active object whose name or path ends in the given name.</summary>
    public static GameObject Find(string name)
    {
        return EngineHost.LiveObjects().FirstOrDefault(g => g.activeInHierarchy && (PathOf(g) == name || PathOf(g).EndsWith("/" + name)));
    }
}
