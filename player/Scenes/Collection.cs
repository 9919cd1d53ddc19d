using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static partial class Scenes
{
    /// <summary>The collection ("Goodies"), "Credits", and the animator's example screen.</summary>
    static IEnumerable<EngineHost.Scene> CollectionScenes()
    {
        return new List<EngineHost.Scene>
        {
        };
    }
}
