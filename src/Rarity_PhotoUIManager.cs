/*
 * Inherits all its behaviour from PhotoUIManager, adding and overriding nothing.
 */
using UnityEngine;

public class Rarity_PhotoUIManager : PhotoUIManager
{
    
}
