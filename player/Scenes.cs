// The scene list the start hands to the engine stand-in. The scene files are not in the project: each entry builds its
// scene's root objects with the game's real classes, inactive, sets only the inspector values the code needs in order to
// run, then activates them. Nothing about looks or layout. The first entry is the first scene.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class Scenes
{
    public static List<EngineHost.Scene> All()
    {
        return new List<EngineHost.Scene>
        {
            new EngineHost.Scene("Start", () => Root("GooglePlayController", typeof(GooglePlayController))),
            new EngineHost.Scene("Init", () =>
            {
                GameObject sound = EngineHost.NotPlaceholder(EngineHost.SceneObject("SoundManager", typeof(SoundManager)));
                EngineHost.Activate(sound);
                Root("Init", typeof(InitController), typeof(SaveManager));
            }),
        };
    }

    /// <summary>A root object holding the given scripts, activated at once.</summary>
    static GameObject Root(string name, params Type[] components)
    {
        GameObject go = EngineHost.SceneObject(name, components);
        EngineHost.Activate(go);
        return go;
    }
}
