using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static partial class Scenes
{
    /// <summary>Party photos, the photobook ("Photo") and the full album ("PhotoOverlay").</summary>
    static IEnumerable<EngineHost.Scene> PhotoScenes()
    {
        return new List<EngineHost.Scene>
        {
        };
    }
}
