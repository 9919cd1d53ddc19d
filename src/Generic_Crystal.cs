/*
 * Makes a crystal that alternates between glowing and idle on each tap. Animate flips isEnabled
 * and plays "Tap2" or "TapOff" from the start. When either finishes, HandleAnimationComplete calls
 * AnimateComplete, starts or stops the looping glow sound, and loops "Tap2IdleLoop" or "IdleLoop".
 */
using UnityEngine;

public class Generic_Crystal : LandingFateInteraction
{

	private bool isEnabled = false;

	protected override void Setup()
	{
		FateAnimator Fate = GetComponent<FateAnimator>();
		Fate.Play("IdleLoop", FateLoopType.Loop);
		base.Setup();
	}

	protected override void Animate ()
	{
		FateAnimator Fate = GetComponent<FateAnimator>();
		// Taps are ignored while Animating is true, until the running sequence completes.
		if(!Animating)
		{
			Animating = true;
			isEnabled = !isEnabled;
			if(!isEnabled)
			{
				// The first tap turns the glow on, so "TapOff" plays on every second tap.
				SoundManager.StopSound("sfx_landing_s2_generic_06_loop", HostPony);
				Fate.Play("TapOff", 0f);
			}
			else
			{
				SoundManager.PlaySound("sfx_landing_s2_generic_06", HostPony, true, true, 0, 1, 1, true);
				Fate.Play("Tap2", 0f);
			}
		}
	}

	protected override void HandleAnimationComplete(FateAnimator animator, FateSequenceData sequence)
	{
		switch(sequence.name)
		{
		// On
		case "Tap2":
		{
			AnimateComplete();
			SoundManager.PlaySound("sfx_landing_s2_generic_06_loop", HostPony, false, true, 0, 1, 1, true);
			animator.Play("Tap2IdleLoop", FateLoopType.Loop);
			break;
		}
		// Off
		case "TapOff":
		{
			AnimateComplete();
			// The loop sound is stopped again once "TapOff" has finished.
			SoundManager.StopSound("sfx_landing_s2_generic_06_loop", HostPony);
			animator.Play("IdleLoop", FateLoopType.Loop);
			break;
		}
		}
		base.HandleAnimationComplete(animator, sequence);
	}
}
