/*
 * Declares Rarity's landing UI manager, adding nothing to LandingUIManager.
 */
using UnityEngine;

public class Rarity_LandingUIManager_Season2 : LandingUIManager
{
	
}
