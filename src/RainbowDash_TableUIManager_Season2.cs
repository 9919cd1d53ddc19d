/*
 * Widens the food spacing to 500 before the base table setup runs.
 */
using UnityEngine;

public class RainbowDash_TableUIManager_Season2 : TableUIManager
{
	protected override void Start ()
	{
		foodSpacingX = 500f;
		base.Start();
	}
}
