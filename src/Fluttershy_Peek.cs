/*
 * Each tap plays the next animator in fate with its matching sound, wrapping back to the first.
 * Any of them finishing reports the interaction complete. fate and sfx share the currFate index,
 * so sfx needs at least as many entries as fate.
 */
using UnityEngine;
using System.Xml.Serialization;
using System.Xml.Schema;
using DarkTonic.MasterAudio;
using TouchScript.Gestures;
using DG.Tweening;
using FateGames;

public class Fluttershy_Peek : LandingInteraction
{
	public FateAnimator[] fate;
	public string[] sfx;
	private int currFate;
	
	protected override void Setup()
	{
		foreach(FateAnimator animator in fate)
		{
			animator.AnimationCompleted += AnimComplete;
		}
		
		base.Setup();
	}
	protected override void Animate()
	{
		if(!Animating)
		{
			SoundManager.PlaySound(sfx[currFate], HostPony, true, true);
			
			fate[currFate].Play();
			currFate++;
			if(currFate >= fate.Length)
			{
				currFate = 0;
			}
		}
		
		base.Animate();
	}
	
	private void AnimComplete(FateAnimator fateAnim, FateSequenceData fateData)
	{
		AnimateComplete();
	}
}
