/*
 * Uses TableUIManager's behaviour unchanged for this scene.
 */
using UnityEngine;

public class AppleJack_TableUIManager : TableUIManager 
{

}
