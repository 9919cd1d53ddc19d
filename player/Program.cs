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
                EngineHost.Run(Number(rest));
                break;
            case "look":
                foreach (string seen in Look())
                {
                    Console.WriteLine(seen);
                }
                break;
            case "tap":
                Tap(rest);
                break;
            case "drag":
                Drag(string.Join(" ", words.Skip(1).Take(words.Length - 3)), Number(words[words.Length - 2]), Number(words[words.Length - 1]));
                break;
            case "hold":
                Hold(words[1], words[2], Number(words[3]));
                break;
            case "press":
                GUI.Press(rest);
                EngineHost.Step();
                break;
            case "scan":
                Console.WriteLine(Zappar.TrackerStandIn.Scan(rest) ? "the camera sees " + rest : "no camera is tracking");
                EngineHost.Step();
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

    static float Number(string text)
    {
        return float.Parse(text, CultureInfo.InvariantCulture);
    }

    /// <summary>A finger down and up on the named object's button, a frame apart.</summary>
    static void Tap(string name)
    {
        tk2dUIItem item = Item(name);
        if (item == null)
        {
            return;
        }
        Vector2 at = ToScreen(item.transform.position);
        tk2dUIManager.PressItem(item, at);
        EngineHost.Step();
        tk2dUIManager.ReleaseTouch();
        EngineHost.Step();
        Console.WriteLine("tapped " + PathOf(item.gameObject));
    }

    /// <summary>A finger down on the named object, moved over ten frames to a world point, then lifted.</summary>
    static void Drag(string name, float x, float y)
    {
        tk2dUIItem item = Item(name);
        if (item == null)
        {
            return;
        }
        Vector2 from = ToScreen(item.transform.position);
        Vector2 to = ToScreen(new Vector3(x, y, 0f));
        tk2dUIManager.PressItem(item, from);
        EngineHost.Step();
        for (int i = 1; i <= 10; i++)
        {
            tk2dUIManager.MoveTouch(Vector2.Lerp(from, to, i / 10f));
            EngineHost.Step();
        }
        tk2dUIManager.ReleaseTouch();
        EngineHost.Step();
        Console.WriteLine("dragged " + PathOf(item.gameObject) + " to " + x + "," + y);
    }

    /// <summary>A finger down on the named object that follows another object for some seconds, then lifts.</summary>
    static void Hold(string name, string target, float seconds)
    {
        tk2dUIItem item = Item(name);
        GameObject follow = Find(target);
        if (item == null || follow == null)
        {
            return;
        }
        tk2dUIManager.PressItem(item, ToScreen(item.transform.position));
        EngineHost.Step();
        for (float t = 0f; t < seconds; t += EngineHost.FrameTime)
        {
            tk2dUIManager.MoveTouch(ToScreen(follow.transform.position));
            EngineHost.Step();
        }
        tk2dUIManager.ReleaseTouch();
        EngineHost.Step();
        Console.WriteLine("held " + PathOf(item.gameObject) + " on " + PathOf(follow) + " for " + seconds + " s");
    }

    static tk2dUIItem Item(string name)
    {
        GameObject go = Find(name, g => g.GetComponents<tk2dUIItem>().Length > 0);
        tk2dUIItem item = go == null ? null : go.GetComponents<tk2dUIItem>()[0];
        if (item == null)
        {
            Console.WriteLine("no button " + name + " on the screen");
        }
        return item;
    }

    /// <summary>Where a world point shows on the screen, through the scene's camera.</summary>
    static Vector2 ToScreen(Vector3 world)
    {
        tk2dCamera tk2d = UnityEngine.Object.FindObjectOfType<tk2dCamera>();
        Camera cam = tk2d != null ? tk2d.camera : Camera.main;
        return cam != null ? (Vector2)cam.WorldToScreenPoint(world) : new Vector2(world.x + Screen.width / 2f, world.y + Screen.height / 2f);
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
        List<string> seen = EngineHost.OpenScenes.Select(name => "scene: " + name).ToList();
        foreach (GameObject go in EngineHost.LiveObjects().Where(g => g.activeInHierarchy && Shown(g)))
        {
            foreach (Component c in go.GetComponents<Component>())
            {
                string shows = c is tk2dTextMesh text && text.color.a > 0f ? "\"" + text.text + "\""
                    : c is UnityEngine.UI.Text uiText ? "\"" + uiText.text + "\""
                    : c is tk2dBaseSprite sprite && sprite.color.a > 0f && sprite.CurrentSprite != null ? "[" + sprite.CurrentSprite.name + "]"
                    : c is tk2dUIItem ? "(button)"
                    : null;
                if (!string.IsNullOrEmpty(shows) && shows != "\"\"" && shows != "[]")
                {
                    seen.Add("  " + PathOf(go) + " " + shows);
                }
            }
        }
        seen.AddRange(GUI.LastLabels.Select(label => "  gui: " + label));
        return seen;
    }

    /// <summary>Not scaled away to nothing and not hidden by its renderer.</summary>
    static bool Shown(GameObject go)
    {
        Vector3 scale = go.transform.lossyScale;
        Renderer renderer = go.GetComponents<Renderer>().FirstOrDefault();
        return scale.x != 0f && scale.y != 0f && (renderer == null || renderer.enabled);
    }

    /// <summary>The path of an object from its root, as "Root/Child/Grandchild".</summary>
    public static string PathOf(GameObject go)
    {
        Transform parent = go.transform.parent;
        return parent == null ? go.name : PathOf(parent.gameObject) + "/" + go.name;
    }

    /// <summary>The active object whose name or path ends in the given name; "NAME#k" is the k-th such object, for
    /// objects the code names alike (the four plates, say).</summary>
    public static GameObject Find(string name)
    {
        return Find(name, g => true);
    }

    static GameObject Find(string name, Func<GameObject, bool> which)
    {
        int k = 1;
        int hash = name.LastIndexOf('#');
        if (hash > 0 && int.TryParse(name.Substring(hash + 1), out k))
        {
            name = name.Substring(0, hash);
        }
        return EngineHost.LiveObjects().Where(g => g.activeInHierarchy && (PathOf(g) == name || PathOf(g).EndsWith("/" + name)) && which(g))
            .Skip(k - 1).FirstOrDefault();
    }
}
