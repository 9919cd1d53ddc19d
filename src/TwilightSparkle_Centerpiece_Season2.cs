/*
 * Lights crystals one at a time on each press; each lit crystal plays "ColorOn" and then loops
 * "ColorSteady". Once no crystal is left on "ColorOff", the next press turns all crystals off
 * instead. It also picks a random starting crystal and ignores presses for 0.75 seconds.
 */
using UnityEngine;
using System.Collections;

public class TwilightSparkle_Centerpiece_Season2 : Centerpiece
{
	public FateAnimator[] Crystals;
	
	private int currCrystal;
	private bool isResetting;

	#region Functions
	protected override void Start ()
	{
		HostPony = MainController.instance.CurrentPlayers[0];
		
		foreach (FateAnimator crystal in Crystals)
		{
			crystal.Play("ColorOff", 1);
			crystal.AnimationCompleted += AnimComplete;
		}
	
		// The handler is bound to OnDownUIItem, so a crystal lights when the item is pressed
		// rather than on release.
		GetComponent<tk2dUIItem>().OnDownUIItem += HandleOnClickUIItem;
	}
	
	protected override void HandleOnClickUIItem (tk2dUIItem clickedItem)
	{
		if (isResetting)
		{
			return;
		}
		
		PlayNextCrystal();

		base.HandleOnClickUIItem (clickedItem);
	}	

	private void PlayNextCrystal ()
	{
		bool shouldReset = true;
		
		foreach (FateAnimator crystal in Crystals)
		{
			// A crystal counts as unlit only while its current sequence is "ColorOff"; "ColorOn"
			// and "ColorSteady" both count as lit.
			if (crystal.currentSequence.name == "ColorOff")
			{
				shouldReset = false;
				break;
			}
		}
		
		if (shouldReset)
		{
			currCrystal = Random.Range(0, Crystals.Length);
			
			isResetting = true;
			
			StartCoroutine(DelayReset());
		
			foreach (FateAnimator crystal in Crystals)
			{
				crystal.Play("ColorOff", 0);
			}
			
			return;
		}
		
		SoundManager.PlaySound("sfx_centertable_s2_twilightsparkle", HostPony);
		
		Crystals[currCrystal].Play("ColorOn", 0);
		
		// Wraps to 0 after the last crystal, so lighting continues past the end from whatever
		// random start was chosen.
		currCrystal ++;
		if (currCrystal >= Crystals.Length)
		{
			currCrystal = 0;
		}
	}
	
	private IEnumerator DelayReset ()
	{
		yield return new WaitForSeconds(.75f);
		
		isResetting = false;
	}
	
	private void AnimComplete(FateAnimator fateAnim, FateSequenceData fateData)
	{
		switch (fateData.name)
		{
			case "ColorOn":
				fateAnim.Play("ColorSteady", FateLoopType.Loop);
				break;
		}
	}
	#endregion
}
