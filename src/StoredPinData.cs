using UnityEngine;

/// <summary>
/// Data holder on a map pin; Data and PulloutDirection ("Right" or "Left") are set from code, not
/// the Inspector.
/// </summary>
public class StoredPinData : MonoBehaviour
{
	[HideInInspector]
	public PinData Data;

	[HideInInspector]
	public string PulloutDirection;
}
