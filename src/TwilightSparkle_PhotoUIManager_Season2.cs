/*
 * Subclasses PhotoUIManager without adding or overriding any member.
 */
using UnityEngine;

public class TwilightSparkle_PhotoUIManager_Season2 : PhotoUIManager
{
}
