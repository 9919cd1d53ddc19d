/*
 * Adds no members; every behaviour comes from LandingFateInteraction.
 */
using UnityEngine;
public class AppleJack_ClockTower : LandingFateInteraction {
	
}
