/*
 * Sets the food spacing to 525 before the base table setup runs.
 */
using UnityEngine;

public class AppleJack_TableUIManager_Season2 : TableUIManager {
	
	//Start
	protected override void Start () {
		foodSpacingX = 525f;
		base.Start ();
	}
}
