using UnityEngine;
using DG.Tweening;

/// <summary>
/// Singleton access so that scene objects such as the rope light can reach mainCam.
/// </summary>
public class AppleJack_LandingUIManager_Season2 : LandingUIManager {

	//Get a Static Reference to the Game
    private static AppleJack_LandingUIManager_Season2 _instance;
    public Camera mainCam;
	
	public static AppleJack_LandingUIManager_Season2 instance {
		get {
			return _instance;
		}
	}
	
	//Initialize Main Controller
	protected override void Awake () {
		// The last instance to wake replaces any earlier one.
		_instance = this;
		base.Awake ();
	}
	
	
	
}
