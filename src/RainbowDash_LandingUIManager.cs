/*
 * Landing screen manager for this character, adding nothing to LandingUIManager.
 */
using UnityEngine;

public class RainbowDash_LandingUIManager : LandingUIManager 
{	

}
