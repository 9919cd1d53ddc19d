/*
 * Plays the Door's Hit sequence from its start on each tap, then the inherited animation.
 */
using UnityEngine;

public class AppleJack_Strongheart : LandingFateInteraction {
	
	public FateAnimator Door;
	
	//Animate
	protected override void Animate () {
		Door.Play("Hit", 0f);
		base.Animate ();
	}
}
