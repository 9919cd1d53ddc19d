/*
 * Season two photo screen; reuses PhotoUIManager with nothing added.
 */
using UnityEngine;

public class PinkiePie_PhotoUIManager_Season2 : PhotoUIManager 
{
}
