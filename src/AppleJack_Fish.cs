/*
 * Adds two water ripples to the fish's jump. While a jump runs, Update reads the fish's sequence
 * time and shows and replays the Ripple animator once past 0.25 seconds and once past 1.35
 * seconds.
 */
using UnityEngine;

public class AppleJack_Fish : LandingFateInteraction {
	
	
	//Ripple
	public FateAnimator Ripple;
	private bool rippleOut;
	private bool rippleIn;
	private bool isJumping;
	
	
	//Setup
	protected override void Setup () {
		Ripple.gameObject.SetActive(false);
		rippleIn = false;
		rippleOut = false;
		isJumping = false;
		base.Setup ();
	}
	
	//Animate
	protected override void Animate () {
		// The flags reset only when no animation is running, so a tap during a jump does not
		// replay the ripples.
		if (Animating == false) {
			rippleIn = false;
			rippleOut = false;
			isJumping = true;
		}
		base.Animate ();
	}
	
	//Animation Complete
	protected override void AnimateComplete () {
		rippleIn = false;
		rippleOut = false;
		isJumping = false;
		base.AnimateComplete ();
	}
	
	//Update
	protected override void Update () {
		if (isJumping == true) {
			FateAnimator fateAnim = GetComponent<FateAnimator>();
			// Each flag lets its ripple fire once per jump.
			if (fateAnim.currentSequenceTime > 0.25f && rippleOut == false) {
				rippleOut = true;
				Ripple.gameObject.SetActive(true);
				Ripple.Play("Ripple", 0f);
			}
			if (fateAnim.currentSequenceTime > 1.35f && rippleIn == false) {
				rippleIn = true;
				Ripple.gameObject.SetActive(true);
				Ripple.Play("Ripple", 0f);
			}	
		}
		base.Update ();

	}
}
