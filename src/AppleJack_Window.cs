/*
 * Each Animate completes at once and toggles the sliced sprite between a dim grey and a warm light
 * colour; the first call turns it on.
 */
using UnityEngine;

public class AppleJack_Window : LandingInteraction {

	//Animate
	private bool isEnabled;
	
	Color windowOff = new Color (81f/255f, 79f/255f, 81f/255f, 1f);
	Color windowOn = new Color (255f/255f, 234f/255f, 163f/255f, 1f);
	
	protected override void Animate () {
		
		AnimateComplete ();
		tk2dSlicedSprite sprite = GetComponent<tk2dSlicedSprite>();

		isEnabled = !isEnabled;
		
		if (isEnabled)
			sprite.color = windowOn;
		else
			sprite.color = windowOff;
	}
}
