/*
 * Title screen controller. On start it loads the "All" and "Spike" voiceovers, either directly or
 * through asset bundles depending on SaveManager.LANGUAGEINCLUDED, and then runs the base
 * UIManager start. In debug builds it draws an immediate-mode panel of toggles and unlock buttons.
 * That panel stops drawing once the play button is clicked and the scene fades to Home.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class TitleUIManager : UIManager
{
	/// <summary>
	/// Cleared by the play button so the debug panel is not drawn during the fade.
	/// </summary>
	private bool GUIEnabled = true;

	protected override void Start()
	{
		// Preload voiceovers
		if (SaveManager.LANGUAGEINCLUDED)
		{
			SoundManager.LoadVoiceOver("All");
			SoundManager.LoadVoiceOver("Spike");
		}
		else
		{
			SoundManager.LoadVoiceOverBundle("All");
			SoundManager.LoadVoiceOverBundle("Spike");
			// Called only on the bundle path, after both voiceover bundles are requested.
			AssetBundleManager.instance.CleanupLoadedBundles();
		}

		base.Start();
	}

    void OnGUI()
    {
        if (!SaveManager.DebugBuild) return;

		if (!GUIEnabled) return;

		float w = 250f;
		float h = 100f;

		// Sets the label style on the current GUI skin, which the labels below use.
		GUI.skin.label.fontSize = 24;
		GUI.skin.label.normal.textColor = Color.black;
		GUILayout.BeginArea(new Rect(0, 50, 500, 500));

		GUILayout.BeginHorizontal();
		GUILayout.Label("Tutorials: " + (SaveManager.DisableTutorials ? "Off" : "On"));
		GUILayout.EndHorizontal();

		GUILayout.BeginHorizontal();
		// Each toggle offers only the button that flips the current state, so one click always
		// inverts what the label above shows.
		if (SaveManager.DisableTutorials)
		{
			if (GUILayout.Button("Enable Tutorials", GUILayout.Width(w), GUILayout.Height(h)))
			{
				SaveManager.DisableTutorials = false;
			}

		}
		else
		{
			if (GUILayout.Button("Disable Tutorials", GUILayout.Width(w), GUILayout.Height(h)))
			{
				SaveManager.DisableTutorials = true;
			}
		}
		GUILayout.EndHorizontal();

		GUILayout.BeginHorizontal();
		// A scanCamera of 0 reads as Back, and any other value reads as Front.
		GUILayout.Label("Scanning Camera: " + (MainController.instance.scanCamera == 0 ? "Back" : "Front"));
		GUILayout.EndHorizontal();

		GUILayout.BeginHorizontal();
		if (MainController.instance.scanCamera == 0)
		{
			if (GUILayout.Button("Use Front Camera", GUILayout.Width(w), GUILayout.Height(h)))
			{
				MainController.instance.scanCamera = 1;
			}
		}
		else
		{
			if (GUILayout.Button("Use Back Camera", GUILayout.Width(w), GUILayout.Height(h)))
			{
				MainController.instance.scanCamera = 0;
			}
		}
		GUILayout.EndHorizontal();

		GUILayout.BeginHorizontal();
		if (GUILayout.Button("Unlock All Ponies", GUILayout.Width(w), GUILayout.Height(h)))
        {
            // Passes 1 to unlock and 0 to reset, for ponies and items alike.
            SaveManager.UnlockAllPonies(1);
        }

		if (GUILayout.Button("Reset All Ponies", GUILayout.Width(w), GUILayout.Height(h)))
        {
            SaveManager.UnlockAllPonies(0);
        }
		GUILayout.EndHorizontal();

		GUILayout.BeginHorizontal();
		if (GUILayout.Button("Unlock All Items", GUILayout.Width(w), GUILayout.Height(h)))
        {
            SaveManager.UnlockAllItems(1);
        }

		if (GUILayout.Button("Reset All Items", GUILayout.Width(w), GUILayout.Height(h)))
        {
            SaveManager.UnlockAllItems(0);
        }
		GUILayout.EndHorizontal();

		GUILayout.EndArea();
    }

    protected override void HandleClick(tk2dUIItem clickedItem)
    {
        // Items are matched by GameObject name. Any name other than PlayButton does nothing in
        // this override.
        switch (clickedItem.name)
        {
            case "PlayButton":
                GUIEnabled = false;
                SoundManager.PlaySound("sfx1_interface_button");
                MainController.instance.FadeOutToScene("Home");
                break;	
        }
    }
}
