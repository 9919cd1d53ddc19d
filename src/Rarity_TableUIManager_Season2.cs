/*
 * Subclasses TableUIManager without adding or overriding any member.
 */
using UnityEngine;

public class Rarity_TableUIManager_Season2 : TableUIManager
{
}
