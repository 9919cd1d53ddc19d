using UnityEngine;

/// <summary>
/// When the burst finishes, the ball regrows first; completion is reported only after some other
/// sequence ends.
/// </summary>
public class TwilightSparkle_GlowBall : LandingFateInteraction {
	
	//Handle Animation Completion
	protected override void HandleAnimationComplete (FateAnimator animator, FateSequenceData sequence) {
		//Grow Back the Ball
		if (sequence.name == "BallBurst") {
			animator.Play("BallGrow");
		}
		else {
			AnimateComplete();
		}
	}
}
