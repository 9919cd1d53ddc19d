/*
 * Plays the Door's Hit sequence on the first tap only; later taps run only the inherited
 * animation.
 */
using UnityEngine;

public class AppleJack_Troubleshoes : LandingFateInteraction {
	
	public FateAnimator Door;
	private bool playOnce;
	
	//Animate
	protected override void Animate () {
		if (playOnce == false) {
			playOnce = true;
			Door.Play("Hit", 0f);	
		}
		base.Animate ();
	}
}
