/*
 * Exposes the most recently awoken instance through a static property, so other scripts can reach
 * its mainCam.
 */
using UnityEngine;

public class TwilightSparkle_LandingUIManager_Season2 : LandingUIManager
{
	public Camera mainCam;
	
	#region Properties
	private static TwilightSparkle_LandingUIManager_Season2 _instance;

	public static TwilightSparkle_LandingUIManager_Season2 instance
	{
  		get {
				return _instance;
		    }
	}
	#endregion

	#region Functions
	protected override void Awake ()
	{
		_instance = this;
		
		base.Awake ();
	}
	#endregion
}
