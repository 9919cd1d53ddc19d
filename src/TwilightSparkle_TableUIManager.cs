/*
 * Sets both food spacings to 500 before the base table setup runs.
 */
using UnityEngine;

public class TwilightSparkle_TableUIManager : TableUIManager {
	
	//Start
	protected override void Start () {
		foodSpacingX = 500;
		foodSpacingY = 500;
		base.Start();
	}
}
