/*
 * Plays this character's idle animations one at a time, waiting a random one to five seconds
 * between them. Each clip's library is loaded from Resources by its name just before it plays.
 */
using UnityEngine;

public class AppleJack_Anim : MonoBehaviour {

	tk2dSpriteAnimator			anim;
	float						idleTimer = 0f;
	bool						isPlaying = false;

	int 						AnimCount = 1;
	int 						TotalAnims = 1;

	int							SeqCount = 0;

	void Start()
	{
		anim = GetComponent<tk2dSpriteAnimator>();
		anim.AnimationCompleted += AnimationComplete;
	}

	/// <summary>
	/// Steps to the next clip number, wrapping past TotalAnims, and after TotalAnims completions
	/// jumps to a random number from 1 to TotalAnims.
	/// </summary>
	void AnimationComplete(tk2dSpriteAnimator animator, tk2dSpriteAnimationClip clip)
	{
		AnimCount++;
		if (AnimCount > TotalAnims)
		{
			AnimCount = 1;
		}

		SeqCount++;
		if (SeqCount >= TotalAnims)
		{
			AnimCount = Random.Range(1,TotalAnims+1);
			SeqCount=0;
		}

		isPlaying = false;
		idleTimer = Random.Range(1f,5);
	}

	void Update()
	{
		idleTimer -= Time.deltaTime;
		if (idleTimer <= 0 && isPlaying == false)
		{
			isPlaying = true;
			string animationName = "Idle" + AnimCount;
			tk2dSpriteAnimation library = Resources.Load<tk2dSpriteAnimation>("Animations/AppleJack/"+animationName);
			anim.Library = library;
			anim.Play(animationName);
			Resources.UnloadUnusedAssets();
		}
	}
}
