/*
 * Toggles a light sprite between "Light-On" and "Light-Off" on Animate. It also forces the light
 * on when the mouse button is held over its collider, which CheckMouse tests each frame with a
 * raycast through the landing manager's camera. didChange limits forcing to once per entry.
 */
using UnityEngine;

public class TwilightSparkle_RopeLight : LandingInteraction
{
	private bool didChange;
	private bool isEnabled;
	
	#region Functions
	protected override void Animate ()
	{
		AnimateComplete();
		
		tk2dSprite sprite = GetComponent<tk2dSprite>();
		
		isEnabled = !isEnabled;
		
		if (isEnabled)
		{
			sprite.SetSprite("Light-On");
		}
		else
		{
			sprite.SetSprite("Light-Off");
		}
	}
	
	private void ForceOn ()
	{
		AnimateComplete();
		
		tk2dSprite sprite = GetComponent<tk2dSprite>();
		
		isEnabled = true;
		sprite.SetSprite("Light-On");
	}
	
	protected override void AddHandlers ()
	{
		// no handlers!
	}
	
	protected override void RemoveHandlers ()
	{
		// no handlers!
	}
	
	protected override void Update ()
	{
		CheckMouse();
		
		base.Update();
	}
	
	private void CheckMouse ()
	{
		if (!Input.GetMouseButton(0))
		{
			return;
		}
			
		Ray ray = TwilightSparkle_LandingUIManager_Season2.instance.mainCam.ScreenPointToRay(Input.mousePosition);
		RaycastHit[] hits = Physics.RaycastAll(ray);
		
		foreach (RaycastHit hit in hits)
		{
			if (hit.collider.gameObject == gameObject)
			{
				if (!didChange)
				{
					didChange = true;
										
					ForceOn ();
				}
				
				return;
			}
		}
		
		// Reached only while the button is down and no hit is this object. Releasing the button
		// returns early and leaves didChange set.
		didChange = false;
	}
	#endregion
}
