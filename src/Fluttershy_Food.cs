using UnityEngine;
using System.Collections.Generic;
public class Fluttershy_Food : MonoBehaviour 
{
	[HideInInspector]
	public int Slot;

	[HideInInspector]
	public Vector3 StartPos;

	[HideInInspector]
	public List<Vector3> StoredPositions;

	[HideInInspector]
	public bool Thrown;

	void Update()
	{
		// Any food that is off screen is destroyed, whether thrown or not.
		if (!renderer.isVisible) Destroy(this.gameObject); //stop food from cluttering memory just in case;
	}
}
