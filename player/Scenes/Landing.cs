using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static partial class Scenes
{
    /// <summary>The party's landing scenes, each pony and season.</summary>
    static IEnumerable<EngineHost.Scene> LandingScenes()
    {
        return new List<EngineHost.Scene>
        {
        };
    }
}
