/*
 * Generic season two photo screen; reuses PhotoUIManager with nothing added.
 */
using UnityEngine;

public class Generic_PhotoUIManager_Season2 : PhotoUIManager 
{
    
}
