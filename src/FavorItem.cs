/*
 * Makes a tappable favor object step through its named animation sequences, chosen per status.
 * Start caches the FateAnimator, hooks the click and sets an initial sequence via HandleSetup.
 * Each accepted tap then bumps the table tally, picks the next sequence from the current one in
 * HandleAnimate, and plays a sound built from the animation asset name and that new sequence. The
 * isAnimating flag blocks further taps until AnimComplete runs, which also chains follow-up
 * sequences such as idle loops or a random card draw. OnDisable drops the completion handler and
 * clears the flag.
 */
using UnityEngine;

public class FavorItem : MonoBehaviour
{
	/// <summary>
	/// Unity serializes enum fields by their integer value. None is fixed at 0 and the rest are
	/// numbered 1, 2, 3… in declaration order, so inserting or reordering members changes which
	/// status an already-configured object holds.
	/// </summary>
	public enum FavorStatus
	{
		None = 0,
		Common_Favors_11 = 1,
		Fluttershy_Favors_01,
		LilyBlossom_Favors_02,
		LilyBlossom_Favors_03,
		PrincessCelestia_Favors_06,
		FlowerWishes_Favors_02,
		Common_Favors_17,
		Common_Favors_18,
		Common_Favors_19,
		AppleJack_Favors_06,
		AppleJack_Favors_07,
		FlowerWishes_Favors_04,
		PrincessCelestia_Favors_09,
		PrincessCelestia_Favors_10,
		PurseyPink_Favors_04,
		Rarity_Favors_09,
		AmberWaves_Favors_01,
		Cheerilee_Favors_01,
		CherryBerry_Favors_01,
		Coloratura_Favors_01,
		PhotoFinish_Favors_01,
		Pretzel_Favors_01,
		PrincessFlurryHeart_Favors_01,
		PrincessLuna_Favors_01,
		RoyalRibbon_Favors_01,
		SapphireShores_Favors_01,
		SeaSwirl_Favors_01,
		WildFlower_Favors_01
	}
	
	/// <summary>
	/// Looked up lazily by Start or HandleSound. HandleAnimate and OnDisable do nothing while it is
	/// still null.
	/// </summary>
	FateAnimator fate;
	/// <summary>
	/// True from an accepted tap until the started sequence reports completion. HandleOnClick
	/// ignores taps while it is set.
	/// </summary>
	bool isAnimating;
	public FavorStatus status;
	
	void Start()
	{
		// Checked first because the public HandleSound may already have run and cached the
		// animator.
		if (fate == null)
			fate = GetComponent<FateAnimator>();
		GetComponent<tk2dUIItem>().OnClick += HandleOnClick;
		HandleSetup();
	}
	
	/// <summary>
	/// Removing the completion handler and clearing the flag lets an item disabled mid-sequence
	/// accept taps again when re-enabled, instead of waiting for a completion it no longer listens
	/// for. Removing a handler that is not subscribed is a no-op in C#.
	/// </summary>
	void OnDisable()
	{
		if (fate == null)
			return;
		fate.AnimationCompleted -= AnimComplete;
		isAnimating = false;
	}
	
	public void HandleSound()
	{
		if (fate == null)
			fate = GetComponent<FateAnimator>();
		// The asset name must contain at least one '-', or text[1] is out of range. For a
		// hypothetical name "Foo_Bar-Baz", soundName becomes "sfx_foo_bar_baz" and soundGroup
		// becomes "Foo".
		string[] text = fate.jsonText.name.Split('-');
		string soundName = "sfx_" + text[0].ToLower() + "_" + text[1].ToLower();
		string soundGroup = text[0].Split ('_')[0];

		// Listed statuses append the current sequence name, so this must run after HandleAnimate
		// has started the new sequence. Only None and Common_Favors_11 fall through to default and
		// use the bare name.
		switch (status)
		{
		case FavorStatus.Fluttershy_Favors_01:
		case FavorStatus.LilyBlossom_Favors_02:
		case FavorStatus.LilyBlossom_Favors_03:
		case FavorStatus.PrincessCelestia_Favors_06:
		case FavorStatus.FlowerWishes_Favors_02:
		case FavorStatus.Common_Favors_17:
		case FavorStatus.Common_Favors_18:
		case FavorStatus.Common_Favors_19:
		case FavorStatus.AppleJack_Favors_06:
		case FavorStatus.AppleJack_Favors_07:
		
		
		case FavorStatus.FlowerWishes_Favors_04:
		case FavorStatus.PrincessCelestia_Favors_09:
		case FavorStatus.PrincessCelestia_Favors_10:
		case FavorStatus.PurseyPink_Favors_04:
		case FavorStatus.Rarity_Favors_09:
		case FavorStatus.AmberWaves_Favors_01:
		case FavorStatus.Cheerilee_Favors_01:
		case FavorStatus.CherryBerry_Favors_01:
		case FavorStatus.Coloratura_Favors_01:
		case FavorStatus.PhotoFinish_Favors_01:
		case FavorStatus.Pretzel_Favors_01:
		case FavorStatus.PrincessFlurryHeart_Favors_01:
		case FavorStatus.PrincessLuna_Favors_01:
		case FavorStatus.RoyalRibbon_Favors_01:
		case FavorStatus.SapphireShores_Favors_01:
		case FavorStatus.SeaSwirl_Favors_01:
		case FavorStatus.WildFlower_Favors_01:
			{
				// With the example above and a tap that started Tap2, this stops and then plays
				// "sfx_foo_bar_baz_tap2" in group "Foo".
				SoundManager.StopSound (soundName + "_" + fate.currentSequence.name.ToLower (), soundGroup);
				SoundManager.PlaySound(soundName + "_" + fate.currentSequence.name.ToLower (), soundGroup, true, true, 0, 1, 1, true);
				break;
			}
		default:
			{
				SoundManager.StopSound(soundName, soundGroup);
				SoundManager.PlaySound(soundName, soundGroup, true, true, 0, 1, 1, true);
				break;
			}	
		}
	}
	
	/// <summary>
	/// For most statuses the sequence chosen here is one that HandleAnimate treats as the end of
	/// its cycle, so the first tap plays the cycle's opening sequence. Common_Favors_18 starts on
	/// Erase instead, so its first tap plays Write. None has no case and plays nothing here.
	/// </summary>
	void HandleSetup()
	{
		switch (status)
		{
		case FavorStatus.Common_Favors_11:
		{
			fate.Play("Box3", fate.sequencesByName["Box3"].duration);
			break ;
		}
		case FavorStatus.Fluttershy_Favors_01:
		{
			fate.Play("Tap4", fate.sequencesByName["Tap4"].duration);
			break ;
		}
		case FavorStatus.LilyBlossom_Favors_02:
		{
			fate.Play("Tap5", fate.sequencesByName["Tap5"].duration);
			break ;
		}
		case FavorStatus.LilyBlossom_Favors_03:
		{
			fate.Play("Tap5", fate.sequencesByName["Tap5"].duration);
			break ;
		}
		case FavorStatus.PrincessCelestia_Favors_06:
		{
			fate.Play("Tap4", fate.sequencesByName["Tap4"].duration);
			break ;
		}
		case FavorStatus.FlowerWishes_Favors_02:
		{
			fate.Play("Tap2", fate.sequencesByName["Tap2"].duration);
			break ;
		}
		case FavorStatus.Common_Favors_17:
		{
			fate.Play("TapTwo", fate.sequencesByName["TapTwo"].duration);
			break ;
		}
		case FavorStatus.Common_Favors_18:
		{
			fate.Play("Erase", fate.sequencesByName["Erase"].duration);
			break ;
		}
		case FavorStatus.Common_Favors_19:
		{
			fate.Play("TapTwo", fate.sequencesByName["TapTwo"].duration);
			break ;
		}
		case FavorStatus.AppleJack_Favors_06:
		{
			fate.Play("Tap 06", fate.sequencesByName["Tap 06"].duration);
			break ;
		}
		case FavorStatus.AppleJack_Favors_07:
		{
			fate.Play("Shuffle", fate.sequencesByName["Shuffle"].duration);
			break ;
		}
		case FavorStatus.FlowerWishes_Favors_04:
		{
			fate.Play("Close", fate.sequencesByName["Close"].duration);
			break ;
		}
		case FavorStatus.PrincessCelestia_Favors_09:
		{
			fate.Play("Off", fate.sequencesByName["Off"].duration);
			break ;
		}
		case FavorStatus.PrincessCelestia_Favors_10:
		{
			fate.Play("MoonOpen", fate.sequencesByName["MoonOpen"].duration);
			break ;
		}
		case FavorStatus.PurseyPink_Favors_04:
		{
			fate.Play("Erase", fate.sequencesByName["Erase"].duration);
			break ;
		}
		case FavorStatus.Rarity_Favors_09:
		{
			fate.Play("TapTwo", fate.sequencesByName["TapTwo"].duration);
			break ;
		}
		case FavorStatus.AmberWaves_Favors_01:
		{
			fate.Play("Tap2", fate.sequencesByName["Tap2"].duration);
			break ;
		}
		case FavorStatus.Cheerilee_Favors_01:
		{
			fate.Play("Tap2", fate.sequencesByName["Tap2"].duration);
			break ;
		}
		case FavorStatus.CherryBerry_Favors_01:
		{
			fate.Play("Tap2", fate.sequencesByName["Tap2"].duration);
			break ;
		}
		case FavorStatus.Coloratura_Favors_01:
		{
			fate.Play("Tap2", fate.sequencesByName["Tap2"].duration);
			break ;
		}
		case FavorStatus.PhotoFinish_Favors_01:
		{
			fate.Play("Default", fate.sequencesByName["Default"].duration);
			break ;
		}
		case FavorStatus.Pretzel_Favors_01:
		{
			fate.Play("Tap2", fate.sequencesByName["Tap2"].duration);
			break ;
		}
		case FavorStatus.PrincessFlurryHeart_Favors_01:
		{
			fate.Play("Tap4", fate.sequencesByName["Tap4"].duration);
			break ;
		}
		case FavorStatus.PrincessLuna_Favors_01:
		{
			fate.Play("Tap2", fate.sequencesByName["Tap2"].duration);
			break ;
		}
		case FavorStatus.RoyalRibbon_Favors_01:
		{
			fate.Play("Tap2", fate.sequencesByName["Tap2"].duration);
			break ;
		}
		case FavorStatus.SapphireShores_Favors_01:
		{
			fate.Play("Tap2", fate.sequencesByName["Tap2"].duration);
			break ;
		}
		case FavorStatus.SeaSwirl_Favors_01:
		{
			fate.Play("Tap2", fate.sequencesByName["Tap2"].duration);
			break ;
		}
		case FavorStatus.WildFlower_Favors_01:
		{
			fate.Play("Tap2", fate.sequencesByName["Tap2"].duration);
			break ;
		}
		}
	}
	
	void HandleAnimate()
	{
		if (fate == null)
			return;
		// Subscribed before playing so that AnimComplete clears isAnimating when the sequence
		// ends. AnimComplete removes itself each time, so each call here adds one subscription.
		fate.AnimationCompleted += AnimComplete;
		
		switch (status)
		{
		// Reached only for None, since every other status has its own case. It calls Play with 0
		// and no sequence name.
		default:
		{
            fate.Play (0);
			break ;
		}
		case FavorStatus.Common_Favors_11:
		{
			// Cycles Box1 → Box2 → Box3 → Box1. Any other current name, including the Box3 set by
			// HandleSetup, restarts at Box1.
			if (fate.currentSequence.name == "Box1")
			{
				fate.Play ("Box2", 0);
			}
			else if (fate.currentSequence.name == "Box2")
			{
				fate.Play ("Box3", 0);
			}
			else
			{
				fate.Play ("Box1", 0);
			}
			
			break ;
		}
		case FavorStatus.Fluttershy_Favors_01:
		{
			if (fate.currentSequence.name == "Tap1")
			{
				fate.Play ("Tap2", 0);
			}
			else if (fate.currentSequence.name == "Tap2")
			{
				fate.Play ("Tap3", 0);
			}
			else if (fate.currentSequence.name == "Tap3")
			{
				fate.Play ("Tap4", 0);
			}
			else
			{
				fate.Play ("Tap1", 0);
			}
			
			break ;
		}
		case FavorStatus.LilyBlossom_Favors_02:
		{		
			if (fate.currentSequence.name == "Tap1")
			{
				fate.Play ("Tap2", 0);
			}
			else if (fate.currentSequence.name == "Tap2")
			{
				fate.Play ("Tap3", 0);
			}
			else if (fate.currentSequence.name == "Tap3")
			{
				fate.Play ("Tap4", 0);
			}
			else if (fate.currentSequence.name == "Tap4")
			{
				fate.Play ("Tap5", 0);
			}
			else
			{
				fate.Play ("Tap1", 0);
			}
			
			break ;
		}
		case FavorStatus.LilyBlossom_Favors_03:
		{
			if (fate.currentSequence.name == "Tap1")
			{
				fate.Play ("Tap2", 0);
			}
			else if (fate.currentSequence.name == "Tap2")
			{
				fate.Play ("Tap3", 0);
			}
			else if (fate.currentSequence.name == "Tap3")
			{
				fate.Play ("Tap4", 0);
			}
			else if (fate.currentSequence.name == "Tap4")
			{
				fate.Play ("Tap5", 0);
			}
			else
			{
				fate.Play ("Tap1", 0);
			}
			
			break ;
		}
		case FavorStatus.PrincessCelestia_Favors_06:
		{
			if (fate.currentSequence.name == "Tap1")
			{
				fate.Play ("Tap2", 0);
			}
			else if (fate.currentSequence.name == "Tap2")
			{
				fate.Play ("Tap3", 0);
			}
			else if (fate.currentSequence.name == "Tap3")
			{
				fate.Play ("Tap4", 0);
			}
			else
			{
				fate.Play ("Tap1", 0);
			}
			
			break ;
		}
		case FavorStatus.FlowerWishes_Favors_02:
		{
			// WaitingforTapLoop is the idle loop AnimComplete starts after Tap1, so a tap during
			// it advances to Tap2 just as a tap after Tap1 would.
			if (fate.currentSequence.name == "Tap1" || fate.currentSequence.name == "WaitingforTapLoop")
			{
				fate.Play ("Tap2", 0);
			}
			else
			{
				fate.Play ("Tap1", 0);
			}
			
				
			break ;
		}
		case FavorStatus.Common_Favors_17:
		{
			if (fate.currentSequence.name == "TapOne")
			{
				fate.Play ("TapTwo", 0);
			}
			else
			{
				fate.Play ("TapOne", 0);
			}
			
			break ;
		}
		case FavorStatus.Common_Favors_18:
		{
			if (fate.currentSequence.name == "Erase")
			{
				fate.Play ("Write", 0);
			}
			else
			{
				fate.Play ("Erase", 0);
			}
			
			break ;
		}
		case FavorStatus.Common_Favors_19:
		{
			if (fate.currentSequence.name == "TapOne")
			{
				fate.Play ("TapTwo", 0);
			}
			else
			{
				fate.Play ("TapOne", 0);
			}
			
			break ;
		}
		
		case FavorStatus.AppleJack_Favors_06:
		{
			// Six-step cycle from Tap 01 to Tap 06. The names contain a space and must match the
			// sequence names exactly.
			if (fate.currentSequence.name == "Tap 01")
			{
				fate.Play ("Tap 02", 0);
			}
			else if (fate.currentSequence.name == "Tap 02")
			{
				fate.Play ("Tap 03", 0);
			}
			else if (fate.currentSequence.name == "Tap 03")
			{
				fate.Play ("Tap 04", 0);
			}
			else if (fate.currentSequence.name == "Tap 04")
			{
				fate.Play ("Tap 05", 0);
			}
			else if (fate.currentSequence.name == "Tap 05")
			{
				fate.Play ("Tap 06", 0);
			}
			else
			{
				fate.Play ("Tap 01", 0);
			}
			
			break ;
		}
		case FavorStatus.AppleJack_Favors_07:
		{
			// Every tap plays Shuffle. The card draw is chained in AnimComplete once Shuffle ends.
			fate.Play ("Shuffle", 0);
			break ;
		}
		case FavorStatus.FlowerWishes_Favors_04:
		{
			// SparkleLoop follows Open via AnimComplete, so a tap during the loop is treated as
			// open and plays Close.
			if (fate.currentSequence.name == "Open" || fate.currentSequence.name == "SparkleLoop")
			{
				fate.Play ("Close", 0);
			}
			else
			{
				fate.Play ("Open", 0);
			}
			
			break ;
		}
		case FavorStatus.PrincessCelestia_Favors_09:
		{
			// Loop follows On via AnimComplete, so tapping during it switches Off. Off, including
			// the Off from setup, switches back On.
			if (fate.currentSequence.name == "On" || fate.currentSequence.name == "Loop")
			{
				fate.Play ("Off", 0);
			}
			else
			{
				fate.Play ("On", 0);
			}
			
			break ;
		}
		case FavorStatus.PrincessCelestia_Favors_10:
		{
			if (fate.currentSequence.name == "SunOpen")
			{
				fate.Play ("MoonOpen", 0);
			}
			else
			{
				fate.Play ("SunOpen", 0);
			}
			
			break ;
		}
		case FavorStatus.PurseyPink_Favors_04:
		{
			// Tap1 goes to Erase. Anything else, including the Erase set by HandleSetup, goes to
			// Tap1.
			if (fate.currentSequence.name == "Tap1")
			{
				fate.Play ("Erase", 0);
			}
			else
			{
				fate.Play ("Tap1", 0);
			}
			
			break ;
		}
		case FavorStatus.Rarity_Favors_09:
		{
			if (fate.currentSequence.name == "TapOne")
			{
				fate.Play ("TapTwo", 0);
			}
			else
			{
				fate.Play ("TapOne", 0);
			}
			
			break ;
		}
		case FavorStatus.AmberWaves_Favors_01:
		{
			if (fate.currentSequence.name == "Tap1")
			{
				fate.Play ("Tap2", 0);
			}
			else
			{
				fate.Play ("Tap1", 0);
			}
			
			break ;
		}
		case FavorStatus.Cheerilee_Favors_01:
		{
			if (fate.currentSequence.name == "Tap1")
			{
				fate.Play ("Tap2", 0);
			}
			else
			{
				fate.Play ("Tap1", 0);
			}
			
			break ;
		}
		case FavorStatus.CherryBerry_Favors_01:
		{
			if (fate.currentSequence.name == "Tap1")
			{
				fate.Play ("Tap2", 0);
			}
			else
			{
				fate.Play ("Tap1", 0);
			}
			
			break ;
		}
		case FavorStatus.Coloratura_Favors_01:
		{
			if (fate.currentSequence.name == "Tap1" || fate.currentSequence.name == "Loop")
			{
				fate.Play ("Tap2", 0);
			}
			else
			{
				fate.Play ("Tap1", 0);
			}
			
			break ;
		}
		case FavorStatus.PhotoFinish_Favors_01:
		{
			// Three-step cycle. The Default sequence from HandleSetup matches neither branch, so
			// the first tap plays Tap1.
			if (fate.currentSequence.name == "Tap1")
			{
				fate.Play ("Tap2", 0);
			}
			else if (fate.currentSequence.name == "Tap2")
			{
				fate.Play ("Tap3", 0);
			}
			else
			{
				fate.Play ("Tap1", 0);
			}
			
			break ;
		}
		
		case FavorStatus.Pretzel_Favors_01:
		{
			if (fate.currentSequence.name == "Tap1")
			{
				fate.Play ("Tap2", 0);
			}
			else
			{
				fate.Play ("Tap1", 0);
			}
			
			break ;
		}
		case FavorStatus.PrincessFlurryHeart_Favors_01:
		{
			if (fate.currentSequence.name == "Tap1")
			{
				fate.Play ("Tap2", 0);
			}
			else if (fate.currentSequence.name == "Tap2")
			{
				fate.Play ("Tap3", 0);
			}
			else if (fate.currentSequence.name == "Tap3")
			{
				fate.Play ("Tap4", 0);
			}
			else
			{
				fate.Play ("Tap1", 0);
			}
			
			break ;
		}
		case FavorStatus.PrincessLuna_Favors_01:
		{
			// OpenLoop follows Tap1 via AnimComplete, so tapping during it advances to Tap2.
			if (fate.currentSequence.name == "Tap1" || fate.currentSequence.name == "OpenLoop")
			{
				fate.Play ("Tap2", 0);
			}
			else
			{
				fate.Play ("Tap1", 0);
			}
			
			break ;
		}
		case FavorStatus.RoyalRibbon_Favors_01:
		{
			if (fate.currentSequence.name == "Tap1")
			{
				fate.Play ("Tap2", 0);
			}
			else
			{
				fate.Play ("Tap1", 0);
			}
			
			break ;
		}
		case FavorStatus.SapphireShores_Favors_01:
		{
			if (fate.currentSequence.name == "Tap1")
			{
				fate.Play ("Tap2", 0);
			}
			else
			{
				fate.Play ("Tap1", 0);
			}
			
			break ;
		}
		case FavorStatus.SeaSwirl_Favors_01:
		{
			if (fate.currentSequence.name == "Tap1")
			{
				fate.Play ("Tap2", 0);
			}
			else
			{
				fate.Play ("Tap1", 0);
			}
			
			break ;
		}
		case FavorStatus.WildFlower_Favors_01:
		{
			if (fate.currentSequence.name == "Tap1")
			{
				fate.Play ("Tap2", 0);
			}
			else
			{
				fate.Play ("Tap1", 0);
			}
			
			break ;
		}
		}
	}
	
	/// <summary>
	/// Runs once per subscription. It first removes itself and clears isAnimating, then may start a
	/// follow-up sequence depending on status. The looping follow-ups are played without
	/// re-subscribing, so they never call back here and taps are accepted while they loop.
	/// </summary>
	void AnimComplete(FateAnimator anim, FateSequenceData data)
	{
		fate.AnimationCompleted -= AnimComplete;
		isAnimating = false;
		
		switch (status)
		{
		case FavorStatus.FlowerWishes_Favors_02:
		{
			//Loop transitions to idle sequence if tapped
			if (data.name == "Tap1")
				anim.Play("WaitingforTapLoop", FateLoopType.Loop);
			break ;
		}
		//Draw Random Card
		case FavorStatus.AppleJack_Favors_07:
		{
			// Tapping gives Shuffle followed by one random card. When the card finishes, this
			// handler runs again with the card's name, matches nothing and only clears
			// isAnimating.
			if (data.name == "Shuffle")
			{
				//Listen again for the drawn card to finish
				fate.AnimationCompleted += AnimComplete;
				
				//Since we're outside using HandleAnimate, it's necessary to mark this as animating manually.
				isAnimating = true;

				//Stop previous sound and start a new one
				SoundManager.StopSound ("sfx_applejack_favors_07_draw", "AppleJack");
				SoundManager.PlaySound ("sfx_applejack_favors_07_draw", "AppleJack", true, true, 0, 1, 1, true);
				
				// The integer overload of Range excludes its upper bound, so rand is 0–4, one
				// value for each card case.
				var rand = UnityEngine.Random.Range(0, 5);
				switch (rand)
				{
				case 0:
					//5
					fate.Play ("FiveCard");
					break ;
				case 1:
					//ace
					fate.Play ("Ace");
					break ;
				case 2:
						//10
					fate.Play ("TenCard");
					break ;
				case 3:
						//3
					fate.Play ("ThreeCard");
					break ;
				case 4:
						//Queen
					fate.Play ("Queen");
					break ;
				}
			}
			break ;
		}
		case FavorStatus.FlowerWishes_Favors_04:
		{
			//Loop transitions to idle sequence if tapped
			if (data.name == "Open")
				anim.Play("SparkleLoop", FateLoopType.Loop);
			break ;
		}
		case FavorStatus.PrincessCelestia_Favors_09:
		{
			//Loop transitions to idle sequence if tapped
			if (data.name == "On")
				anim.Play("Loop", FateLoopType.Loop);
			break ;
		}
		case FavorStatus.Coloratura_Favors_01:
		{
			//Loop transitions to idle sequence if tapped
			if (data.name == "Tap1")
				anim.Play("Loop", FateLoopType.Loop);
			break ;
		}
		case FavorStatus.PrincessLuna_Favors_01:
		{
			//Loop transitions to idle sequence if tapped
			if (data.name == "Tap1")
				anim.Play("OpenLoop", FateLoopType.Loop);
			break ;
		}
		}
	}
	
	void HandleOnClick()
	{
		//Ignore taps while we're animating, just to be safe.
		if (isAnimating)
			return;
		// Set before HandleAnimate, so further taps are locked out until AnimComplete or OnDisable
		// clears it.
		isAnimating = true;

		if (MainController.instance.loadedScene.IndexOf ("-Table") != -1)
		{
			MainController.instance.TableTrackingData ["Favor Taps"]++;
		}

		// HandleAnimate must run before HandleSound, whose sound name for most statuses includes
		// the sequence just started.
		HandleAnimate();
		HandleSound();
	}
}
