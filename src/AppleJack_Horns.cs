/*
 * Alternates taps between Tap1 and Tap2. Setup starts Tap2 at its own duration, so the first tap
 * sees Tap2 and picks Tap1.
 */
using UnityEngine;

public class AppleJack_Horns : LandingFateInteraction {
	
	//Setup
	protected override void Setup ()  {
		FateAnimator fateAnim = GetComponent<FateAnimator>();
		fateAnim.Play("Tap2", fateAnim.sequencesByName["Tap2"].duration);
		base.Setup();
	}
	
	//Animate
	protected override void Animate () {
		FateAnimator fateAnim = GetComponent<FateAnimator>();
		if (fateAnim.currentSequence.name == "Tap1")
			animationName = "Tap2";
		else
			animationName = "Tap1";
		base.Animate ();
	}
}
