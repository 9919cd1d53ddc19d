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
                ui.Mail = BarePart(ui.gameObject, "Mail").transform;
                Children(ui.Mail.gameObject, "Mail", 3);
                // The opened mail's darkening and the cannon's input blocker are hidden until used.
                ui.Fade = EngineHost.SceneChild(ui.gameObject, "Fade", typeof(tk2dSlicedSprite)).GetComponent<tk2dSlicedSprite>();
                ui.Fade.gameObject.SetActive(false);
                ui.InputBlocker = EngineHost.SceneChild(ui.gameObject, "InputBlocker");
                ui.InputBlocker.SetActive(false);
                // An invitation: its envelope and its accept button are buttons from the start (the tutorials block
                // every other button when they open).
                GameObject invite = ((StoredInviteData)EngineHost.BlankAsset(typeof(StoredInviteData), "Invite")).gameObject;
                EngineHost.SceneChild(EngineHost.SceneChild(invite, "Invitation"), "Envelope", typeof(tk2dUIItem));
                EngineHost.SceneChild(invite, "AcceptButton", typeof(tk2dUIItem));
                ui.Invite = invite;
                ui.PinGeneralPrefab = HomeGeneralPin();
            }, "MailButton", "PhotosButton", "PartyButton", "GoodiesButton", "ScanButton", "CreditsButton")),
        };
    }

    /// <summary>A later day's pin: each pull-out's two texts hold a UI text for the languages the text mesh can't show,
    /// hidden in English (the pull-out's width is then measured on the text meshes).</summary>
    static GameObject HomeGeneralPin()
    {
        GameObject pin = ((StoredPinData)EngineHost.BlankAsset(typeof(StoredPinData), "Pin-General")).gameObject;
        GameObject arrow = EngineHost.SceneChild(pin, "Arrow");
        foreach (string side in new[] { "PulloutLeft", "PulloutRight" })
        {
            GameObject pullout = EngineHost.SceneChild(arrow, side, typeof(tk2dSlicedSprite));
            foreach (string text in new[] { "DaysAwayText", "DayText" })
            {
                GameObject mesh = EngineHost.SceneChild(pullout, text, typeof(tk2dTextMesh));
                EngineHost.SceneChild(EngineHost.SceneChild(mesh, "Canvas"), "Text", typeof(UnityEngine.UI.Text)).SetActive(false);
            }
        }
        return pin;
    }
}
