/*
 * Table screen manager for this character, adding nothing to TableUIManager.
 */
using UnityEngine;

public class RainbowDash_TableUIManager : TableUIManager 
{	
}
