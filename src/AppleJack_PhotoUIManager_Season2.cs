/*
 * Adds nothing to PhotoUIManager; all behaviour is inherited.
 */
using UnityEngine;

public class AppleJack_PhotoUIManager_Season2 : PhotoUIManager {
		
}
