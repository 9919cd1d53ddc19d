using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static partial class Scenes
{
    /// <summary>Scanning codes: hosting or joining a party ("Scan") and unlocking a pony outside one ("PonyZappar").</summary>
    static IEnumerable<EngineHost.Scene> ScanScenes()
    {
        return new List<EngineHost.Scene>
        {
        };
    }
}
