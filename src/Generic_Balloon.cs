/*
 * Gives a balloon a random lifetime and pops it when tapped or when that time runs out, whichever
 * comes first. isBursting lets the pop sound and "Pop" sequence play only once, and when "Pop"
 * completes the parent object is destroyed.
 */
using UnityEngine;

public class Generic_Balloon : LandingFateInteraction
{

	private float BalloonLifeTimer;
	private bool isBursting;

	protected override void Setup()
	{
		// Int overload of Random.Range, so the lifetime is a whole number of seconds from 8 to 14.
		BalloonLifeTimer = Random.Range(8,15);
		base.Setup();
	}

	protected override void Animate()
	{
		if(!isBursting)
		{
			SoundManager.PlaySound("sfx_landing_s2_generic_03", HostPony, true, true, 0, 1, 1, true);
			isBursting = true;
			FateAnimator Fate = GetComponent<FateAnimator>();
			Fate.Play("Pop");
		}
	}

	protected override void HandleAnimationComplete (FateAnimator animator, FateSequenceData sequence)
	{
		// Destroying the parent rather than this object removes the whole balloon, not just this
		// child.
		if(sequence.name == "Pop")
			Destroy(transform.parent.gameObject);
	}

	protected override void Update()
	{
		BalloonLifeTimer -= Time.deltaTime;
		if(BalloonLifeTimer <= 0 && !isBursting)
		{
			SoundManager.PlaySound("sfx_landing_s2_generic_03", HostPony, true, true, 0, 1, 1, true);
			isBursting = true;
			FateAnimator Fate = GetComponent<FateAnimator>();
			Fate.Play("Pop");
		}
		base.Update();
	}
}
