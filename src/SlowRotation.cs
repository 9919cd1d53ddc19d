/*
 * Spins at a random rate of up to one degree per frame, either way.
 */
using UnityEngine;

public class SlowRotation : MonoBehaviour {

	float rotation;
	void Awake()
	{
		rotation = Random.Range(-1f,1f);
	}
	void Update()
	{
		transform.Rotate(0,0,rotation);
	}
}
