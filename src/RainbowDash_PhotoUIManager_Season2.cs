/*
 * Declares a Rainbow Dash photo UI manager that adds nothing to PhotoUIManager.
 */
using UnityEngine;

public class RainbowDash_PhotoUIManager_Season2 : PhotoUIManager
{

}
