/*
 * Plain data component with three public fields and no methods of its own.
 */
using UnityEngine;

public class PickupItem : MonoBehaviour {
	public Vector3 HomePos;
	public int AssociatedPony = 0;
	public Vector3 DragOffset;
}
