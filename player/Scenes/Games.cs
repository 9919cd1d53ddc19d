using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static partial class Scenes
{
    /// <summary>The party games and their setup.</summary>
    static IEnumerable<EngineHost.Scene> GameScenes()
    {
        return new List<EngineHost.Scene>
        {
        };
    }
}
