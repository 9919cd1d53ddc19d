/*
 * Holds a slot, home position, linked transform and pony name; it has no behaviour.
 */
using UnityEngine;
using DG.Tweening;

public class Twilight_Key : MonoBehaviour {
	
	public int Slot;
	
	public Vector3 HomePos;
	
	public Transform Linked;
	
	public string AssociatedPony;	
}
