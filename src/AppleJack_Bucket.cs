using UnityEngine;

/// <summary>
/// Data holder; HomePos is set from code, not the Inspector.
/// </summary>
public class AppleJack_Bucket : MonoBehaviour
{
	[HideInInspector]
	public Vector3 HomePos;
}
