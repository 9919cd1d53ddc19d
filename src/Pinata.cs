/*
 * Holds a pinata's state; Health becomes 15 once Start runs, whatever value the Inspector held.
 */
using UnityEngine;

public class Pinata : MonoBehaviour {
	[HideInInspector]
	public int Health = 0;
	
	public int Slot = 0;
	[HideInInspector]
	public Vector3 HomePos;
	
	public GameObject DeathParticle;
	
	// Use this for initialization
	void Start () {
		Health = 15;
	}
}
