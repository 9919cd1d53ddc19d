/*
 * Picks one of two actions, each with its own sound, by an even random choice. It ignores a tap
 * while this Winona or its linked Winona is animating.
 */
using UnityEngine;

public class AppleJack_Winona : LandingFateInteraction {
	
	//Linked Winona
	public AppleJack_Winona LinkedWinona;
	
	//ANIMATE =================================================================================================================
	protected override void Animate() {
		// LinkedWinona must be assigned, since it is read before anything else.
		if (LinkedWinona.Animating)
			return;
		if (Animating)
			return;
		
		if (Random.value > 0.5f) {
			SoundManager.PlaySound("sfx_landing_s2_applejack_07_1" , HostPony);
			animationName = "Action1";
		}
		else {
			SoundManager.PlaySound("sfx_landing_s2_applejack_07_2" , HostPony);
			animationName = "Action2";
		}
		
		base.Animate ();
	}
}
