/*
 * Drives the season-two centerpiece mice through a small state loop. A click pops up the first
 * mouse still in HayOnly and plays its entry sound. A random timer in Update makes mice in
 * IdleStill bounce. The AnimationCompleted handler moves each mouse from PopUp to IdleStill, from
 * IdleBounce back to IdleStill or down with an exit sound, and from GoDown back to HayOnly, so
 * Start must subscribe every mouse first.
 */
using UnityEngine;
using DG.Tweening;

public class AppleJack_Centerpiece_Season2 : Centerpiece {
	
	//Mice
	public FateAnimator[] Mice;
	//Idle Timer
	private float idleTimer;
	//Idle Timer Elapsed
	private float idleTime;
	
	//Start
	protected override void Start() {
		// The first current player is the pony passed to every sound played here.
		HostPony = MainController.instance.CurrentPlayers[0];
		foreach (FateAnimator fateAnim in Mice) {
			// Without this subscription a mouse would stop after PopUp, IdleBounce or GoDown
			// instead of moving on.
			fateAnim.AnimationCompleted += AnimComplete;
		}
		base.Start();
	}
	
	//Handle On Click
	protected override void HandleOnClickUIItem(tk2dUIItem clickedItem) {
		foreach (FateAnimator fateAnim in Mice) {
			if (fateAnim.currentSequence.name == "HayOnly") {
				fateAnim.Play("PopUp");
				PlayInSound (fateAnim.name);
				// Only one hidden mouse pops up per click; if none is in HayOnly, the click pops
				// nothing.
				break;
			}
		}
		base.HandleOnClickUIItem (clickedItem);
	}
	
	//Update
	void Update () {
		idleTimer += Time.deltaTime;
		if (idleTimer >= idleTime) {
			idleTimer = 0f;
			// idleTime starts at 0, so the first pass runs on the first frame; later passes come
			// every 0.5 to 1 second.
			idleTime = Random.Range (0.5f,1f);
			PlayIdle ();
		}
	}
	
	//PLAY IDLE
	private void PlayIdle () {
		foreach (FateAnimator fateAnim in Mice) {
			if (fateAnim.currentSequence.name == "IdleStill") {
				// Each still mouse has an even chance to bounce on each pass.
				if (Random.value >= 0.5f) {
					fateAnim.Play("IdleBounce");
				}
			}
		}
	}
	
	/// <summary>
	/// The sound is chosen by the mouse's object name. Names not listed play nothing, and both
	/// pumpkin mice share one sound.
	/// </summary>
	private void PlayInSound (string type) {
		switch (type) {
			case "LidMouse":
				SoundManager.PlaySound("sfx_centertable_s2_applejack_01" , HostPony);
				break;
			case "PumpkinMouse1":
				SoundManager.PlaySound("sfx_centertable_s2_applejack_03" , HostPony);
				break;
			case "PumpkinMouse2":
				SoundManager.PlaySound("sfx_centertable_s2_applejack_03" , HostPony);
				break;
		}
	}
	
	private void PlayOutSound (string type) {
		switch (type) {
			case "LidMouse":
				SoundManager.PlaySound("sfx_centertable_s2_applejack_02" , HostPony);
				break;
			case "PumpkinMouse1":
				SoundManager.PlaySound("sfx_centertable_s2_applejack_04" , HostPony);
				break;
			case "PumpkinMouse2":
				SoundManager.PlaySound("sfx_centertable_s2_applejack_04" , HostPony);
				break;
		}
	}
	
	//Anim Complete
	private void AnimComplete (FateAnimator fateAnim, FateSequenceData fateData) {
		switch (fateData.name) {
			case "PopUp": 
				fateAnim.Play("IdleStill");
				break;
			case "IdleBounce":
				// Half of the bounces end with the mouse going down; the rest return to IdleStill.
				if (Random.value >= 0.5f) {
					fateAnim.Play("GoDown");
					PlayOutSound (fateAnim.name);
				}
				else {
					fateAnim.Play("IdleStill");
				}
				break;
			case "GoDown": 
				// Returning to HayOnly makes this mouse a target for the next click.
				fateAnim.SetSequence("HayOnly", 0f, true, FateLoopType.Once);
				break;
		}
	}
}
