/*
 * A tap turns on the sparkle and particles for three seconds and plays soundToPlay if one is set.
 * The collider is disabled meanwhile so taps are ignored, and AnimateComplete turns everything
 * back off.
 */
using UnityEngine;
using DG.Tweening;

public class RainbowDash_Sparkler : LandingInteraction {
	
	public GameObject sparkle;
	public GameObject particles;
	public string soundToPlay = null;
	
	protected override void Setup()
	{
		base.Setup();
		Off();
	}
	
	protected override void Animate()
	{
		if (!Animating)
		{
			if (!string.IsNullOrEmpty(soundToPlay))
			{
				SoundManager.PlaySound(soundToPlay, HostPony, loop:true);
			}
			
			Animating = true;
			// The 3-second tween of animateFloat is what triggers AnimateComplete.
			animateFloatTweener = DOTween.To(()=> animateFloat, x=> animateFloat = x, 1, 3).OnComplete(AnimateComplete);
			On();
		}
	}
	
	protected override void AnimateComplete ()
	{
		base.AnimateComplete ();
		Off();
	}
	
	void Off()
	{
		sparkle.SetActive(false);
		particles.SetActive(false);
		collider.enabled = true;
	}
	
	void On()
	{
		sparkle.SetActive(true);
		particles.SetActive(true);
		collider.enabled = false;
	}
}
