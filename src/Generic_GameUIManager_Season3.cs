/*
 * Runs a timed tapping game in which each of four players taps the colored pad that matches the
 * note the timer bar last crossed. A matching tap scores +1 and any other tap scores -1. Start
 * hides the pulse, parks the instrument panels off screen and colors the notes. StartVO slides the
 * panels in and rolls AI difficulty, and StartGame hooks up taps. Update then drives
 * UpdateMusicTimer, which sets the shared currentColor used by both human taps and ActionGameAI.
 * When the time runs out, EndGame ranks net taps into item awards, animates a tally and hands the
 * winner to GoToEnding.
 */
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;

public class Generic_GameUIManager_Season3 : GameUIManager
{
	public Generic_Pulse Pulse;

	public Transform[] Instruments;

	public GameObject[] TimerBars;

	public Generic_Note[] NoteTrack1;

	public Generic_Note[] NoteTrack2;

	private static Generic_GameUIManager_Season3 _instance;

	/// <summary>
	/// Seconds of play so far; MusicTime is the round length that ends the game.
	/// </summary>
	private float MusicTimer = 0f;

	private float MusicTime = 15.0f;

	private List<tk2dUIItem> ClickedItems = new List<tk2dUIItem>();

	/// <summary>
	/// Both arrays are indexed by player slot 0 to 3: PlayerTaps holds net hit-minus-miss counts,
	/// and PlayerItems holds the awards EndGame derives from them.
	/// </summary>
	private int[] PlayerItems = new int[4];
	private int[] PlayerTaps = new int[4];

	public GameObject FlyTextPrefab;

	/// <summary>
	/// Stays "none" until the bar crosses its first note, so AI does nothing before then.
	/// </summary>
	private string currentColor = "none";

	/// <summary>
	/// Notes already triggered, so each note fires only once per round.
	/// </summary>
	private List<GameObject> NotesPlayed = new List<GameObject>();

	public static Generic_GameUIManager_Season3 instance
	{
		get{ return _instance; }
	}

	protected override void Awake()
	{
		_instance = this;

		base.Awake();
	}

	protected override void Start()
	{
		Rect screenRect = cam.GetComponent<tk2dCamera>().ScreenExtents;

		float screenWidth = Mathf.Abs(screenRect.x);
		float screenHeight = Mathf.Abs(screenRect.y);

        SetupPulse();
		SetupInstruments();
		SetupNotes();

		AIActionSpeedMin = 0.2f;
		AIActionSpeedMax = 0.7f;

		base.Start();
	}

	protected override void StartVO()
	{
		EnableInstruments();

		SetupAI();

		base.StartVO();
	}

	protected override void StartGame ()
	{
		SoundManager.Instance.StartCoroutine( SoundManager.Instance.xFadeMusic( MainController.instance.GetCurrentSceneMusic() ));

		RemoveTimers();

		StartInstruments();

		base.StartGame ();
	}

    private void SetupPulse()
    {
        Pulse.transform.localScale = Vector3.zero;
    }

    private void HidePulse()
    {
        Pulse.transform.DOScale(Vector3.zero, 0.5f).SetEase(Ease.OutCubic);
    }

	private void SetupAI()
	{
		for(int i = 0; i < AISlots.Length; i++)
		{
			if(AISlots[i].Enabled)
			{
				// The int overload gives 1 to 4, which ActionGameAI turns into a 10 to 40 percent
				// chance of tapping a wrong pad.
				AISlots[i].Difficulty = Random.Range(1, 5);
			}
		}
	}

	/// <summary>
	/// Both tracks get the same color sequence, so NoteTrack2 must be at least as long as
	/// NoteTrack1.
	/// </summary>
	private void SetupNotes()
	{
		string last = "none";
		string[] colors = new string[]{ "yellow", "pink", "blue" };

		for(int i = 0; i < NoteTrack1.Length; i++)
		{
			string newColor = colors[Random.Range(0, colors.Length)];

			// Rerolls until the color differs from the previous note, so no two neighbouring notes
			// share a color.
			while(newColor == last)
			{
				newColor = colors[Random.Range(0, colors.Length)];
			}

			last = newColor;

			NoteTrack1[i].SetType(newColor);
			NoteTrack2[i].SetType(newColor);
		}
	}

	private void SetupInstruments()
	{
		foreach(Transform instrument in Instruments)
		{
            foreach (tk2dUIItem item in instrument.GetComponentsInChildren<tk2dUIItem>())
            {
                // Every pad needs a "Glow" child; it starts fully transparent and only flashes on
                // a tap.
                tk2dSprite glowSprite = item.transform.Find("Glow").GetComponent<tk2dSprite>();

                glowSprite.color = new Color(1f, 1f, 1f, 0f);
            }

			Generic_Instruments i = instrument.GetComponent<Generic_Instruments>();

			// Slot 0 starts top-left, 1 top-right, 2 bottom-left and 3 bottom-right, 800 units out
			// on each axis; EnableInstruments later tweens every panel to the origin.
			switch(i.Slot)
			{
				case 0:
					instrument.localPosition = new Vector3(-800f, 800f, instrument.localPosition.z);
					break;
				case 1:
					instrument.localPosition = new Vector3(800f, 800f, instrument.localPosition.z);
					break;
				case 2:
					instrument.localPosition = new Vector3(-800f, -800f, instrument.localPosition.z);
					break;
				case 3:
					instrument.localPosition = new Vector3(800f, -800f, instrument.localPosition.z);
					break;
			}
		}
	}

	private void EnableInstruments()
	{
		foreach(Transform instrument in Instruments)
		{
			instrument.DOLocalMove(new Vector3(0f, 0f, instrument.localPosition.z), 1.0f, false).SetEase(Ease.OutCubic);
		}
	}

	private void StartInstruments()
	{
		for(int i = 0; i < Instruments.Length; i++)
		{
			Transform instrument = Instruments[i];

			// Instruments[i] is paired with AISlots[i] by index, so both arrays must list slots in
			// the same order.
			foreach(tk2dUIItem item in instrument.GetComponentsInChildren<tk2dUIItem>())
			{
				// Only human slots get the tap handler; AI slots tap through ActionGameAI, though
				// every collider is enabled.
				if(!AISlots[i].Enabled)
				item.OnDownUIItem += HandleInstrumentDown;

				item.collider.enabled = true;
			}
		}
	}

	private void DisableInstruments()
	{
		foreach(Transform instrument in Instruments)
		{
			// Undoes StartInstruments and also stops any pad tweens, restoring unit scale.
			foreach(tk2dUIItem item in instrument.GetComponentsInChildren<tk2dUIItem>())
			{
				item.OnDownUIItem -= HandleInstrumentDown;

				item.collider.enabled = false;

				DOTween.Kill(item.transform);

				item.transform.localScale = Vector3.one;
			}
		}
	}

	/// <summary>
	/// Pad names must contain a dash followed by the color (for example "instrument-pink"), and
	/// each pad must sit directly under a panel carrying Generic_Instruments.
	/// </summary>
	private void HandleInstrumentDown(tk2dUIItem clickedItem)
	{
		Generic_Instrument slotCounter = clickedItem.GetComponent<Generic_Instrument>();

		SoundManager.PlaySound("sfx_music-game_" + slotCounter.type, "Common", true, true, 0f, 1f, 1f, true);

		if(clickedItem.transform.Find("Particle"))
		{
			ParticleSystem system = clickedItem.transform.Find("Particle").GetComponent<ParticleSystem>();

			system.Play();
		}

		int Slot = clickedItem.transform.parent.GetComponent<Generic_Instruments>().Slot;

		string currentSprite = clickedItem.GetComponent<tk2dSprite>().GetCurrentSpriteDef().name;
		string color = clickedItem.name.Split('-')[1];

		tk2dSprite glowSprite = clickedItem.transform.Find("Glow").GetComponent<tk2dSprite>();

		// Tween ids are the glow's sprite definition name, so a fast second tap stops the previous
		// flash before starting a new one.
		DOTween.Kill(glowSprite.GetCurrentSpriteDef().name);

		if(color == currentColor)
		{
			PlayerTaps[Slot]++;

			switch(color)
			{
			case "yellow":
				// The hit color is set with alpha 0 so the flash below fades up from transparent.
				glowSprite.color = new Color(251f / 255f, 229f / 255f, 144f / 255f, 0f);
				break;

			case "pink":
				glowSprite.color = new Color(255f / 255f, 206f / 255f, 241f / 255f, 0f);
				break;

			case "blue":
				glowSprite.color = new Color(168f / 255f, 212f / 255f, 238f / 255f, 0f);
				break;
			}

			GenerateFlyText(Slot, clickedItem.transform.position, 1);
		}
		else
		{
			// Any tap whose color differs from currentColor counts as a miss, including taps
			// before the first note.
			PlayerTaps[Slot]--;

			glowSprite.color = new Color(219f / 255f, 47f / 255f, 47f / 255f, 0f);

			GenerateFlyText(Slot, clickedItem.transform.position, -1);
		}

		// Rises to full alpha in 0.1 s and yoyos back, so the whole flash takes 0.2 s.
		DOTween.ToAlpha(() => glowSprite.color, x => glowSprite.color = x, 1.0f, 0.1f).SetEase(Ease.OutCubic).SetLoops(2, LoopType.Yoyo).SetId(glowSprite.GetCurrentSpriteDef().name);
	}

	private void GenerateFlyText(int slot, Vector3 pos, int added)
	{
		GameObject text = Instantiate(FlyTextPrefab) as GameObject;

		text.name = "FlyText";

        // Offsets are whole numbers from -50 to 49; z of -10 keeps the text in front.
        text.transform.position = new Vector3(pos.x + Random.Range(-50, 50), pos.y + +Random.Range(-50, 50), -10);

		Vector3 dir = text.transform.position - Vector3.zero;
		
		dir.Normalize();
		
		// For text to the right of the origin, dir is (1,0) and the angle is 90, which turns the
		// text's up axis to (-1,0). The 150-unit move below therefore carries the text toward the
		// screen centre.
		float ang = (Mathf.Atan2(dir.y, dir.x) * Mathf.Rad2Deg) + 90f;
		
		text.transform.rotation = Quaternion.Euler(0f, 0f, ang);

		tk2dTextMesh txt = text.GetComponent<tk2dTextMesh>();

		if(added > 0){ txt.text = "+" + added.ToString(); }
		else{ txt.text = added.ToString(); }

		// The fade starts 0.25 s in and lasts 0.25 s, so the text is invisible just as the move
		// ends and the object is destroyed.
		text.transform.DOLocalMove(text.transform.up * 150f, 0.5f, false).SetEase(Ease.OutCubic).SetRelative().OnComplete(() => DestroyObject(text));
		 
		DOTween.ToAlpha(() => txt.color, x => txt.color = x, 0.0f, 0.25f).SetEase(Ease.OutCubic).SetDelay(0.25f);
	}

	private void DestroyObject(GameObject obj)
	{
		Destroy(obj);
	}

	private void UpdateMusicTimer()
	{
		MusicTimer += Time.deltaTime;
			
		foreach(GameObject timer in TimerBars)
		{
			Transform bar = timer.transform.Find("Bar");
				
			// Maps elapsed time onto x from -300 to 302; for example, at 7.5 of 15 s the bar is at
			// -300 + 0.5 × 602 = 1.
			float newPos = -300f + ((MusicTimer / MusicTime) * 602f);
			
			bar.localPosition = new Vector3(newPos, 0, -1f);
			
			foreach(Transform obj in timer.transform)
			{
				if(obj.name != "Note"){ continue; }
				
				Vector3 pos = bar.localPosition;
				
				// A note fires once the bar's x reaches the note's x.
				if(pos.x >= obj.localPosition.x && !NotesPlayed.Contains(obj.gameObject))
				{
					NotesPlayed.Add(obj.gameObject);
					
					obj.DOScale(Vector3.one * 1.5f, 0.2f).SetEase(Ease.OutCubic).SetLoops(2, LoopType.Yoyo);
					
					tk2dSprite noteSprite = obj.GetComponent<tk2dSprite>();
					
					DOTween.ToAlpha(() => noteSprite.color, x => noteSprite.color = x, 0.25f, 0.25f).SetEase(Ease.OutCubic).SetDelay(0.4f);
					
					// Every timer bar updates currentColor, but only the one named "TimerBar"
					// fires the pulse.
					currentColor = obj.GetComponent<Generic_Note>().Type;

					if(timer.name == "TimerBar")
					{
						Pulse.Burst(currentColor);
					}
				}
			}
		}
		
		if(MusicTimer >= MusicTime)
		{
			EndGame();
		}
	}

	protected override void EndGame()
	{
		// Guards against running the ending twice or before play begins.
		if(!gameStarted){ return; }
		
		base.EndGame();

		SoundManager.Instance.StartCoroutine( SoundManager.Instance.xFadeMusic( MainController.instance.GetCurrentSceneMusic( "GameEnding" ) ) );

        HidePulse();

		List<int> done = new List<int>();
		
		// Each pass takes the highest tap count among unranked slots, with ties going to the later
		// slot through >=. Awards are 25, 20, 15 and 10 in rank order. For taps {3,7,7,-1}, slot 2
		// gets 25, slot 1 gets 20, slot 0 gets 15 and slot 3 gets 10.
		for(int i = 0, l = 4; i < l; i++)
		{
			int highest = -99999;
			int slot = 0;
			
			for(int a = 0; a < PlayerTaps.Length; a++)
			{
				if(PlayerTaps[a] >= highest && !done.Contains(a))
				{
					highest = PlayerTaps[a];
					slot = a;
				}
			}
			
            PlayerItems[slot] = 25 - (i * 5);

			done.Add(slot);
		}
		
		// The winner is the slot holding the largest award.
		int Winner = 0;
		int Highest = 0;
		for(int i = 0; i < PlayerItems.Length; i++)
		{
			if(PlayerItems[i] > Highest)
			{
				Highest = PlayerItems[i];
				Winner = i;
			}
		}
		
		Ending.Find("Tally").localPosition = TallyPosition;
		Ending.Find("Tally").DOLocalMoveX(0f, 1f, false).SetEase(Ease.OutQuad).OnComplete(PlaceEndIcons);

		// time2 is a running delay that grows with each row, so the tally rows animate one after
		// another.
		float time1 = 0.5f;
		float time2 = 0.5f;
		float gap = 1f;
		
		for(int i = 0; i < PlayerItems.Length; i++)
		{
			tk2dSpriteFromTexture icon = Ending.Find("Tally").Find("Tally" + i).Find("Icon").GetComponent<tk2dSpriteFromTexture>();
			icon.texture = Resources.Load("Images/Ponies/" + PonySlots[i] + "/Thumbnail") as Texture;
			icon.anchor = tk2dBaseSprite.Anchor.MiddleCenter;
			icon.spriteCollectionSize.pixelsPerMeter = 1f;
			icon.ForceBuild();
			
			AnimateEndIcon(i, time1, gap + time2);

			tk2dTextMesh txt = Ending.Find("Tally").Find("Tally" + i).Find("Text").GetComponent<tk2dTextMesh>();

			if(PlayerItems[i] > 0)
			{
				float val1 = -375f;
				float val2 = 325f;
				float val3 = Mathf.Abs(val1) + Mathf.Abs(val2);
				// Bar height is proportional to the winner's award; for 15 of 25, percent is 0.6
				// and the bar ends at -375 + 700 × 0.6 = 45.
				float percent = (float)PlayerItems[i] / (float)PlayerItems[Winner];

				Ending.Find("Tally").Find("Tally" + i).Find("Bar").localPosition = new Vector3(0f, -375f, 1f);
				Ending.Find("Tally").Find("Tally" + i).Find("Bar").DOLocalMoveY(val1 + (val3 * percent), 2f, false).SetEase(Ease.OutQuad).SetDelay(gap + time2 + time1);

				txt.text = "+0";

				int itemCount = 0;

				// Counts the label up from 0 to the award over 2 s, in step with the bar.
				DOTween.To(()=> itemCount, x => itemCount = x, PlayerItems[i], 2f).OnUpdate(()=>UpdateText(txt,itemCount)).SetEase(Ease.OutQuad).SetDelay(gap + time2 + time1);

                // A row with an award pushes later rows back by 2 s in total, 1.5 plus time1.
                time2 += 1.5f;

				time2 += time1;
			}
			else
			{
				Ending.Find("Tally").Find("Tally" + i).Find("Bar").localPosition = new Vector3(0f, -375f, 1f);

				txt.text = "+0";

				time2 += time1;
			}
		}
		
		tk2dSlicedSprite fade = Ending.Find("Fade").GetComponent<tk2dSlicedSprite>();

		fade.color = new Color(0f, 0f, 0f, 0f);

		DOTween.ToAlpha(() => fade.color, x => fade.color = x, 0.75f, 0.5f).SetEase(Ease.OutQuad);

		Ending.gameObject.SetActive(true);

		float TweenFloat = 0f;

		// This tween does nothing to any value; it only waits time2 + 3 s before calling
		// GoToEnding.
		DOTween.To (()=> TweenFloat, x=> TweenFloat = x, 0f, time2 + 3f).OnComplete (() => GoToEnding (Winner));
	}

	protected override void ActionGameAI(int slot, GameAIData data)
	{
        if (currentColor != "none")
		{
			Transform instrument = Instruments[slot];

			tk2dUIItem item = null;

			// With difficulty 3, there is a 30 percent chance of picking a random wrong pad and
			// otherwise the pad named "instrument-" plus currentColor. The reroll loop needs at
			// least one child whose name lacks the color.
			float PickPercent = data.Difficulty * 0.1f;

			if(Random.value <= PickPercent)
			{
				item = instrument.GetChild(Random.Range(0, instrument.childCount)).GetComponent<tk2dUIItem>();

				while(item.name.Contains(currentColor))
				{
					item = instrument.GetChild(Random.Range(0, instrument.childCount)).GetComponent<tk2dUIItem>();
				}
			}
			else
			{
				item = instrument.Find("instrument-" + currentColor).GetComponent<tk2dUIItem>();
			}

			HandleInstrumentDown(item);
		}

		base.ActionGameAI(slot, data);
	}

	/// <summary>
	/// The music timer only advances while the game is started and not paused, but base.Update runs
	/// every frame.
	/// </summary>
	protected override void Update()
	{
		if(!gameStarted)
		{
			base.Update();

			return;
		}

		if(gamePaused)
		{
			base.Update();

			return;
		}

		UpdateMusicTimer();

		base.Update();
	}
}
