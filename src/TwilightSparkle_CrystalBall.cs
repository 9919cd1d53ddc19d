/*
 * Shows the magic sparkles when the trigger is named Shine and hides them on any other trigger.
 */
using UnityEngine;

public class TwilightSparkle_CrystalBall : LandingFateInteraction {
	
	public GameObject magicSparkles;
	
	//Handle Animation Trigger
	protected override void HandleAnimationTrigger (FateAnimator animator, FateSequenceData sequence, FateTriggerData trigger) {
		print (trigger.name);
		magicSparkles.SetActive((trigger.name == "Shine"));
	}
}
