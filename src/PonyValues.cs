/*
 * Holds three positions set in the inspector: Home, Peaking, Outside.
 */
using UnityEngine;
using HutongGames.PlayMaker;

public class PonyValues:MonoBehaviour {
	public Vector3 Home;
	public Vector3 Peaking;
	public Vector3 Outside;
}
