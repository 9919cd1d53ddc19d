/*
 * Makes three ponies jump out of a gift pile in turn. Each trigger lifts one pony, restarts its
 * sprite animation, holds it for 0.25 s and drops it back, with matching up and down sounds.
 * Ponies are taken in order 0, 1, 2, but after every third jump the next index is random.
 */
using UnityEngine;

using DG.Tweening;

public class AppleJack_GiftPile : LandingInteraction 
{
	public Transform[] Ponies;

	private int SeqCount = 0, AnimCount = 0; 

	protected override void Animate()
	{
		var PonyChosen = Ponies[AnimCount];
		
		// The sequence is keyed by the pony, so a pony still mid-jump blocks the trigger and
		// AnimCount stays put for the next try.
		if(DOTween.IsTweening(PonyChosen))
		{
			return;
		}

		AnimateComplete();

		// Jump-scare Action!
		float moveUp = 0;
		if(AnimCount == 0)
		{
			moveUp = 225;
		}
		if(AnimCount == 1)
		{
			moveUp = 200;
		}
		if(AnimCount == 2)
		{
			moveUp = 300;
		}

		// Copied because the lambdas run later, after AnimCount has already advanced.
		int slot = AnimCount;

		Sequence sequence = DOTween.Sequence();
		sequence.SetId(PonyChosen);
		sequence.Append(PonyChosen.DOLocalMoveY(moveUp, 0.25f).SetRelative().SetEase(Ease.OutQuad).OnStart(() => PlaySound(slot, "start")));
		sequence.AppendCallback(() => PlayAnim(PonyChosen));
		sequence.AppendInterval(0.25f);
		sequence.Append(PonyChosen.DOLocalMoveY(-moveUp, 0.25f).SetRelative().SetEase(Ease.InQuad).OnStart(() => PlaySound(slot, "end")));
		sequence.Play();

		AnimCount++;
		if(AnimCount > 2)
		{
			AnimCount = 0;
		}

		SeqCount++;
		// Example: jumps use 0, 1, 2, then SeqCount hits 3 and the next index is random, say 1,
		// giving 1, 2, 0 before the next random pick. Ponies needs at least three entries.
		if(SeqCount >= 3)
		{
			AnimCount = Random.Range(0, 3);
			SeqCount = 0;
		}
	}

	private void PlaySound(int slot, string type)
	{
		if(type == "start")
		{
			switch(slot)
			{
				case 0:
					SoundManager.PlaySound("sfx17_aj_surprise_up_1", HostPony, true);
					break;

				case 1:
					SoundManager.PlaySound("sfx17_aj_surprise_up_2", HostPony, true);
					break;

				case 2:
					SoundManager.PlaySound("sfx17_aj_surprise_up_3", HostPony, true);
					break;
			}
		}
		else
		{
			switch(slot)
			{
				case 0:
					SoundManager.PlaySound("sfx17_aj_surprise_down_1", HostPony, true);
					break;

				case 1:
					SoundManager.PlaySound("sfx17_aj_surprise_down_2", HostPony, true);
					break;

				case 2:
					SoundManager.PlaySound("sfx17_aj_surprise_down_3", HostPony, true);
					break;
			}
		}
	}

	private void PlayAnim(Transform t)
	{
		t.GetComponent<tk2dSpriteAnimator>().PlayFromFrame(0);
	}
}
