/*
 * Replays the lightning animation at random intervals of 0.5 to 2 seconds. Once the game has
 * started, it also plays the next of three lightning sounds in turn, wrapping back to the first.
 */
using UnityEngine;

public class RainbowDash_Lightning : MonoBehaviour {

	float LightningTimer = 0;

	string[] SFXLightning = new string[]{ "sfx_games_rainbowdash_01a", "sfx_games_rainbowdash_01b", "sfx_games_rainbowdash_01c" };
	public int currentSFXLightning = 0;

	void Update() 
	{
		LightningTimer -= Time.deltaTime;

		if (LightningTimer <= 0)
		{
			LightningTimer = Random.Range(0.5f, 2f);
			GetComponent<tk2dSpriteAnimator>().Play();

			if (!GameUIManager.instance.gameStarted)
				return;

			string player = MainController.instance.CurrentPlayers[0];
			SoundManager.PlaySound(SFXLightning[currentSFXLightning], player, loop:true);
			currentSFXLightning++;

			if (currentSFXLightning >= SFXLightning.Length)
				currentSFXLightning = 0;
		}
	}
}
