/*
 * Drives a press-and-hold candle. While the item is held, Update scrubs the candle's "Tap2hold"
 * sequence forward in step with a timer. When the timer reaches 0.9 it plays the refill and the
 * pour. From that point isResetting blocks new presses until "Tap3Refill" completes; AnimComplete
 * then hides the pour and rewinds the candle.
 */
using UnityEngine;

public class Rarity_Centerpiece_Season2 : Centerpiece
{
	public FateAnimator[] Flames;
	public FateAnimator Pour;
	public FateAnimator Candle;
	
	/// <summary>
	/// Timer growth per second. At .2, a continuous hold reaches the .9 threshold after about 4.5
	/// seconds.
	/// </summary>
	private float speed = .2f;
	
	private float tapTimer;
	
	private bool isDown;
	private bool isResetting;

	#region Functions
	protected override void Start ()
	{
		HostPony = MainController.instance.CurrentPlayers[0];
		
		GetComponent<tk2dUIItem>().OnClickUIItem += HandleOnClickUIItem;
		GetComponent<tk2dUIItem>().OnDownUIItem += HandleOnDownUIItem;
		GetComponent<tk2dUIItem>().OnReleaseUIItem += HandleOnUpUIItem;
		
		Pour.gameObject.SetActive(false);
		
		foreach (FateAnimator flame in Flames)
		{
			flame.Play("FlickerLoop", FateLoopType.Loop);
		}
	
		Candle.AnimationCompleted += AnimComplete;
	}
	
	private void HandleOnDownUIItem (tk2dUIItem clickedItem)
	{
		if (isResetting)
		{
			return;
		}
		
		SoundManager.PlaySound("sfx_centertable_s2_rarity_01", HostPony, false);
		
		isDown = true;
	}
	
	private void HandleOnUpUIItem (tk2dUIItem clickedItem)
	{
		SoundManager.StopSound("sfx_centertable_s2_rarity_01", HostPony);
		
		isDown = false;
	}
	
	private void AnimComplete(FateAnimator fateAnim, FateSequenceData fateData)
	{
		switch (fateData.name)
		{
			case "Tap3Refill":
				Pour.gameObject.SetActive(false);
				
				fateAnim.SetSequence("StartFrame", 0, true);
				
				isResetting = false;
				break;
		}
	}
	
	private void Update ()
	{
		if (isDown)
		{
			// Releasing does not clear tapTimer, so a later hold resumes from the frame where the
			// candle stopped.
			tapTimer += Time.deltaTime * speed;
			
			float candleDuration = Candle.sequencesByName["Tap2hold"].duration;
			
			// tapTimer/1 is the fraction of the sequence to show; at tapTimer .5 the candle shows
			// its midpoint frame.
			Candle.SetSequence("Tap2hold", candleDuration * (tapTimer/1), true);
			
			if (tapTimer >= (.9f))
			{
				SoundManager.StopSound("sfx_centertable_s2_rarity_01", HostPony);
				SoundManager.PlaySound("sfx_centertable_s2_rarity_02", HostPony);
				
				tapTimer = 0f;
				isDown = false;
				
				isResetting = true;
				
				// play Tap3Refill
				Candle.Play("Tap3Refill", 0);
				
				Pour.gameObject.SetActive(true);
				Pour.Play("Pour", 0);
			}
		}
	}
	#endregion
}
