/*
 * Runs a four-slot pinata minigame. Pinatas and wheels start pushed outward from the origin, and
 * the pinatas fly back during the voice-over. On start each pinata gets an inward impulse and
 * becomes clickable, and each hit lowers its health. At zero the pinata is destroyed, its slot's
 * wheel slides off, that slot's bag opens and candies scatter. Candies are swiped, or taken by the
 * AI, into enabled bags. When no candy and no pinata remain, EndGame animates a per-slot tally and
 * goes to the ending with the top slot.
 */
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;

public class PinkiePie_GameUIManager : GameUIManager
{
	#region Inspector
	public Transform[] Wheels;
	public Transform[] Bags;
	public Pinata[] Pinatas;
	public Transform[] DropPoints;
	public GameObject CandyPrefab;
	public GameObject Burst;
	#endregion

	#region Private
	/// <summary>
	/// Indexed by slot and set once that slot's pinata breaks. GainItem refuses candy for a bag
	/// still false.
	/// </summary>
	private bool[] BagsEnabled = new bool[4];
	/// <summary>
	/// Candies currently held by a touch; DragItems moves them and the AI skips them.
	/// </summary>
	private List<tk2dUIItem> ClickedItems = new List<tk2dUIItem>();
	/// <summary>
	/// Candies bagged per slot, used for stacking position in the bag and for the end tally.
	/// </summary>
	private int[] PlayerItems = new int[4];
	private int CandyPerPinata = 10;
	/// <summary>
	/// Scattered candies not yet bagged; the game can only end once this is empty.
	/// </summary>
	private List<GameObject> Candy = new List<GameObject>();
	private int TotalCandyCollected;

	private string[] SFXPunch = {
		"sfx_games_pinkiepie_01",
		"sfx_games_pinkiepie_01a"
	};
	private string[] SFXPop = {
		"sfx_games_pinkiepie_02",
		"sfx_games_pinkiepie_02a"
	};
	private string[] SFXCandy = {
		"sfx_games_pinkiepie_04",
		"sfx_games_pinkiepie_04a"
	};
	/// <summary>
	/// Indexes into the SFX arrays, advanced after each play and wrapped to 0, so the two variants
	/// alternate.
	/// </summary>
	private int currentSFXPunch;
	private int currentSFXPop;
	private int currentSFXCandy;
	#endregion

	#region Actions
	protected override void Start()
	{
		SetupPinatas();
		SetupWheels();

		// Set before base.Start runs.
		AIActionSpeedMin = 1f;
		AIActionSpeedMax = 3f;

		base.Start();
	}

	private void SetupWheels()
	{
		foreach(var wheel in Wheels)
		{
			// Pushes outward from the origin in the XY plane, e.g. a wheel at (300,400) normalizes
			// to (0.6,0.8) and moves to (600,800). One exactly at the origin has a zero direction
			// and stays put.
			Vector3 Dir = new Vector3(wheel.position.x, wheel.position.y, 0f) - Vector3.zero;
			Dir.Normalize();

			wheel.position += Dir * 500f;
		}
	}

	private void SetupPinatas()
	{
		foreach (Pinata pinata in Pinatas)
		{
			// Recorded before the push so EnablePinatas can tween back to the layout position.
			pinata.HomePos = pinata.transform.position;

			Vector3 Dir = new Vector3(pinata.transform.position.x, pinata.transform.position.y, 0f) - Vector3.zero;
			Dir.Normalize();

			pinata.transform.position += Dir * 500f;
		}
	}

	private void EnablePinatas()
	{
		foreach (Pinata pinata in Pinatas)
		{
			pinata.transform.DOMove(pinata.HomePos, 1f).SetEase(Ease.OutBack);
		}
	}

	private void EnableWheels()
	{
		foreach (var wheel in Wheels)
		{
			// Returns to local XY zero, keeping depth, rather than to the position it had before
			// SetupWheels.
			wheel.DOLocalMove(new Vector3(0f, 0f, wheel.localPosition.z), 1f).SetEase(Ease.OutCubic);
		}
	}

	private void DisableWheel(int slot)
	{
		Transform wheel = Wheels[slot];
		Vector3 Dir = new Vector3(wheel.position.x, wheel.position.y, 0f) - Vector3.zero;
		Dir.Normalize();

		// Slides this slot's wheel a further 500 units outward from wherever it is now.
		wheel.DOMove(wheel.position + Dir * 500f, 1f).SetEase(Ease.OutCubic);
	}

	protected override void StartVO()
	{
		EnablePinatas();
		base.StartVO();
	}

	protected override void StartGame()
	{
		SoundManager.Instance.StartCoroutine(SoundManager.Instance.xFadeMusic(MainController.instance.GetCurrentSceneMusic(), false, -1f));
		RemoveTimers();
		StartPinatas();
		EnableWheels();

		base.StartGame();
	}

	protected override void EndGame()
	{
		// Nothing to tally unless the game has started.
		if (!gameStarted) return;

		base.EndGame();
		SoundManager.Instance.StartCoroutine(SoundManager.Instance.xFadeMusic(MainController.instance.GetCurrentSceneMusic("GameEnding"), false, -1f));

		CleanHighlights();

		// Winner is the first slot with the strictly highest count; ties keep the lower slot, and
		// if all counts are 0 it stays 0.
		int Winner = 0;
		int HighestItemCount = 0;
		for (int i = 0; i < PlayerItems.Length; i++)
		{
			if (PlayerItems[i] > HighestItemCount)
			{
				HighestItemCount = PlayerItems[i];
				Winner = i;
			}
		}

		Ending.Find("Tally").localPosition = TallyPosition;
		Ending.Find("Tally").DOLocalMoveX(0f, 1f).SetEase(Ease.OutQuad).OnComplete(PlaceEndIcons);

		// Each slot with candy starts its bar and counter at itemFillTime + currentDelay +
		// startDelay, then adds 2.0 to currentDelay; an empty slot adds 0.5. For counts {3,0,5,2},
		// slots 0, 2 and 3 start at 2.0, 4.5 and 6.5 seconds, and currentDelay ends at 7.0.
		float startDelay = 0.5f;
		float currentDelay = 0.5f;
		float itemFillTime = 1f;
		for (int i = 0; i < PlayerItems.Length; i++)
		{
			var icon = Ending.Find("Tally").Find("Tally" + i).Find("Icon").GetComponent<tk2dSpriteFromTexture>();
			icon.texture = Resources.Load("Images/Ponies/" + PonySlots[i] + "/Thumbnail") as Texture;
			icon.anchor = tk2dBaseSprite.Anchor.MiddleCenter;
			icon.spriteCollectionSize.pixelsPerMeter = 1f;
			icon.ForceBuild();

			AnimateEndIcon(i, startDelay, (itemFillTime + currentDelay));
			tk2dTextMesh txt = Ending.Find("Tally").Find("Tally" + i).Find("Text").GetComponent<tk2dTextMesh>();

			if (PlayerItems[i] > 0)
			{
				float BarBottom = -265;
				float BarTop = 325;
				// BarHeight is 590, and the bar rises from -265 by that times its share of the
				// winner's count. The winner reaches 325, and half the winner's count reaches 30.
				// The divisor is nonzero here because this slot's count is positive.
				float BarHeight = (Mathf.Abs(BarBottom) + Mathf.Abs(BarTop));
				float BarFill = (float)PlayerItems[i] / PlayerItems[Winner];

				Ending.Find("Tally").Find("Tally" + i).Find("Bar").localPosition = new Vector3(0f, BarBottom, -1f);
				Ending.Find("Tally").Find("Tally" + i).Find("Bar").DOLocalMoveY(BarBottom + (BarHeight * BarFill), 2f).SetEase(Ease.OutQuad).SetDelay(itemFillTime + currentDelay + startDelay);
				txt.text = "+0";

				int itemCount = 0;
				// Counts an int up from 0 to the slot's total, rewriting the label on each update.
				DOTween.To(() => itemCount, x => itemCount = x, PlayerItems[i], 2f).OnUpdate(delegate
				{
					UpdateText(txt, itemCount);
				}).SetEase(Ease.OutQuad).SetDelay(itemFillTime + currentDelay + startDelay);

				currentDelay += 1.5f;
				currentDelay += startDelay;
			}
			else
			{
				Ending.Find("Tally").Find("Tally" + i).Find("Bar").localPosition = new Vector3(0f, -265, -1f);
				txt.text = "+0";
				currentDelay += startDelay;
			}
		}

		var fade = Ending.Find("Fade").GetComponent<tk2dSlicedSprite>();
		fade.color = new Color(0f, 0f, 0f, 0f);
		DOTween.ToAlpha(() => fade.color, delegate(Color x) { fade.color = x; }, 0.75f, 0.5f).SetEase(Ease.OutQuad);

		Ending.gameObject.SetActive(true);

		float TweenFloat = 0f;
		// Dummy tween used as a timer: GoToEnding fires currentDelay + 3 seconds later, after the
		// last bar's 2-second fill has ended.
		DOTween.To(()=> TweenFloat, x=> TweenFloat = x, 0, currentDelay + 3f).OnComplete(delegate
		{
			GoToEnding(Winner);
		});
	}

	private void CleanHighlights()
	{
		foreach (Transform bag in Bags)
		{
			HighlightManager.instance.RemoveHighlight(bag.gameObject);
		}
	}
	#endregion

	#region Gameplay Functions
	private void StartPinatas()
	{
		foreach (var pinata in Pinatas)
		{
			if (pinata == null) continue;

			// Negating zero leaves zero, so Dir points from the pinata toward the origin; the
			// integer impulse is 750 to 999.
			Vector2 Dir = -Vector2.zero - (Vector2)pinata.transform.position;
			Dir.Normalize();

			pinata.rigidbody2D.AddForce(Dir * Random.Range(750, 1000), ForceMode2D.Impulse);

			var item = pinata.transform.Find("Touch").GetComponent<tk2dUIItem>();

			item.OnClickUIItem += HandlePinataClick;
		}
	}

	/// <summary>
	/// Called for real touches and by ActionGameAI, which passes the pinata's "Touch" item
	/// directly.
	/// </summary>
	private void HandlePinataClick(tk2dUIItem clickedItem)
	{
		var pinata = clickedItem.transform.parent.GetComponent<Pinata>();
		pinata.Health--;

		if (pinata.Health <= 0)
		{
			var particle = Instantiate(pinata.DeathParticle) as GameObject;
			particle.name = "DeathParticle";
			particle.transform.position = clickedItem.transform.position - Vector3.forward * 200f;

			GameObject burst = Instantiate(Burst) as GameObject;
			burst.name = "Burst";
			burst.transform.position = clickedItem.transform.position - Vector3.forward * 50f;
			burst.transform.localScale = Vector3.zero;

			burst.transform.DOScale(Vector3.one, 0.25f).SetEase(Ease.InCubic).SetLoops(2, LoopType.Yoyo).OnComplete(()=>
			{
				DestroyObject(burst);
			});

			SoundManager.PlaySound(SFXPop[currentSFXPop], HostPony, true, true, 0f, Random.Range(0.9f, 1.1f), 1f, true);
			currentSFXPop++;
			if (currentSFXPop >= SFXPop.Length)
			{
				currentSFXPop = 0;
			}

			SpeechBubbleUIManager.instance.PlayVO(pinata.Slot, "19");
			DisableWheel(pinata.Slot);
			EnableBag(pinata.Slot);
			CandyExplosion(clickedItem.transform.position);

			// Unsubscribed before the parent is destroyed.
			clickedItem.OnClickUIItem -= HandlePinataClick;

			// Once destroyed, the Pinatas entry compares equal to null, which is how the physics
			// loops skip it and GainItem counts remaining pinatas.
			Destroy(clickedItem.transform.parent.gameObject);
		}
		else
		{
			SoundManager.PlaySound(SFXPunch[currentSFXPunch], HostPony, true, true, 0f, Random.Range(0.9f, 1.1f), 1f, true);
			currentSFXPunch++;
			if (currentSFXPunch >= SFXPunch.Length)
			{
				currentSFXPunch = 0;
			}

			// Resets scale and kills running tweens on the pinata, so rapid hits restart the 1.1x
			// bounce from 1 instead of stacking.
			clickedItem.transform.parent.localScale = Vector3.one;
			DOTween.Kill(clickedItem.transform.parent, false);
			clickedItem.transform.parent.DOScale(Vector3.one * 1.1f, 0.1f).SetEase(Ease.OutBack).SetLoops(2, LoopType.Yoyo);

			GameObject burst = Instantiate(Burst) as GameObject;
			burst.name = "Burst";

			// Double burst
			GameObject burst2 = Instantiate(Burst) as GameObject;
			burst2.name = "Burst";
			burst2.GetComponent<tk2dSprite>().color = new Color(1f, 1f, 1f, 0.2f);
			burst2.transform.localRotation = Quaternion.Euler(0f, 0f, 90f);

			// Human slots place the hit effects at the touch point. AI slots use the pinata's own
			// position.
			if (!AISlots[pinata.Slot].Enabled)
			{
				clickedItem.transform.Find("Particle").position = cam.ScreenToWorldPoint(clickedItem.Touch.position);
				burst.transform.position = cam.ScreenToWorldPoint(clickedItem.Touch.position) - Vector3.forward * 50f;
				burst2.transform.position = cam.ScreenToWorldPoint(clickedItem.Touch.position) - Vector3.forward * 50f;
			}
			else
			{
				clickedItem.transform.Find("Particle").position = clickedItem.transform.position;
				burst.transform.position = clickedItem.transform.position - Vector3.forward * 50f;
				burst2.transform.position = clickedItem.transform.position - Vector3.forward * 50f;
			}

			// Keeps the particle's local x and y but pins its depth at -50.
			clickedItem.transform.Find("Particle").localPosition = new Vector3(clickedItem.transform.Find("Particle").localPosition.x,
				clickedItem.transform.Find("Particle").localPosition.y, -50f);

			clickedItem.transform.Find("Particle").GetComponent<ParticleSystem>().Play();

			burst.transform.localScale = Vector3.zero;
			burst.transform.DOScale(Vector3.one * 0.5f, 0.25f).SetEase(Ease.InCubic).SetLoops(2, LoopType.Yoyo).OnComplete(() =>
			{
				DestroyObject(burst);
			});

			burst2.transform.localScale = Vector3.zero;
			burst2.transform.DOScale(Vector3.one, 0.3f).SetEase(Ease.InCubic).SetLoops(2, LoopType.Yoyo).OnComplete(() =>
			{
				DestroyObject(burst2);
			});

			Debug.DrawLine((Vector2)cam.ScreenToWorldPoint(clickedItem.Touch.position), (Vector2)clickedItem.transform.position, Color.red, 5f);
			// Knockback points from the touch point through the pinata center. Velocity is zeroed
			// first so each hit replaces the motion with a 1000 to 1999 impulse.
			Vector2 Dir = (Vector2)clickedItem.transform.position - (Vector2)cam.ScreenToWorldPoint(clickedItem.Touch.position);
			Dir.Normalize();
			clickedItem.transform.parent.rigidbody2D.velocity = Vector2.zero;
			clickedItem.transform.parent.rigidbody2D.AddForce(Dir * Random.Range(1000, 2000), ForceMode2D.Impulse);
		}
	}

	private void EnableBag(int slot)
	{
		BagsEnabled[slot] = true;
		// Slides the bag in to local (0,0,100) and highlights it as a drop target.
		Bags[slot].DOLocalMove(new Vector3(0f, 0f, 100f), 0.5f).SetEase(Ease.OutCubic);

		HighlightManager.instance.AddHighlight(Bags[slot].gameObject, 2f, Vector2.zero);
	}

	private void CandyExplosion(Vector3 Pos)
	{
		// Candy depth is fixed at 10. Each candy picks sprite candy1 to candy15 (the integer max
		// is exclusive), shared by its shadow. It flies to a random point within x -512..511 and y
		// -384..383. It becomes draggable only when that 0.5-second tween completes.
		Pos.z = 10f;
		for (int i = 0; i < CandyPerPinata; i++)
		{
			var newCandy = Instantiate(CandyPrefab) as GameObject;
			newCandy.name = "Candy";

			newCandy.transform.position = Pos;
			newCandy.transform.rotation = Quaternion.Euler(0f, 0f, Random.Range(0, 360));

			Candy.Add(newCandy);

			int RandomCandy = Random.Range(1, 16);
			var sprite = newCandy.GetComponent<tk2dSprite>();
			sprite.SetSprite("candy" + RandomCandy);

			var shadowSprite = newCandy.transform.Find("Shadow").GetComponent<tk2dSprite>();
			shadowSprite.SetSprite("candy" + RandomCandy);

			var item = newCandy.GetComponent<tk2dUIItem>();

			newCandy.transform.DOMove(new Vector3(Random.Range(-512, 512), Random.Range(-384, 384), newCandy.transform.position.z), 0.5f).SetEase(Ease.OutCubic).OnComplete(()=>
			{
				AddItem(item);
			});
		}
	}

	private void AddItem(tk2dUIItem item)
	{
		item.OnDownUIItem += HandleItemDown;
		item.OnReleaseUIItem += HandleItemUp;
	}

	private void DestroyObject(GameObject o)
	{
		Destroy(o);
	}

	private void HandleItemDown(tk2dUIItem clickedItem)
	{
		Vector3 InitTouchPos = cam.ScreenToWorldPoint(clickedItem.Touch.position);

		PickupItem pickup = clickedItem.GetComponent<PickupItem>();

		// DragOffset keeps the grab point under the finger. HomePos works out to the candy's
		// position at grab time, which ReturnItemHome tweens back to.
		pickup.DragOffset = InitTouchPos - clickedItem.transform.position;
		pickup.HomePos = InitTouchPos - pickup.DragOffset;

		ClickedItems.Add(clickedItem);
	}

	private void HandleItemUp(tk2dUIItem clickedItem)
	{
		ClickedItems.Remove(clickedItem);

		PickupItem pickup = clickedItem.GetComponent<PickupItem>();

		Vector3 FinalTouchPos = cam.ScreenToWorldPoint(clickedItem.Touch.position) - pickup.DragOffset;
		FinalTouchPos.z = clickedItem.transform.position.z;

		// Dir points from release back to home, so adding 180 to its angle gives the swipe's own
		// direction in (0,360]. For example, a straight upward swipe gives Dir (0,-1), Atan2 -90,
		// and ang 90, so slot 1.
		Vector3 Dir = pickup.HomePos - FinalTouchPos;
		Dir.Normalize();

		float Dist = Vector2.Distance(clickedItem.GetComponent<PickupItem>().HomePos, FinalTouchPos);
		float ang = Mathf.Atan2(Dir.y, Dir.x) * Mathf.Rad2Deg + 180;

		// Releases shorter than 75 units snap back home.
		if (Mathf.Abs(Dist) >= 75)
		{
			if (ang > 0 && ang <= 90)
			{
				// Up
				if (!GainItem(clickedItem.gameObject, 1)) ReturnItemHome(clickedItem);
			}
			else
			if (ang > 90 && ang <= 180)
			{
				// Left
				if (!GainItem(clickedItem.gameObject, 0)) ReturnItemHome(clickedItem);
			}
			else
			if (ang > 180 && ang <= 270)
			{
				// Down
				if (!GainItem(clickedItem.gameObject, 2)) ReturnItemHome(clickedItem);
			}
			else
			if (ang > 270 && ang <= 360)
			{
				// Right
				if (!GainItem(clickedItem.gameObject, 3)) ReturnItemHome(clickedItem);
			}
		}
		else
		{
			ReturnItemHome(clickedItem);
		}
	}

	private void ReturnItemHome(tk2dUIItem item)
	{
		PickupItem pickup = item.GetComponent<PickupItem>();
		// The collider stays off during the 0.25-second return so the candy can't be grabbed
		// mid-flight.
		item.collider.enabled = false;

		item.transform.DOMove(pickup.HomePos, 0.25f).SetEase(Ease.OutCubic).OnComplete(()=>
		{
			EnableItem(item);
		});
	}

	private void EnableItem(tk2dUIItem item)
	{
		// The item may have been destroyed before the return tween finishes.
		if (item == null) return;

		item.collider.enabled = true;
	}

	private void CandyBagHit()
	{
		SoundManager.PlaySound(SFXCandy[currentSFXCandy], HostPony, true, true, 0f, Random.Range(0.9f, 1.1f), 1f, true);
		currentSFXCandy++;
		if (currentSFXCandy >= SFXCandy.Length)
		{
			currentSFXCandy = 0;
		}
	}

	private bool GainItem(GameObject item, int slot)
	{
		// A candy can't go into a bag whose pinata is still intact; callers decide whether to send
		// it home.
		if (!BagsEnabled[slot])
		{
			return false;
		}

		// The integer range picks woosh 1 to 4.
		SoundManager.PlaySound("sfx41_woosh_" + Random.Range(1, 5), HostPony);

		HighlightManager.instance.RemoveHighlight(Bags[slot].gameObject);
		Candy.Remove(item);

		Destroy(item.GetComponent<tk2dUIItem>());
		Destroy(item.transform.Find("Shadow").gameObject);

		Vector3 FinalLocalPos = Vector3.zero;

		// Bag stacking cycles by count mod 3: 0 stays at the drop point, 1 goes to (50,-50) and 2
		// goes to (-50,50).
		int ItemYPos = PlayerItems[slot] % 3;
		switch (ItemYPos)
		{
			case 1:
				FinalLocalPos = new Vector3(50f, -50f);
				break;
			case 2:
				FinalLocalPos = new Vector3(-50f, 50f);
				break;
		}

		item.collider.enabled = false;
		item.transform.parent = DropPoints[slot];
		// The candy sound plays when the candy lands in the bag.
		item.transform.DOLocalMove(FinalLocalPos, 0.5f).OnComplete(CandyBagHit);
		item.transform.DOLocalRotate(new Vector3(0f, 0f, 45), 0.5f);
		PlayerItems[slot]++;

		// Counts pinatas not yet destroyed; the game ends only when those and the loose candy are
		// both gone.
		int PinataCount = Pinatas.Length;
		foreach (var pinata in Pinatas)
		{
			if (pinata == null)
			{
				PinataCount--;
			}
		}

		if (Candy.Count <= 0 && PinataCount <= 0)
		{
			EndGame();
		}

		return true;
	}

	private void DragItems()
	{
		// Both branches change ClickedItems, so the loop stops right after. Remaining held items
		// are skipped until the next frame.
		foreach (var item in ClickedItems)
		{
			if (item == null)
			{
				ClickedItems.Remove(item);
				break;
			}

			PickupItem pickup = item.GetComponent<PickupItem>();
			Vector3 TouchPos = cam.ScreenToWorldPoint(item.Touch.position) - pickup.DragOffset;
			TouchPos.z = item.transform.position.z;

			item.transform.position = TouchPos;

			float Dist = Vector2.Distance(pickup.HomePos, TouchPos);
			// Dragging 100 units from home releases the candy automatically, as if let go.
			if (Dist >= 100)
			{
				HandleItemUp(item);
				break;
			}
		}
	}
	#endregion

	#region Player Control
	public override void ResumeGame()
	{
		ResumePhysics();
		base.ResumeGame();
	}

	private void PausePhysics()
	{
		// Called every paused frame from Update, so velocities are held at zero throughout the
		// pause.
		if (!gameStarted) return;

		foreach (var pinata in Pinatas)
		{
			if (pinata == null) continue;

			pinata.rigidbody2D.velocity = Vector2.zero;
			pinata.rigidbody2D.angularVelocity = 0f;
		}
	}

	private void ResumePhysics()
	{
		if (!gameStarted) return;

		foreach (var pinata in Pinatas)
		{
			if (pinata == null) continue;

			Vector2 Dir = Vector2.zero - (Vector2)pinata.transform.position;
			Dir.Normalize();
			// Resuming gives each remaining pinata a fresh inward impulse of 750 to 1499 rather
			// than restoring its old motion.
			pinata.rigidbody2D.AddForce(Dir * Random.Range(750, 1500), ForceMode2D.Impulse);
		}
	}
	#endregion

	#region AI Control
	protected override void ActionGameAI(int slot, GameAIData data)
	{
		// An AI slot with an open bag drops the first candy not held by a touch into its own bag,
		// pruning destroyed entries along the way. Until its bag opens, the AI hits its own pinata
		// once per action.
		if (BagsEnabled[slot])
		{
			for (int i = 0; i < Candy.Count; i++)
			{
				var item = Candy[i];
				if (item == null)
				{
					Candy.RemoveAt(i);
					i--;
					continue;
				}

				var itemUI = item.GetComponent<tk2dUIItem>();
				if (!ClickedItems.Contains(itemUI))
				{
					GainItem(item, slot);
					break;
				}
			}
		}
		else
		{
			HandlePinataClick(Pinatas[slot].transform.Find("Touch").GetComponent<tk2dUIItem>());
		}

		base.ActionGameAI(slot, data);
	}
	#endregion

	#region Update
	protected override void Update()
	{
		if (!gameStarted)
		{
			base.Update();
			return;
		}

		if (gamePaused)
		{
			PausePhysics();
			base.Update();
			return;
		}

		// Dragging runs only while the game is started and not paused.
		DragItems();
		base.Update();
	}
	#endregion
}
