/*
 * Inherits all its behaviour from LandingUIManager, adding and overriding nothing.
 */
using UnityEngine;

public class Rarity_LandingUIManager : LandingUIManager
{
    
}
