using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static partial class Scenes
{
    /// <summary>The other party games: RainbowDash, Rarity, TwilightSparkle, Generic and the Season 3 generic games.</summary>
    static IEnumerable<EngineHost.Scene> MoreGameScenes()
    {
        return new List<EngineHost.Scene>
        {
        };
    }
}
