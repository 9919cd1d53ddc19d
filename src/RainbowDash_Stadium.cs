/*
 * Toggles the stadium between an activated state and a Default state. The activated state plays
 * Activate with a sound and then loops Loop. Each interaction flips the state and calls
 * AnimateComplete straight away.
 */
using UnityEngine;

public class RainbowDash_Stadium : LandingFateInteraction
{
	private bool isEnabled;

	protected override void Animate()
	{
		FateAnimator anim = GetComponent<FateAnimator>();

		isEnabled = !isEnabled;

		if (isEnabled)
		{
			SoundManager.PlaySound("sfx_landing_s2_rainbowdash_04", HostPony);
			anim.Play("Activate", 0f);
		}
		else
		{
			// Switching off jumps straight to Default and plays no sound.
			anim.SetSequence("Default", 0f, true, FateLoopType.Once);
		}

		AnimateComplete();
	}

	protected override void HandleAnimationComplete (FateAnimator animator, FateSequenceData sequence)
	{
		switch (sequence.name)
		{
		case "Activate":
			animator.Play("Loop", FateLoopType.Loop);
			break;
		}
		
		
		base.HandleAnimationComplete(animator, sequence);
	}
}
