using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static partial class Scenes
{
    /// <summary>The home screen: mail, invitations, the party map.</summary>
    static IEnumerable<EngineHost.Scene> HomeScenes()
    {
        return new List<EngineHost.Scene>
        {
            new EngineHost.Scene("Home", () => Screen<HomeUIManager>("HomeUIManager", ui =>
            {
                // The map shows one of four trains by weekday.
                ui.WorldMap = EngineHost.SceneChild(ui.gameObject, "WorldMap", typeof(MapZoom)).GetComponent<MapZoom>();
                ui.WorldMap.Trains = Children(ui.WorldMap.gameObject, "Train", 4);
                // The mailbox holds three letters, Mail1 to Mail3, and nothing else.
                ui.Mail = EngineHost.NotPlaceholder(EngineHost.SceneChild(ui.gameObject, "Mail")).transform;
                Children(ui.Mail.gameObject, "Mail", 3);
            }, "MailButton", "PhotosButton", "PartyButton", "GoodiesButton", "ScanButton", "CreditsButton")),
        };
    }
}
