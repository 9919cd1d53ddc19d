/*
 * Runs a bucket that drips on ordinary taps and dumps on a press. canDump records a pending dump:
 * a press starts Dump at once if nothing is animating, otherwise the finishing Drip starts it, and
 * a finished Dump clears the flag.
 */
using UnityEngine;
using System.Xml.Serialization;
using System.Xml.Schema;
using DarkTonic.MasterAudio;
using TouchScript.Gestures;
using DG.Tweening;
using FateGames;

public class Fluttershy_SapBucket : LandingFateInteraction
{
	private bool canDump;

	protected override void Setup()
	{
		var fate = GetComponent<FateAnimator>();
		fate.AnimationCompleted += AnimComplete;
		
		base.Setup();
	}
	
	protected override void Animate()
	{
		// While a dump is pending, Drip is not chosen, so animationName keeps its previous value.
		if(!canDump && !Animating)
		{
			SoundManager.PlaySound("sfx_landing_s2_fluttershy_08", HostPony, true, true, 0.75f);
			animationName = "Drip";
		}
		
		base.Animate();
	}
	
	protected override void HandleOnDownUIItem (tk2dUIItem obj)
	{
		//Play dump animation next
		canDump = true;
		
		if(!Animating)
		{
			SoundManager.PlaySound("sfx_landing_s2_fluttershy_02", HostPony, true, true);
			animationName = "Dump";
		}
		
		base.HandleOnDownUIItem (obj);
	}

	private void AnimComplete(FateAnimator fateAnim, FateSequenceData fateData)
	{
		switch(fateData.name)
		{
		case "Drip":
			//If we can dump, play it
			if(canDump)
			{
				SoundManager.PlaySound("sfx_landing_s2_fluttershy_02", HostPony, true, true);
				// The dump is played straight on the animator here, since the drip that just ended
				// was what held it back.
				fateAnim.Play("Dump");	
			}
			break;
		case "Dump":
			// Clearing the flag lets later taps choose Drip again.
			canDump = false;
			break;
		}
	}
}
