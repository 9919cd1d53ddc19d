/*
 * Landing interaction that uses LandingFateInteraction unchanged, adding no members.
 */
using UnityEngine;

public class PinkiePie_Instrument : LandingFateInteraction 
{
}
