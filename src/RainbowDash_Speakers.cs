/*
 * Loops an Idle animation on the speakers, plays a sound and a one-shot Tap on interaction, and
 * returns to Idle when Tap finishes.
 */
using UnityEngine;
using DG.Tweening;

public class RainbowDash_Speakers : LandingFateInteraction
{
	protected override void Setup()
	{
		FateAnimator anim = GetComponent<FateAnimator>();
		anim.Play("Idle", FateLoopType.Loop);
		base.Setup();
	}

	protected override void Animate()
	{
		// Interactions while Animating is set are ignored until Tap completes and AnimateComplete
		// runs.
		if (!Animating)
		{
			SoundManager.PlaySound("sfx_landing_s2_rainbowdash_02", HostPony);
			Animating = true;

			FateAnimator anim = GetComponent<FateAnimator>();
			anim.Play("Tap");
		}
	}

	protected override void HandleAnimationComplete (FateAnimator animator, FateSequenceData sequence)
	{
		switch (sequence.name)
		{
		case "Tap": 
			AnimateComplete();
			animator.Play("Idle", FateLoopType.Loop);
			break;
		}


		base.HandleAnimationComplete(animator, sequence);
	}
}
