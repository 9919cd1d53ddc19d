/*
 * Makes a blind that flips between its "Up" and "Down" sequences on each tap, with a different
 * sound for each direction.
 */
using UnityEngine;

public class Generic_Blinds : LandingFateInteraction
{

	protected override void Setup()
	{
		FateAnimator Fate = GetComponent<FateAnimator>();
		// Starts on the "Up" sequence, so the first tap finds "Up" current and chooses "Down".
		Fate.Play("Up", Fate.sequencesByName["Up"].duration);
		base.Setup();
	}

	protected override void Animate ()
	{
		// A new direction is only chosen while nothing is animating; base.Animate is called either
		// way.
		if(!Animating)
		{
			FateAnimator Fate = GetComponent<FateAnimator>();
			if(Fate.currentSequence.name == "Up")
			{
				SoundManager.PlaySound("sfx_landing_s2_generic_02_2", HostPony, true, true, 0, 1, 1, true);
				animationName = "Down";
			}
			else
			{
				SoundManager.PlaySound("sfx_landing_s2_generic_02_1", HostPony, true, true, 0, 1, 1, true);
				animationName = "Up";
			}
		}
		base.Animate ();
	}
}
