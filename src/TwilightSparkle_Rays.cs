/*
 * Starts each ray's looping "Loop" sequence at a random offset. The half-second window for the
 * offset shifts a quarter second later per ray, so the rays run out of step.
 */
using UnityEngine;

public class TwilightSparkle_Rays : MonoBehaviour
{
	public FateAnimator[] rays;

	#region Functions
	private void Start ()
	{
		float loopStart = 0f;

		foreach (FateAnimator ray in rays)
		{
			ray.Play("Loop", Random.Range(loopStart, loopStart + .5f), FateLoopType.Loop);
			loopStart += .25f;
		}
	}
	#endregion
}
