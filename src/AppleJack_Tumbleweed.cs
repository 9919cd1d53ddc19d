/*
 * Rolls a tumbleweed rightward across the landing every few seconds at a random speed, and a tap
 * bursts it. Update either moves it while traveling or counts down to the next roll.
 * AnimateComplete stops it and puts it back at its home position.
 */
using UnityEngine;

public class AppleJack_Tumbleweed : LandingFateInteraction {

	//Variables
	Vector3 HomePos;	
	float weedTimer;
	float weedTime = 2f;
	float weedSpeed = 500f;
	bool isTraveling;
	
	//Setup
	protected override void Setup () {
		HomePos = transform.localPosition;
		base.Setup ();
	}
	
	//Update
	protected override void Update () {
		
		if (isTraveling) {	
			transform.localPosition += Vector3.right * Time.deltaTime * weedSpeed;
			// The run ends at the mirror of home; for example, home x = -600 ends once x passes
			// 600.
			if (transform.localPosition.x > HomePos.x * -1) {
				AnimateComplete();
			}			
		}
		else {
			weedTimer += Time.deltaTime;
			if (weedTimer >= weedTime) {
				weedTimer = 0f;
				// The integer Range excludes its maximum, so the next wait is 2, 3 or 4 seconds;
				// the first is 2.
				weedTime = Random.Range (2, 5);
				SummonWeed ();
			}
		}		
		
		base.Update ();
	}
	
	//Animate
	protected override void Animate () {
		SoundManager.PlaySound("sfx_landing_s2_applejack_06" , HostPony);
		// Stopping travel keeps the burst in place; base.Animate is not called here.
		isTraveling = false;
		FateAnimator fateAnim = GetComponent<FateAnimator>();
		fateAnim.Play("Burst", 0f);
	}
	
	//Animation Complete
	protected override void AnimateComplete () {
		isTraveling = false;
		transform.localPosition = HomePos;
		base.AnimateComplete ();
	}
	
	
	//Summon Weed
	private void SummonWeed () {
		// The speed is a whole number from 500 to 999 units per second.
		weedSpeed = Random.Range(500,1000);
		FateAnimator fateAnim = GetComponent<FateAnimator>();
		fateAnim.Play("Traveling", FateLoopType.Loop);
		isTraveling = true;
	}
}
