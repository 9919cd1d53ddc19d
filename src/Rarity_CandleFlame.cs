/*
 * Plays the Default sequence on a loop from a random start time, so that several copies start out
 * of phase.
 */
using UnityEngine;

public class Rarity_CandleFlame : MonoBehaviour
{
	private void Start()
    {
        FateAnimator anim = GetComponent<FateAnimator>();

        if (anim != null)
        {
            anim.Play("Default", UnityEngine.Random.Range(0f, anim.currentSequence.duration), FateLoopType.Loop);
        }
	}
}
