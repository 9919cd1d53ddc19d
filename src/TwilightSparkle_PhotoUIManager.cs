/*
 * Adds nothing to PhotoUIManager; all behaviour is inherited.
 */
using UnityEngine;

public class TwilightSparkle_PhotoUIManager : PhotoUIManager {
	
}
