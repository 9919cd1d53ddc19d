/*
 * Gives a bubble a random lifetime of 3 to 7 whole seconds and bursts it when tapped or when that
 * time runs out. isBursting lets the burst sound and "Burst" sequence play only once, and when
 * "Burst" completes the bubble's parent object is destroyed.
 */
using UnityEngine;

public class Generic_Bubble : LandingFateInteraction
{

	private float BubbleLifeTimer;
	private bool isBursting;
	
	protected override void Setup()
	{
		BubbleLifeTimer = Random.Range(3,8);
		base.Setup();
	}
	
	protected override void Animate()
	{
		if(!isBursting)
		{
			SoundManager.PlaySound("sfx_landing_s2_generic_04_3", HostPony, true, true, 0, 1, 1, true);
			isBursting = true;
			FateAnimator Fate = GetComponent<FateAnimator>();
			Fate.Play("Burst");
		}
	}
	
	protected override void HandleAnimationComplete (FateAnimator animator, FateSequenceData sequence)
	{
		if(sequence.name == "Burst")
			Destroy(transform.parent.gameObject);
	}
	
	protected override void Update()
	{
		BubbleLifeTimer -= Time.deltaTime;
		// The isBursting check stops a timeout from bursting again a bubble that was already
		// tapped.
		if(BubbleLifeTimer <= 0 && !isBursting)
		{
			SoundManager.PlaySound("sfx_landing_s2_generic_04_3", HostPony, true, true, 0, 1, 1, true);
			isBursting = true;
			FateAnimator Fate = GetComponent<FateAnimator>();
			Fate.Play("Burst");
		}
		base.Update();
	}
}
