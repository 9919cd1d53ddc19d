/*
 * Plays a random pop-up animation when the cloud is tapped, drawing without replacement from a
 * shared static pool. Each name returns to the pool when its animation finishes. The collider
 * stays off while an animation plays, so a tap cannot start another.
 */
using UnityEngine;
using System.Collections.Generic;

public class RainbowDash_Cloud : LandingInteraction {

	public FateAnimator fateAnimator;
	
	public static List<string> availableAnimations = new List<string>();
	
	public static void SetupAnimations()
	{
		availableAnimations = new List<string>();
		availableAnimations.Add("PopDerpy");
		availableAnimations.Add("PopupScootaloo");
		availableAnimations.Add("PopSpitfire");
	}
	
	public static string GetAnimation()
	{
		if (availableAnimations.Count == 0)
			return null;
		
		int index = UnityEngine.Random.Range(0, availableAnimations.Count);
		string selected = availableAnimations[index];
		// Removing the pick keeps two clouds from playing the same animation at once;
		// HandleAnimatorComplete adds it back.
		availableAnimations.RemoveAt(index);
		
		return selected;
	} 
	
	protected override void AddHandlers()
	{
		base.AddHandlers();
		fateAnimator.AnimationCompleted += HandleAnimatorComplete;
	}
	
	protected override void RemoveHandlers()
	{
		base.RemoveHandlers();
		fateAnimator.AnimationCompleted -= HandleAnimatorComplete;
	}
	
	void HandleAnimatorComplete (FateAnimator animator, FateSequenceData sequence)
	{
		collider.enabled = true;
		AnimateComplete();
		availableAnimations.Add(sequence.name);
	}
	
	protected override void Setup()
	{
		base.Setup();
		SetupAnimations();
	}
	
	protected override void Animate()
	{
		if (!Animating)
		{
			Animating = true;
			SoundManager.PlaySound("sfx_landing_rainbowdash_02", HostPony, true, true, 0f, 1f, 1f, true);
			collider.enabled = false;
			string animation = GetAnimation()
				;
			fateAnimator.Play(animation, loopFrame:0f);
		}
		
	}
}
