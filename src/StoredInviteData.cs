using UnityEngine;

/// <summary>
/// Data holder on an opened invite; Data is set from code, not the Inspector.
/// </summary>
public class StoredInviteData : MonoBehaviour
{
	[HideInInspector]
	public InviteData Data;
}
