/*
 * Plays the party cannon sound at the host pony and fires both confetti systems on every animation
 * trigger.
 */
using UnityEngine;

public class PinkiePie_Cannon : LandingFateInteraction
{
	public ParticleSystem confetti1;
	public ParticleSystem confetti2;

	protected override void HandleAnimationTrigger(FateAnimator animator, FateSequenceData sequence, FateTriggerData trigger)
	{
		SoundManager.PlaySound("sfx10_party_canon", HostPony);
		confetti1.Play();
		confetti2.Play();
	}
}
