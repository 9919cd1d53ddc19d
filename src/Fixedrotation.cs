/*
 * Each frame, cancels the parent's z rotation, signed by parent x scale.
 */
using UnityEngine;

public class FixedRotation : MonoBehaviour
{
	private void Update()
	{
		transform.localRotation = Quaternion.Euler(0f, 0f, -transform.parent.localRotation.eulerAngles.z * transform.parent.localScale.x);
	}
}
