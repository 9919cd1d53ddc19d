/*
 * Toggles a light sprite on and off on each Animate, and separately forces it on when the left
 * button is held over it. AddHandlers and RemoveHandlers are left empty, and Update raycasts from
 * the landing manager's camera instead.
 */
using UnityEngine;

public class AppleJack_RopeLight : LandingInteraction {
	
	//Animate
	private bool didChange;
	private bool isEnabled;

	protected override void Animate () {
		
		AnimateComplete ();
		tk2dSprite sprite = GetComponent<tk2dSprite>();

		// The first toggle turns the light on.
		isEnabled = !isEnabled;
		
		if (isEnabled)
			sprite.SetSprite("Light-On");
		else
			sprite.SetSprite("Light-Off");
	}
	
	//Force On
	private void ForceOn () {
		
		AnimateComplete ();
		tk2dSprite sprite = GetComponent<tk2dSprite>();
		isEnabled = true;
		sprite.SetSprite("Light-On");
	}

	//Add Handlers
	protected override void AddHandlers () { }
	
	//Remove Handlers
	protected override void RemoveHandlers () {	}
	
	//Update Interaction
	protected override void Update () {
		CheckMouse ();
		base.Update ();
	}
	
	//Check Mouse
	private void CheckMouse () {
		if (!Input.GetMouseButton(0))
			return;
		// This needs AppleJack_LandingUIManager_Season2.instance, set in its Awake, with mainCam
		// assigned.
		Ray ray = AppleJack_LandingUIManager_Season2.instance.mainCam.ScreenPointToRay(Input.mousePosition);
        RaycastHit[] hits = Physics.RaycastAll(ray);
        foreach (RaycastHit hit in hits) {
			if (hit.collider.gameObject == gameObject) {
				// A held press forces the light on only once.
				if (!didChange) {
					didChange = true;
					ForceOn ();	
				}
				return;
			}
		}			
		// didChange clears only on a frame where the button is held but no hit is this object;
		// releasing the button leaves it unchanged.
		didChange = false;
	}
}
