/*
 * Pops three different apples up and back down, each starting 0.25 s after the last, and ignores
 * new triggers until the burst ends. Every pick is removed from a working copy of Apples, so no
 * apple is chosen twice. Only the third apple's tween plays the woosh, then the splash, and clears
 * Animating.
 */
using UnityEngine;

using DG.Tweening;
using System.Linq;

using System.Collections.Generic;

public class AppleJack_Bobbing : LandingInteraction 
{
	public Transform[] Apples;

	protected override void Animate()
	{
		if(Animating)
		{
			return;
		}

		Animating = true;

		List<Transform> apples = new List<Transform>();
		foreach(Transform apple in Apples)
		{
			apples.Add(apple);
		}

		// Needs at least three apples; with fewer, the working list empties and indexing it fails.
		for(int i = 0; i < 3; i++)
		{
			int randomApple = Random.Range(0, apples.Count);
			if(i == 2)
			{
				// SetRelative with a two-loop Yoyo lifts the apple 50–199 units and returns it to
				// its start, taking 0.5 s in all.
				apples[randomApple].DOLocalMoveY(Random.Range(50, 200), 0.25f).SetDelay(i * 0.25f).SetRelative().SetLoops(2, LoopType.Yoyo).SetEase(Ease.OutQuad).OnStart(() => PlayWoosh(randomApple)).OnComplete(() => AnimationDone(randomApple));
			}
			else
			{
				apples[randomApple].DOLocalMoveY(Random.Range(50, 200), 0.25f).SetDelay(i * 0.25f).SetRelative().SetLoops(2, LoopType.Yoyo).SetEase(Ease.OutQuad);
			}

			apples.RemoveAt(randomApple);
		}
	}

	private void PlayWoosh(int i)
	{
		SoundManager.PlaySound("sfx41_woosh_" + (i + 1).ToString(), HostPony, true);
	}

	private void AnimationDone(int i)
	{
		AnimateComplete();
		Animating = false;
		PlaySplash(i);
	}

	private void PlaySplash(int i)
	{
		SoundManager.PlaySound("sfx40_splash_" + (i + 1).ToString(), HostPony, true);
	}
}
