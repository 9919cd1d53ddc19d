/*
 * Opens and closes stage curtains on each interaction and ignores input while they move. Each time
 * the curtains finish opening, the stage sprite advances from StagePony1 through StagePony5 and
 * wraps.
 */
using UnityEngine;

public class Rarity_StagePony : LandingInteraction
{
	public tk2dSprite StagePony;
	public FateAnimator Curtains;
	
	private int currStagePony = 1;
	private int maxStagePony = 5;

	protected override void Setup()
	{
		// Playing CurtainsClose with its full duration sets up the closed state that Animate
		// checks.
		Curtains.Play("CurtainsClose", Curtains.sequencesByName["CurtainsClose"].duration);
		Curtains.AnimationCompleted += AnimComplete;
		base.Setup ();	
	}

	private void AnimComplete (FateAnimator fateAnim, FateSequenceData fateData)
	{
		// Every completed curtain animation clears the busy state, including this initial close.
		AnimateComplete();

		switch(fateData.name)
		{
		case "CurtainsOpen":
			ChangePony();
			break;
		}
	}

	protected override void Animate()
	{
		if (Animating)
			return;

		Animating = true;

		// Any sequence other than CurtainsClose, including CurtainsOpen, leads to closing.
		if (Curtains.currentSequence.name == "CurtainsClose")
		{
			SoundManager.PlaySound("sfx_landing_s2_rarity_04_2", HostPony);
			Curtains.Play ("CurtainsOpen", 0f);
		}
		else
		{
			SoundManager.PlaySound("sfx_landing_s2_rarity_04_1", HostPony);
			Curtains.Play ("CurtainsClose", 0f);
		}
	}
	
	private void ChangePony()
	{
		// The sprite is set before the counter advances, so the first opening shows StagePony1.
		StagePony.SetSprite ("StagePony" + currStagePony);
		currStagePony++;
		if (currStagePony > maxStagePony)
			currStagePony = 1;
	}
}
