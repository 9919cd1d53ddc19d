/*
 * Runs a minigame in which each player's gem must be held near that player's own wandering glow
 * until the player's glass fills. Start records each gem's home position, pushes gems and glows
 * 600 units outward from the world origin and shrinks every glass to empty. StartVO colours them
 * and slides them back in, and StartGame then hooks input to human gems, rolls the AI values, and
 * launches the glows. While the game runs and isn't paused, Update redraws glass scale from
 * PlayerPercents and moves held gems. CheckProximity, shared by dragging and AI, fills the glass,
 * scores by finishing order, and ends the game once every entry is full.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;

public class PrincessCelestia_GameUIManager : GameUIManager {

	/// <summary>
	/// Prefab spawned every 0.1 s while a gem is in range; the spawned copy travels from the gem to
	/// that slot's glass.
	/// </summary>
	public GameObject SparkleTravel;
	/// <summary>
	/// Glass, Gems and Glows are indexed by player slot, the same index used for PonySlots, AISlots
	/// and the four-entry score arrays.
	/// </summary>
	public Transform[] Glass;
	public Transform[] Gems;
	public Transform[] Glows;

	/// <summary>
	/// Assigned in Awake; PrincessCelestia_Glow reads Glass and cam through it.
	/// </summary>
	static PrincessCelestia_GameUIManager _instance;
	public static PrincessCelestia_GameUIManager instance { get { return _instance; } }

	/// <summary>
	/// Offset of the cutie mark image inside a gem, keyed by pony name; GenerateMark indexes it
	/// directly, so a pony absent here throws KeyNotFoundException.
	/// </summary>
	Dictionary<string, Vector2> MarkPositions = new Dictionary<string, Vector2>();

	protected override void Awake () {
		// Setup instance
		_instance = this;
		base.Awake();
	}

	protected override void Start () {
		// Set positions for each cutie mark
		MarkPositions = new Dictionary<string, Vector2>();
		// Add throws on a repeated key, so each name may appear only once.
		MarkPositions.Add("AppleJack", new Vector2(5, 5));
		MarkPositions.Add("RainbowDash", new Vector2(0, 0));
		MarkPositions.Add("TwilightSparkle", new Vector2(0, 0));
		MarkPositions.Add("PinkiePie", new Vector2(0, 0));
		MarkPositions.Add("Fluttershy", new Vector2(-2, 4));
		MarkPositions.Add("Rarity", new Vector2(2, 2));

		MarkPositions.Add("Blossomforth", new Vector2(0, 0));
		MarkPositions.Add("Buttonbelle", new Vector2(3, 3));
		MarkPositions.Add("CocoPommel", new Vector2(0, 0));
		MarkPositions.Add("LilyBlossom", new Vector2(-5, 2));
		MarkPositions.Add("PrincessCadence", new Vector2(0, 0));
		MarkPositions.Add("PrincessCelestia", new Vector2(0, 0));
		MarkPositions.Add("Trixie", new Vector2(0, 0));
		MarkPositions.Add("NurseRedheart", new Vector2(0, 0));
		MarkPositions.Add("StarlightGlimmer", new Vector2(0, 0));
		MarkPositions.Add("PurseyPink", new Vector2(0, 0));
		MarkPositions.Add("FlowerWishes", new Vector2(0, 0));
		MarkPositions.Add("AmberWaves", new Vector2(0, 2));
		MarkPositions.Add("Cheerilee", new Vector2(-2, 0));
		MarkPositions.Add("CherryBerry", new Vector2(0, 0));
		MarkPositions.Add("Coloratura", new Vector2(2, 0));
		MarkPositions.Add("JewelJoy", new Vector2(0, 6));
		MarkPositions.Add("PhotoFinish", new Vector2(0, 0));
		MarkPositions.Add("Pretzel", new Vector2(0, 0));
		MarkPositions.Add("PrincessFlurryHeart", new Vector2(0, 0));
		MarkPositions.Add("PrincessLuna", new Vector2(0, 0));
		MarkPositions.Add("RoyalRibbon", new Vector2(0, 0));
		MarkPositions.Add("SapphireShores", new Vector2(0, 4));
		MarkPositions.Add("SeaSwirl", new Vector2(0, 0));
		MarkPositions.Add("WildFlower", new Vector2(2, 6));

		SetupGlass();
		SetupGems();

		AIActionSpeedMin = 0f;
		AIActionSpeedMax = 0f;

		base.Start();
	}

	void SetupGlass() {
		// Set glass to be empty
		for(int i = 0; i < Glass.Length; i++) {
			SetPercent(i, 0);
			Glass[i].gameObject.SetActive(false);
		}
	}
	void SetupGems() {
		// Move each gem offscreen
		for(int i = 0; i < Gems.Length; i++) {
			// The home position is stored before the offscreen push so CheckProximity can later
			// send a finished gem back here.
			Gems[i].GetComponent<PickupItem>().HomePos = Gems[i].position;
			Transform t = Gems[i];
			// The direction runs from the origin through the object, so adding 600 along it moves
			// the object radially outward; an object exactly at the origin normalizes to zero and
			// stays put.
			Vector3 direction = new Vector3(t.position.x, t.position.y, 0) - Vector3.zero;
			direction.Normalize();
			t.position += (direction * 600);
		}
		for(int i = 0; i < Glows.Length; i++) {
			Transform t = Glows[i];
			Vector3 direction = new Vector3(t.position.x, t.position.y, 0) - Vector3.zero;
			direction.Normalize();
			t.position += (direction * 600);
		}
	}

	void GenerateMark(Transform Gem, string pony) {
		tk2dSpriteFromTexture s = Gem.Find("Mark").GetComponent<tk2dSpriteFromTexture>();
		s.texture = Resources.Load("Images/Ponies/" + pony + "/CutieMark-Thumb") as Texture;
		s.anchor = tk2dBaseSprite.Anchor.MiddleCenter;
		s.spriteCollectionSize.pixelsPerMeter = 1;
		s.ForceBuild();

		Vector2 offset = MarkPositions[pony];
		s.transform.localPosition = new Vector3(offset.x, offset.y, -1);
	}

	void EnableAll() {
		// Enable glass
		for(int i = 0; i < Glass.Length; i++) {
			// Colours come from PonySlots[i], so PonySlots must cover every glass, gem and glow
			// index.
			Glass[i].GetComponent<tk2dSprite>().color = SaveManager.CharacterColors[PonySlots[i]];
			Glass[i].gameObject.SetActive(true);
		}
		// Animate gems into position
		for(int i = 0; i < Gems.Length; i++) {
			GenerateMark(Gems[i], PonySlots[i]);
			Transform t = Gems[i];
			Vector3 direction = new Vector3(t.position.x, t.position.y, 0) - Vector3.zero;
			direction.Normalize();
			// Moving back 600 along the same outward direction undoes the push from SetupGems over
			// one second, provided the gem hasn't moved since.
			t.DOMove(t.position - (direction * 600), 1).SetEase(Ease.OutCubic);
			// DragItems reads this slot index to know which glow and glass the gem feeds.
			Gems[i].GetComponent<PickupItem>().AssociatedPony = i;

			// Setup colors
			Gems[i].GetComponent<tk2dSprite>().color = SaveManager.CharacterSecondaryColors[PonySlots[i]];
			Gems[i].Find("Border").GetComponent<tk2dSprite>().color = SaveManager.CharacterColors[PonySlots[i]];
		}
		// Animate glows into position
		for(int i = 0; i < Glows.Length; i++) {
			Transform t = Glows[i];
			Vector3 direction = new Vector3(t.position.x, t.position.y, 0) - Vector3.zero;
			direction.Normalize();
			t.DOMove(t.position - (direction * 600), 1).SetEase(Ease.OutCubic);

			// Setup colors
			Color baseColor = SaveManager.CharacterColors[PonySlots[i]];
			Glows[i].Find("BG").GetComponent<tk2dSprite>().color = new Color(baseColor.r, baseColor.g, baseColor.b, 0.75f);
			Glows[i].Find("Particle").GetComponent<ParticleSystem>().startColor = SaveManager.CharacterSecondaryColors[PonySlots[i]];
			Glows[i].Find("Particle").GetComponent<ParticleSystem>().Play();
			Glows[i].Find("Trail").GetComponent<ParticleSystem>().startColor = SaveManager.CharacterSecondaryColors[PonySlots[i]];
			Glows[i].Find("Trail").GetComponent<ParticleSystem>().Play();
		}
	}

	void EnableAI()
	{
		for (int i = 0; i < AISlots.Length; i++)
		{
			if (AISlots[i].Enabled)
			{
				AdjustAI(i);
			}
		}
	}

	void AdjustAI(int i)
	{
		// The integer Range excludes its upper bound, so Difficulty is 3, 4 or 5; it scales the
		// lerp rate in ActionGameAI, and BonusTimer counts 2–5 s until the next re-roll.
		AISlots[i].Difficulty = UnityEngine.Random.Range(3, 6);
		AISlots[i].BonusTimer = UnityEngine.Random.Range(2f, 5f);
	}

	void EnableGems() {
		// Enable gems, let them bop around
		for(int i = 0; i < Gems.Length; i++) {
			// Only human slots get touch handlers; AI gems are moved by ActionGameAI instead.
			if(!AISlots[i].Enabled) {
				EnableBtn(Gems[i].GetComponent<tk2dUIItem>());
				Gems[i].localScale = Vector3.one;
				// Endless pulse between scales 1 and 0.9; HandleItemDown kills it while the gem is
				// held.
				Gems[i].DOScale(Vector3.one * 0.9f, 0.5f).SetLoops(-1, LoopType.Yoyo).SetEase(Ease.OutCubic);
			}
		}
	}

	void DisableGems() {
		for(int i = 0; i < Gems.Length; i++) {
			Gems[i].DOScale(Vector3.zero, 1).SetEase(Ease.OutCubic);
		}
	}

	void EnableGlows() {
		// Enable glows
		for(int i = 0; i < Glows.Length; i++) {
			Transform t = Glows[i];
			Vector3 direction = new Vector3(t.position.x, t.position.y, 0) - Vector3.zero;
			direction.Normalize();
			// Each glow moves 200 units further in, then starts wandering; t is declared inside
			// the loop, so each callback gets its own glow.
			t.DOMove(t.position - (direction * 200), 0.5f).SetEase(Ease.OutCubic).OnComplete(() => {
				StartGlow(t);
			});
		}
	}

	void StartGlow(Transform t) {
		t.GetComponent<PrincessCelestia_Glow>().StartPath();
	}

	protected override void StartVO() {
		EnableAll();
		base.StartVO();
	}

	/// <summary>
	/// AI values are rolled before base.StartGame, so they are in place before play begins.
	/// </summary>
	protected override void StartGame() {
		SoundManager.Instance.StartCoroutine(SoundManager.Instance.xFadeMusic(MainController.instance.GetCurrentSceneMusic()));
		RemoveTimers();

		// Start playing music
		SoundManager.PlaySound("sfx_games_celestia_01a", HostPony, false, true, 0, 1, 1, true);

		EnableAI();

		EnableGlows();

		EnableGems ();

		base.StartGame();
	}

	void DisableBtn(tk2dUIItem item) {
		// Unhooks the handlers that EnableBtn attached.
		item.OnDownUIItem -= HandleItemDown;
		item.OnReleaseUIItem -= HandleItemUp;
	}

	void EnableBtn(tk2dUIItem item) {
		item.OnDownUIItem += HandleItemDown;
		item.OnReleaseUIItem += HandleItemUp;
	}

	void UpdatePercents() {
		// Update glass percentages
		for(int i = 0; i < PlayerPercents.Length; i++) {
			SetPercent(i, PlayerPercents[i]);
		}
	}
	/// <summary>
	/// Maps percent to scale 0.45–1.0: 0.5 gives 0.45 + 0.5 × 0.55 = 0.725. Values above 1 are
	/// clamped to 1.
	/// </summary>
	void SetPercent(int slot, float percent) {
		if(percent >= 1) {
			percent = 1;
		}
		float minScale = 0.45f;
		// Despite its name, this is the width of the scale range, 0.55, not the top of it.
		float maxScale = 1 - minScale;
		float adjustScale = minScale + (percent * maxScale);
		Glass[slot].localScale = Vector3.one * adjustScale;
	}

	protected override void EndGame () {
		// Show standings
		if(!gameStarted)
			return;

		base.EndGame();

		SoundManager.Instance.StartCoroutine(SoundManager.Instance.xFadeMusic(MainController.instance.GetCurrentSceneMusic("GameEnding")));

		// Disable gems
		DisableGems();

		// Find winner
		int Winner = 0;
		int HighScore = 0;
		for(int i = 0; i < PlayerItems.Length; i++) {
			if(PlayerItems[i] > HighScore) {
				HighScore = PlayerItems[i];
				Winner = i;
			}
		}

		Ending.Find("Tally").localPosition = TallyPosition;

		// The tally slides to x = 0 over one second, and the end icons are placed when it arrives.
		Ending.Find("Tally").DOLocalMoveX(0, 1).SetEase(Ease.OutQuad).OnComplete(() => {
			PlaceEndIcons();
		});

		// Delay accumulates per player so bars grow one after another. The first scoring player
		// starts at 1 + 0.5 + 0.5 = 2 s, then Delay grows by 2.0, so the next starts at 4 s. A
		// player with no items adds only 0.5.
		float EndDelay = 0.5f;
		float Delay = 0.5f;
		float ItemMove = 1f;
		for(int i = 0; i < PlayerItems.Length; i++) {
			// Generate icon
			tk2dSpriteFromTexture icon = Ending.Find("Tally").Find("Tally" + i).Find("Icon").GetComponent<tk2dSpriteFromTexture>();
			icon.texture = Resources.Load("Images/Ponies/" + PonySlots[i] + "/Thumbnail") as Texture;
			icon.anchor = tk2dBaseSprite.Anchor.MiddleCenter;
			icon.spriteCollectionSize.pixelsPerMeter = 1;
			icon.ForceBuild();
			AnimateEndIcon(i, EndDelay, ItemMove + Delay);
			// Animate bar up and text
			tk2dTextMesh txt = Ending.Find("Tally").Find("Tally" + i).Find("Text").GetComponent<tk2dTextMesh>();
			if(PlayerItems[i] > 0) {
				float min = 0;
				float max = 800;
				// Bar height is relative to the winner, so 15 of 30 gives 400 of 800. This branch
				// runs only when some player has items, so PlayerItems[Winner] is above zero here.
				float perc = ((float)PlayerItems[i] / (float)PlayerItems[Winner]);
				float number = min + ((max - min) * perc);
				tk2dSlicedSprite bar = Ending.Find("Tally").Find("Tally" + i).Find("Bar").GetComponent<tk2dSlicedSprite>();
				bar.dimensions = new Vector2(bar.dimensions.x, 0);
				bar.color = SaveManager.CharacterColors[PonySlots[i]];
				// Kills any earlier tween with the same id before starting this one.
				DOTween.Kill("ProgressBar" + i);
				DOTween.To(()=> bar.dimensions, x=> bar.dimensions = x, new Vector2(bar.dimensions.x, number), 2).SetEase(Ease.OutQuad).SetId("ProgressBar" + i).SetDelay(ItemMove + Delay + EndDelay);
				txt.text = "+0";
				int itemCount = 0;
				// Tweens a local counter from 0 and pushes each step to the text through
				// UpdateText.
				DOTween.To(()=> itemCount, x=> itemCount = x, PlayerItems[i], 2).SetEase(Ease.OutQuad).OnUpdate(()=>UpdateText(txt, itemCount)).SetDelay(ItemMove + Delay + EndDelay);
				Delay += 1.5f;

				Delay += EndDelay;
			} else {
				tk2dSlicedSprite bar = Ending.Find("Tally").Find("Tally" + i).Find("Bar").GetComponent<tk2dSlicedSprite>();
				bar.dimensions = new Vector2(bar.dimensions.x, 0);
				bar.color = SaveManager.CharacterColors[PonySlots[i]];
				txt.text = "+0";

				Delay += EndDelay;
			}
		}

		// Darken background
		tk2dSlicedSprite fade = Ending.Find("Fade").GetComponent<tk2dSlicedSprite>();
		fade.color = new Color(0,0,0,0);
		DOTween.ToAlpha(()=> fade.color, x=> fade.color = x, 0.75f, 0.5f).SetEase(Ease.OutQuad);

		Ending.gameObject.SetActive(true);

		float TweenFloat = 0;
		// A do-nothing tween serves as a timer, calling GoToEnding 3 s after the last accumulated
		// delay.
		DOTween.To(()=> TweenFloat, x=> TweenFloat = x, 0, Delay + 3).OnComplete(()=> {
			GoToEnding(Winner);
		});
	}

	/// <summary>
	/// Stops the pulse and stores the touch-to-gem offset, so the gem keeps its grip point instead
	/// of jumping under the finger.
	/// </summary>
	void HandleItemDown(tk2dUIItem clickedItem) {
		clickedItem.transform.DOKill();
		clickedItem.transform.localScale = Vector3.one;

		// Determine drag offset
		Vector3 mousePos = cam.ScreenToWorldPoint(clickedItem.Touch.position);
		PickupItem item = clickedItem.GetComponent<PickupItem>();
		item.DragOffset = mousePos - clickedItem.transform.position;

		// Add to list
		ClickedItems.Add(clickedItem);
	}

	void HandleItemUp(tk2dUIItem clickedItem) {
		clickedItem.transform.localScale = Vector3.one;
		clickedItem.transform.DOScale(Vector3.one * 0.9f, 0.5f).SetLoops(-1, LoopType.Yoyo).SetEase(Ease.OutCubic);

		// Remove from dragging list
		ClickedItems.Remove(clickedItem);
	}

	/// <summary>
	/// ClickedItems holds gems currently held; PlayerItems holds points; PlayerTimers throttles
	/// sparkle spawning per slot.
	/// </summary>
	List<tk2dUIItem> 	ClickedItems 			= new List<tk2dUIItem>();
	int[]				PlayerItems				= new int[4];
	float[] 			PlayerPercents 			= new float[4];
	float[]				PlayerTimers			= new float[4];

	void DragItems() {
		// Drag items to their respective slot
		foreach(tk2dUIItem clickedItem in ClickedItems) {
			if(clickedItem == null) {
				// Fail safe for if the the gem is deleted
				ClickedItems.Remove(clickedItem);
				break;
			}

			PickupItem item = clickedItem.GetComponent<PickupItem>();
			Vector3 mousePos = cam.ScreenToWorldPoint(clickedItem.Touch.position);
			mousePos -= item.DragOffset;
			Vector3 dragPos = mousePos;
			// Keeps the gem's own depth so only x and y follow the touch.
			dragPos.z = clickedItem.transform.position.z;
			clickedItem.transform.position = dragPos;

			CheckProximity(clickedItem.transform.position, item.AssociatedPony);
		}
	}

	void CheckProximity(Vector3 itemPos, int slot) {
		// Full slots gain nothing and spawn no effects.
		if(PlayerPercents[slot] >= 1)
			return;

		// Check distance
		float distance = Vector2.Distance(itemPos, Glows[slot].position);
		// Distance is 2D. Each call adds (100 − d) × 0.00005, so a gem dead centre gains 0.005 and
		// fills in 200 calls, while at d = 50 it needs 400. The gain is per call, not scaled by
		// deltaTime.
		if(distance <= 100) {
			PlayerPercents[slot] += ((100 - distance) * 0.00005f);

			if(PlayerPercents[slot] >= 1) {
				// Refresh
				tk2dSprite sprite1 = Glows[slot].GetComponent<tk2dSprite>();
				DOTween.To(()=>sprite1.scale, x=>sprite1.scale = x, Vector3.zero, 1).SetEase(Ease.OutCubic);
				tk2dSprite sprite2 = Glows[slot].Find("BG").GetComponent<tk2dSprite>();
				DOTween.To(()=>sprite2.scale, x=>sprite2.scale = x, Vector3.zero, 1).SetEase(Ease.OutCubic);
				Glows[slot].Find("Particle").GetComponent<ParticleSystem>().Stop();
				Glows[slot].Find("Trail").GetComponent<ParticleSystem>().Stop();
				Glows[slot].Find("Trail").Find("Specks").GetComponent<ParticleSystem>().Stop();
				Glows[slot].GetComponent<PrincessCelestia_Glow>().StopPath();
				// Remove gem
				Destroy(Gems[slot].GetComponent<tk2dUIItem>());
				DisableBtn(Gems[slot].GetComponent<tk2dUIItem>());
				// Kills tweens targeting the gem transform, including the endless pulse.
				DOTween.Kill(Gems[slot]);
				Gems[slot].localScale = Vector3.one;
				// Play vo
				SpeechBubbleUIManager.instance.PlayVO(slot, "19");
				SoundManager.PlaySound("sfx_games_celestia_02", HostPony, true, true, 0, 1, 1, true);
				// Return gem to home
				Gems[slot].DOMove(Gems[slot].GetComponent<PickupItem>().HomePos, 1).SetEase(Ease.OutCubic);
				// PlayersComplete already counts this slot, so the first finisher gets 30 − 5 =
				// 25, then 20, 15 and 10.
				PlayerItems[slot] = 30 - (PlayersComplete() * 5);
				CheckEnd();
			} else {
				PlayerTimers[slot] -= Time.deltaTime;
				// The timer starts at 0, so the first sparkle spawns on the first in-range frame,
				// then every 0.1 s.
				if(PlayerTimers[slot] <= 0) {
					PlayerTimers[slot] = 0.1f;
					// Particles
					GameObject obj = Instantiate(SparkleTravel) as GameObject;
					obj.name = "SparkleTravel";
					obj.transform.position = itemPos;
					obj.GetComponent<PrincessCelestia_SparkleTravel>().TweenToPosition(Glass[slot].position);
					tk2dSprite sprite = obj.GetComponent<tk2dSprite>();
					sprite.color = SaveManager.CharacterColors[PonySlots[slot]];
				}
			}
		}
	}

	int PlayersComplete() {
		int count = 0;
		foreach(float value in PlayerPercents) {
			float number = (float)value;
			if(number >= 1) {
				count += 1;
			}
		}
		return count;
	}

	void CheckEnd() {
		// The game stops only when all four PlayerPercents entries have reached 1.
		bool stopGame = true;
		foreach(float value in PlayerPercents) {
			float number = (float)value;
			if(number < 1) {
				stopGame = false;
				break;
			}
		}
		if(stopGame) {
			StartCoroutine(EndTheGame());
		}
	}

	IEnumerator EndTheGame() {
		// Waits one second before showing the standings.
		yield return new WaitForSeconds(1);
		EndGame();
	}

	protected override void ActionGameAI (int slot, GameAIData data)
	{
		if (PlayerPercents[slot] < 1)
		{
			// The AI gem eases toward its glow's x and y at rate deltaTime × Difficulty, keeps its
			// own z, and scores through the same CheckProximity as a dragged gem.
			Gems[slot].position = Vector3.Lerp(Gems[slot].position, new Vector3(Glows[slot].position.x, Glows[slot].position.y, Gems[slot].position.z), Time.deltaTime * AISlots[slot].Difficulty);
			CheckProximity(Gems[slot].position, slot);
			AISlots[slot].BonusTimer -= Time.deltaTime;
			if (AISlots[slot].BonusTimer <= 0)
			{
				AdjustAI(slot);
			}
		}

		base.ActionGameAI(slot, data);
	}

	protected override void Update () {
		// Game not started
		if(!gameStarted) {
			base.Update();
			return;
		}

		// Game is paused
		if(gamePaused) {
			base.Update();
			return;
		}

		// Update percents
		UpdatePercents();

		// Drag items to their respective slot
		DragItems();

		base.Update();
	}
}
