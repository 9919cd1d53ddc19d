/*
 * Tube slot index, home position, link and assigned pony value.
 */
using UnityEngine;

public class Generic_Tube : MonoBehaviour 
{
	public int Slot;
	public Vector3 HomePos;
	
	public Transform Linked;
	
	public string AssociatedPony;
}
