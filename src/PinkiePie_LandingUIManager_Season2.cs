/*
 * Season two landing screen; reuses LandingUIManager with nothing added.
 */
using UnityEngine;

public class PinkiePie_LandingUIManager_Season2 : LandingUIManager 
{
}
