/*
 * Adds no members; its behaviour comes from LandingFateInteraction.
 */
using UnityEngine;

public class Generic_Gem : LandingFateInteraction
{

}
