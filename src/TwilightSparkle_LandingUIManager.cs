/*
 * Adds nothing to LandingUIManager; all behaviour is inherited.
 */
using UnityEngine;

public class TwilightSparkle_LandingUIManager : LandingUIManager {

}
