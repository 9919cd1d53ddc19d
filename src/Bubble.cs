/*
 * Gives this object a random scale from 0.8 to 1.2, then pushes it along a random diagonal.
 */
using UnityEngine;

public class Bubble : MonoBehaviour {

	void Start()
	{
		transform.localScale = Vector3.one * Random.Range(0.8f,1.2f);
		rigidbody2D.AddForce( new Vector2(Random.value >= 0.5f ? 1 : -1,Random.value >= 0.5f ? 1 : -1) * Random.Range(50,75),ForceMode2D.Impulse);
	}
}
