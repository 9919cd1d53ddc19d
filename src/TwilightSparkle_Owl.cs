/*
 * Animates a swaying owl that plays a tap on request and an Idle sequence after a random wait.
 * UpdateInteraction counts the wait down only while the owl is not animating and its animator is
 * not playing. Dropping below zero plays Idle once, and the negative count then blocks further
 * idles until a completed animation resets it.
 */
using UnityEngine;

public class TwilightSparkle_Owl : LandingFateInteraction {

	//The threshold of time to wait before doing an idle anim
	private float birdIdle = 5f;
	
	//SETUP ====================================================================================================================
	protected override void Setup() {
		base.Setup ();
		Sway ();
		ResetBirdIdle();
	}

	//UPDATE INTERACTION =======================================================================================================
	protected override void UpdateInteraction () {
		base.UpdateInteraction ();
		FateAnimator fateAnim = GetComponent<FateAnimator>();
		
		//Play the idle animation if time has exceeded the threshold
		if (birdIdle >= 0 && Animating == false && fateAnim.IsPlaying () == false) {
			birdIdle -= Time.deltaTime;
			if (birdIdle < 0) {
				fateAnim.Play("Idle", FateLoopType.Once);
			}
		}
	}
	
	//RESET BIRD IDLE ==========================================================================================================
	private void ResetBirdIdle() {
		// The next idle waits between 2 and 5 seconds.
		birdIdle = Random.Range (2f, 5f);
	}
	
	//ANIMATE ==================================================================================================================
	protected override void Animate() {
		if (Animating == false) {
			FateAnimator fateAnim = GetComponent<FateAnimator>();
			if (fateAnim != null) {
				//Don't want to cancel out of a tap in progress
				if (fateAnim.currentSequence.name != "Tap" || fateAnim.IsPlaying () == false) {
					// This replaces the base Animate entirely: it sets Animating, plays the
					// optional sound, sways and plays animationName.
					Animating = true;
					if (!string.IsNullOrEmpty(soundToPlay)) {
						SoundManager.PlaySound(soundToPlay, HostPony);
					}
					Sway ();
					fateAnim.Play(animationName);
				}
			}			
		}
	}
	
	//SWAY =====================================================================================================================
	private void Sway () {
		int swayVelocity = -5000000;
		if (rigidbody.angularVelocity.z > 0)
			swayVelocity *= -1;
		rigidbody.angularVelocity = Vector3.zero;
		// The force acts 400 units below the owl, reversed when it was turning toward positive z.
		rigidbody.AddForceAtPosition(Vector3.right * swayVelocity, transform.position + Vector3.down * 400);
	}
	
	//HANDLE ANIMATION COMPLETE ================================================================================================
	protected override void HandleAnimationComplete (FateAnimator animator, FateSequenceData sequence) {
		
		// Resetting after every completion, Idle included, restarts the countdown for the next
		// idle.
		ResetBirdIdle ();
		
		base.HandleAnimationComplete (animator, sequence);
	}
}
