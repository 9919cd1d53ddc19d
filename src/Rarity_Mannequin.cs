/*
 * Declares the mannequin as a LandingFateInteraction with no behaviour of its own.
 */
using UnityEngine;

public class Rarity_Mannequin : LandingFateInteraction
{
	
}
