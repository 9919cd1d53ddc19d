/*
 * Runs a swinging chandelier. Setup tints and loops every flame in the current colour and pushes
 * the body. Start begins a looping ambient sound that OnDisable stops. Each tap plays the next of
 * three sounds, shifts every flame to the next colour, pushes again and keeps Animating set until
 * a one-second tween completes.
 */
using UnityEngine;
using DG.Tweening;

public class TwilightSparkle_Chandelier : LandingInteraction {
	
	public FateAnimator[] flames;
	public Color[] flameColors;
	private int flameColorIndex = 0;
	
	private string[] chandelierSFX = new string[] {"sfx_landing_twilight_01", "sfx_landing_twilight_01a","sfx_landing_twilight_01b"};
	private int currentChandelier = 0;
	
	//Setup
	protected override void Setup() {
		base.Setup();
		foreach (FateAnimator currentFlame in flames) {
			currentFlame.tint = true;
			currentFlame.tintColor = flameColors[flameColorIndex];
			// A random start time up to 0.75 puts the flames out of step.
			currentFlame.currentSequenceTime = UnityEngine.Random.Range(0,0.75f);
			currentFlame.Play("Loop", FateLoopType.Loop);
		}
		Sway();
	}
	
	void Start() {
		SoundManager.PlaySound("sfx_landing_twilight_05" , HostPony, false, true, 0, 1, .2f, true);
	}
	
	//Disabled
	protected override void OnDisable () {
		base.OnDisable ();
		SoundManager.StopSound("sfx_landing_twilight_05", HostPony);
	}

	//Animate
	protected override void Animate() {
		if (Animating == false) {
			Animating = true;			
			SoundManager.PlaySound(chandelierSFX[currentChandelier] , HostPony);
			currentChandelier++;
			// With three sounds the index runs 0, 1, 2, then wraps to 0; the colour index wraps
			// the same way.
			if (currentChandelier >= chandelierSFX.Length) currentChandelier = 0;
			flameColorIndex++;
			if (flameColorIndex >= flameColors.Length) flameColorIndex = 0;
			foreach (FateAnimator currentFlame in flames) {
				currentFlame.tint = true;
				currentFlame.tintColor = flameColors[flameColorIndex];
			}
			// The tween runs animateFloat to 1 over one second and then calls AnimateComplete;
			// base.Animate is not called.
			animateFloatTweener = DOTween.To(() => animateFloat, x => animateFloat = x, 1f, 1f).OnComplete(AnimateComplete);
			Sway();
		}
	}
	
	//Sway
	private void Sway () {
		int swayVelocity = -5000000;
		// Spin is cleared first, then a large force is applied at the first flame, reversed when
		// the body was turning toward positive z.
		if (rigidbody.angularVelocity.z > 0)
			swayVelocity *= -1;
		rigidbody.angularVelocity = Vector3.zero;
		rigidbody.AddForceAtPosition(Vector3.right * swayVelocity, flames[0].gameObject.transform.position);
	}
}
