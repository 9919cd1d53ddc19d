/*
 * Cycles through animals at the feeder. Each tap plays the current animal's sound, shows only that
 * animal and starts its entry, then advances the index with wrap-around. The AnimationCompleted
 * handler walks each animal through entry, idle or song, and exit, then calls AnimateComplete,
 * which the Animating check in Animate waits on.
 */
using UnityEngine;

public class Fluttershy_Feeder : LandingInteraction {

	public FateAnimator[] fate;
	/// <summary>
	/// sfx is indexed like fate, so it needs at least as many entries.
	/// </summary>
	public string[] sfx;
	private int currFate;
	
	//Setup
	protected override void Setup() {
		foreach (FateAnimator fateAnim in fate) {
			fateAnim.AnimationCompleted += AnimComplete;
		}
		// Setup shows only the first animal and does not play it.
		EnableFate (currFate,false);
		base.Setup();
	}
	
	//Animate
	protected override void Animate() {
		if (Animating == false) {
			SoundManager.PlaySound(sfx[currFate] , HostPony);
			EnableFate (currFate);
			currFate++;
			// With three animals the index runs 0, 1, 2, then back to 0.
			if (currFate >= fate.Length)
				currFate = 0;
		}
		base.Animate ();
	}
	
	//Enable Fate
	private void EnableFate (int num, bool play = true) {
		for( int i = 0; i < fate.Length; i++ ) {
			if ( i != num ) {
				fate[i].gameObject.SetActive(false);
			}
			else {
				fate[i].gameObject.SetActive(true);
				if (play) {
					// An unlisted name is shown but never played, so this handler never reaches
					// AnimateComplete for it.
					switch (fate[i].name) {
						case "GreenBird":
							fate[i].Play("HopOut", 0f);
							break;
						case "Squirrel":
							fate[i].Play("Entrance", 0f);
							break;
						case "TwoBirds":
							fate[i].Play("Entrance", 0f);
							break;
					}
				}
			}
		}
	}
	
	//Anim Complete
	void AnimComplete (FateAnimator fateAnim, FateSequenceData fateData){
		switch (fateAnim.name) {
			case "GreenBird":
				switch(fateData.name) {
					case "HopOut":
						fateAnim.Play("Idle", 0f);
						break;
					case "Idle":
						fateAnim.Play("TakeOffAndFly", 0f);
						break;
					case "TakeOffAndFly":
						AnimateComplete ();
						break;
				}
				break;
			case "Squirrel":
				switch(fateData.name) {
					case "Entrance":
						fateAnim.Play("Idle", 0f);
						break;
					case "Idle":
						fateAnim.Play("LeapOff", 0f);
						break;
					case "LeapOff":
						AnimateComplete ();
						break;
				}
				break;
			case "TwoBirds":
				switch(fateData.name) {
					case "Entrance":
						// Each entrance has an even chance of singing before the exit.
						if (Random.value > 0.5f) {
							fateAnim.Play("Sing", 0f);
						}
						else {
							fateAnim.Play("Idle", 0f);
						}
						break;
					case "Idle":
						fateAnim.Play("Exit", 0f);
						break;
					case "Sing":
						fateAnim.Play("Exit", 0f);
						break;
					case "Exit":
						AnimateComplete ();
						break;
				}
				break;
		}
	}
}
