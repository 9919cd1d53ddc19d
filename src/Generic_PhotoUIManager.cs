/*
 * Adds no members to PhotoUIManager; all behavior is inherited unchanged.
 */
using UnityEngine;

public class Generic_PhotoUIManager : PhotoUIManager {
}
