/*
 * Photo screen manager for this character, adding nothing to PhotoUIManager.
 */
using UnityEngine;

public class RainbowDash_PhotoUIManager : PhotoUIManager{
}
