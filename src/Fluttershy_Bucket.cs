/*
 * Holds a bucket's food type, home position and slot; only Slot is shown in the Inspector.
 */
using UnityEngine;

public class Fluttershy_Bucket : MonoBehaviour 
{
	[HideInInspector]
	public string FoodType;

	[HideInInspector]
	public Vector3 HomePos;

	public int Slot;
}
