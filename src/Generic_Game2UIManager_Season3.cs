/*
 * Runs a timed four-slot game in which tubes slide in from offscreen, food spawns at random
 * heights and scrolls left, and each tube is dragged onto a food's fill to paint it in that slot's
 * color; AI slots paint random fills instead. Update drives timer handles, spawning, scrolling and
 * dragging only while the game is started and unpaused. Scoring reads colors back: each fill whose
 * sprite color equals a tube color credits that slot, either when the food scrolls out or at
 * EndGame. EndGame picks the highest count, animates tally bars and counters, then calls
 * GoToEnding once every tween has had time to finish.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using DG.Tweening;

public class Generic_Game2UIManager_Season3 : GameUIManager 
{
	/// <summary>
	/// Index i is paired with TubeColors[i], PonySlots[i] and AISlots[i], so there can be at most
	/// four tubes.
	/// </summary>
	public Transform[] Tubes;
	
	public GameObject[] FoodPrefabs;
	public Transform FoodContainer;
	public Transform FoodDisposer;
	
	public GameObject SplatPrefab;
	
	public GameObject FlyTextPrefab;
	public Transform[] HomePositions;
	
	public Transform[] TimerHandles;
	
	/// <summary>
	/// Seconds since the last spawn; StartGame presets it to SpawnTime so the first food appears on
	/// the first running frame.
	/// </summary>
	private float SpawnTimer;
	
	private static Generic_Game2UIManager_Season3 _instance;
	public static Generic_Game2UIManager_Season3 instance { get { return _instance; } }
	
	/// <summary>
	/// Live food objects; removal happens only in MoveFood, at most one per frame.
	/// </summary>
	private List<GameObject> Foods = new List<GameObject>();
	private float SpawnTime = 2f;
	private float FoodSpeed = 300f;
	
	/// <summary>
	/// Tubes currently held by a touch, from press until release.
	/// </summary>
	private List<tk2dUIItem> ClickedItems = new List<tk2dUIItem>();
	
	/// <summary>
	/// Per-slot count of painted fills that have been scored.
	/// </summary>
	private int[] PlayerItems = new int[4];
	
	/// <summary>
	/// These exact values are the scoring key: AddPoints matches fill colors against them, so slot
	/// colors must stay distinct.
	/// </summary>
	private Color[] TubeColors = new Color[4]
	{
		new Color(1f, (142f / 255f), (216f / 255f), 1f),
		new Color((90f / 255f), (209f / 255f), (121f / 255f), 1f),
		new Color((130f / 255f), (222f / 255f), (241f / 255f), 1f),
		new Color((155f / 255f), (156f / 255f), 1f, 1f)
	};
	
	protected override void Awake()
	{
		// Set before base.Awake so the static instance already exists while the base class
		// initializes.
		_instance = this;
		
		base.Awake();
	}
	
	protected override void Start()
	{
		Rect Ext = cam.GetComponent<tk2dCamera>().ScreenExtents;
		float CamX = Mathf.Abs(Ext.x);
		float CamY = Mathf.Abs(Ext.y);
		
		SetupTubes();

		AIActionSpeedMin = 2f;
		AIActionSpeedMax = 5f;
		
		base.Start();
	}
	
	protected override void StartVO()
	{
		base.StartVO();
	}
	
	protected override void StartGame()
	{
		SoundManager.Instance.StartCoroutine(SoundManager.Instance.xFadeMusic(MainController.instance.GetCurrentSceneMusic(string.Empty), false, -1f));
		
		gameTimer = 30f;
		UpdateTimers();
		HideTimers();
		
		AssignTubes();
		
		// SpawnFood adds deltaTime before comparing, so 2 + dt passes the check on the first
		// frame.
		SpawnTimer = SpawnTime;
		
		base.StartGame();
	}
	
	/// <summary>
	/// Records each tube's placed position as HomePos, then pushes it 500 units outward from the
	/// world origin; for example (300,400) has direction (0.6,0.8) and moves to (600,800).
	/// AssignTubes later slides it back.
	/// </summary>
	private void SetupTubes()
	{
		for(int i = 0; i < Tubes.Length; i ++)
		{
			FateSprite Fade = Tubes[i].Find("1-Layer 1").GetComponent<FateSprite>();
			Fade.colorMode = FateSpriteColorMode.OverrideColor;
			Fade.color = TubeColors[i];
			
			Generic_Tube tube = Tubes[i].GetComponent<Generic_Tube>();
			tube.HomePos = Tubes[i].position;
			
			Vector2 dir = (Vector2)Tubes[i].position - Vector2.zero;
			dir.Normalize();
			Tubes[i].position += (Vector3)dir * 500f;
		}
	}		
	
	/// <summary>
	/// Only non-AI tubes get input handlers, and only after their 1 s slide completes, so they
	/// can't be grabbed mid-flight.
	/// </summary>
	private void AssignTubes()
	{
		for(int i = 0; i < Tubes.Length; i ++)
		{
			tk2dUIItem item = Tubes[i].GetComponent<tk2dUIItem>();
			
			Generic_Tube tube = Tubes[i].GetComponent<Generic_Tube>();
			tube.AssociatedPony = PonySlots[i];
			
			if(AISlots[i].Enabled)
			{
				Tubes[i].DOMove(tube.HomePos, 1f).SetEase(Ease.OutCubic);
			}
			else
			{
				Tubes[i].DOMove(tube.HomePos, 1f).SetEase(Ease.OutCubic).OnComplete(() => 
				{
					EnableBtn(item);
				});
			}
		}
	}
	
	private void DisableBtn(tk2dUIItem item)
	{
		item.OnDownUIItem -= HandleItemDown;
		item.OnReleaseUIItem -= HandleItemUp;
	}
	
	/// <summary>
	/// Subscribes with +=, so enabling twice would double the handlers; enable and disable must
	/// alternate.
	/// </summary>
	private void EnableBtn(tk2dUIItem item)
	{
		item.OnDownUIItem += HandleItemDown;
		item.OnReleaseUIItem += HandleItemUp;
	}
	
	/// <summary>
	/// Storing the offset between touch point and tube keeps the tube from jumping so its origin
	/// sits under the finger.
	/// </summary>
	private void HandleItemDown(tk2dUIItem clickedItem)
	{
		Vector3 Hit = cam.ScreenToWorldPoint(clickedItem.Touch.position);
		
		PickupItem pickup = clickedItem.GetComponent<PickupItem>();
		pickup.DragOffset = Hit - clickedItem.transform.position;
		pickup.HomePos = Hit - pickup.DragOffset;
		
		ClickedItems.Add(clickedItem);
	}
	
	private void HandleItemUp(tk2dUIItem clickedItem)
	{
		// Ignores releases that had no recorded press.
		if(!ClickedItems.Contains(clickedItem)) return;
			
		ClickedItems.Remove(clickedItem);
		
		// Input stays off until the tube is back home, where EnableBtn runs again.
		DisableBtn(clickedItem);
		
		PickupItem pickup = clickedItem.GetComponent<PickupItem>();
		Vector3 Hit = cam.ScreenToWorldPoint(clickedItem.Touch.position) - pickup.DragOffset;
		Hit.z = clickedItem.transform.position.z;
		
		// Distance is measured to each grandchild, but the selected target is its parent, the
		// food's direct child. A hit counts only inside that food's Radius, and the nearest hit
		// across all foods wins.
		float shortest = Mathf.Infinity;
		Transform closestFill = null;
		foreach(GameObject obj in Foods)
		{
			Generic_Food food = obj.GetComponent<Generic_Food>();
			
			foreach(Transform Fills in obj.transform)
			{
				foreach(Transform Fill in Fills)
				{
					float Range = Vector2.Distance(Hit, Fill.position);
					if((Range < food.Radius) && Range < shortest)
					{
						shortest = Range;
						closestFill = Fills;
					}
				}
			}
		}
		
		Generic_Tube tube = clickedItem.GetComponent<Generic_Tube>();
		Transform originalParent = tube.transform.parent;
		
		if(closestFill != null)
		{
			// Parenting to the fill makes the tube ride along with the scrolling food.
			tube.transform.SetParent(closestFill);
			
			Vector3 Zero = new Vector3(0f, 0f, tube.transform.localPosition.z);
			clickedItem.transform.DOLocalMove(Zero, 0.25f).SetEase(Ease.OutCubic);
			
			// The fill's parent is the food object, which SpawnFood named after its prefab.
			if(closestFill.parent.name == "Food-Waffle")
				SoundManager.PlaySound("sfx_treats-game_squirt-waffle", "Common", true, true, 0f, 1f, 1f, true);
			else
				SoundManager.PlaySound("sfx_treats-game_squirt-cookie", "Common", true, true, 0f, 1f, 1f, true);
			
			FateAnimator anim = tube.GetComponent<FateAnimator>();
			anim.Play("Squirt", 0f);
			
			Vector3 flip = Vector3.one;
			if(tube.Slot == 1 || tube.Slot == 3)
				flip = new Vector3(-1f, 1f, 1f);
			
			Color c = TubeColors[tube.Slot];
			
			// After a 0.4 s delay the squeeze starts and OnStart paints the fill. The yoyo shrinks
			// to 0.9 scale and restores, keeping slots 1 and 3 mirrored, and OnComplete returns
			// the tube after about 0.6 s in all.
			clickedItem.transform.DOScale((flip * 0.9f), 0.1f).SetEase(Ease.OutCubic).OnComplete(() => 
			{
				TweenBack(clickedItem, originalParent);
			}).OnStart(() => 
			{
				ChangeColor(tube.Slot, c, closestFill);
			}).SetDelay(0.4f).SetLoops(2, LoopType.Yoyo);
		}
		else
		{
			// A miss slides the tube straight home and restores input.
			clickedItem.transform.DOMove(tube.HomePos, 0.5f).SetEase(Ease.OutCubic).OnComplete(() =>
			{
				EnableBtn(clickedItem);
			});
		}
	}
	
	private void TweenBack(tk2dUIItem clickedItem, Transform originalParent)
	{
		Generic_Tube tube = clickedItem.GetComponent<Generic_Tube>();
		tube.transform.SetParent(originalParent);
		
		clickedItem.transform.DOMove(tube.HomePos, 0.5f).SetEase(Ease.OutCubic).OnComplete(() =>
		{
			EnableBtn(clickedItem);
		});
	}
	
	/// <summary>
	/// Moves each held tube to the touch point minus its offset, keeping its own z.
	/// </summary>
	private void DragItems()
	{
		foreach(tk2dUIItem obj in ClickedItems)
		{
			if(obj == null)
			{
				ClickedItems.Remove(obj);
				// Removing inside foreach invalidates the enumerator, so the loop must stop here;
				// other held tubes resume next frame.
				break;
			}
			PickupItem pickup = obj.GetComponent<PickupItem>();
			Vector3 Move = cam.ScreenToWorldPoint(obj.Touch.position) - pickup.DragOffset;
			Move.z = obj.transform.position.z;
			obj.transform.position = Move;
		}
	}
	
	private void SplatComplete(tk2dSpriteAnimator anim, tk2dSpriteAnimationClip clip)
	{
		Destroy(anim.gameObject);
	}
	
	/// <summary>
	/// The splat sits one unit lower in z than the fill and destroys itself when its animation
	/// ends. Setting the fill's color is what scoring later reads.
	/// </summary>
	private void ChangeColor(int slot, Color c, Transform fill)
	{
		Vector3 pos = new Vector3(fill.position.x, fill.position.y, fill.position.z - 1f);
		
		GameObject splat = Instantiate(SplatPrefab) as GameObject;
		splat.name = "Splat";
		splat.transform.position = pos;
		
		tk2dSprite Splat = splat.GetComponent<tk2dSprite>();
		Splat.color = TubeColors[slot];
		
		tk2dSpriteAnimator anim = splat.GetComponent<tk2dSpriteAnimator>();
		anim.AnimationCompleted += SplatComplete;
		anim.Play("splat");
		
		fill.GetComponent<tk2dSprite>().color = c;
		GenerateFlyText(slot, 1);
	}
	
	private void SpawnFood()
	{
		SpawnTimer += Time.deltaTime;
		if(SpawnTimer < SpawnTime) return;
		SpawnTimer = 0f;
		
		// The int overload excludes the max, so every prefab index is reachable.
		GameObject prefab = FoodPrefabs[UnityEngine.Random.Range(0, FoodPrefabs.Length)];
		GameObject obj = Instantiate(prefab) as GameObject;
		// Named after its prefab: the squirt sound tells a waffle by its treat's name.
		obj.name = prefab.name;
		obj.transform.SetParent(FoodContainer);
		
		Renderer rend = obj.GetComponent<Renderer>();
		// Narrows the ±400 band by the food's half height, so a food with extents.y 100 gets y in
		// [-300,300]; tall food is clamped to y 0.
		float Ran = 400f - rend.bounds.extents.y;
		if(Ran < 0f) Ran = 0f;
		obj.transform.localPosition = new Vector3(rend.bounds.extents.x, UnityEngine.Random.Range(-Ran, Ran), 0f);
		// The int overload gives whole degrees from -15 to 14.
		obj.transform.localRotation = Quaternion.Euler(0f, 0f, UnityEngine.Random.Range(-15, 15));
		
		Foods.Add(obj);
	}
	
	/// <summary>
	/// Slides every food left at 300 units per second, then scores and destroys the first one whose
	/// right edge is more than 250 units left of the disposer.
	/// </summary>
	private void MoveFood()
	{
		foreach(GameObject obj in Foods)
		{
			obj.transform.localPosition += (Vector3.left * FoodSpeed * Time.deltaTime);
			
			Renderer rend = obj.GetComponent<Renderer>();
			
			Vector3 pos = obj.transform.position;
			if(pos.x + rend.bounds.extents.x < FoodDisposer.transform.position.x - 250f)
			{
				AddPoints(obj);
				Foods.Remove(obj);
				Destroy(obj);
				// The list was just modified, so iteration must end.
				break;
			}
		}
	}
	
	/// <summary>
	/// Each direct child is credited to the first tube whose color equals the child's sprite color;
	/// unpainted children match none.
	/// </summary>
	private void AddPoints(GameObject obj)
	{
		foreach(Transform child in obj.transform)
		{
			foreach(Transform t in Tubes)
			{
				int Slot = t.GetComponent<Generic_Tube>().Slot;
				Color c = child.GetComponent<tk2dSprite>().color;
				Color c2 = TubeColors[Slot];
				if(c == c2)
				{
					PlayerItems[Slot] ++;
					print("Added Points Player : " + Slot);
					break;
				}
			}
		}
	}
	
	private void UpdateTimerHandles()
	{
		foreach(Transform handle in TimerHandles)
		{
			// The handle angle is proportional to time left: 15 s of 30 gives 180°.
			float Rot = 360f * (gameTimer / 30f);
			handle.localRotation = Quaternion.Euler(0f, 0f, Rot);
		}
	}
	
	private void GenerateFlyText(int slot, int added)
	{
		GameObject obj = Instantiate(FlyTextPrefab) as GameObject;
		obj.name = "FlyText";
		// Int ranges give offsets from -25 to 24 around the slot's home position.
		obj.transform.position = new Vector3(HomePositions[slot].position.x + UnityEngine.Random.Range(-25, 25), HomePositions[slot].position.y + UnityEngine.Random.Range(-25, 25), -10f);
		
		Vector3 dir = obj.transform.position - Vector3.zero;
		dir.Normalize();
		
		// Adding 90° turns local up toward the world origin. For text at (0,-300) the angle is 0
		// and up is (0,1), so the 200-unit relative move carries it toward the center.
		float ang = Mathf.Atan2(dir.y, dir.x) * Mathf.Rad2Deg + 90f;
		obj.transform.rotation = Quaternion.Euler(0f, 0f, ang);
		
		tk2dTextMesh txt = obj.GetComponent<tk2dTextMesh>();
		if(added > 0)
			txt.text = "+" + added;
		else
			txt.text = added.ToString();
		
		obj.transform.DOLocalMove(obj.transform.up * 200f, 0.5f).SetEase(Ease.OutCubic).SetRelative(true).OnComplete(() => 
		{
			DestroyObject(obj);	
		});
		
		// Fades during the last 0.25 s of the 0.5 s rise.
		DOTween.ToAlpha(() => txt.color, x => txt.color = x, 0f, 0.25f).SetEase(Ease.OutCubic).SetDelay(0.25f);
	}
	
	protected override void EndGame()
	{
		// Guards against ending twice.
		if(!gameStarted) return;
		
		base.EndGame();
		
		SoundManager.Instance.StartCoroutine(SoundManager.Instance.xFadeMusic(MainController.instance.GetCurrentSceneMusic("GameEnding"), false, -1f));
		
		// Food still on screen is scored now.
		foreach(GameObject obj in Foods)
		{
			AddPoints(obj);
		}
		
		// The strict > gives ties to the lowest slot; if nobody scored, Winner stays 0.
		int Winner = 0;
		int Most = 0;
		for(int i = 0; i < PlayerItems.Length; i ++)
		{
			if(PlayerItems[i] > Most)
			{
				Most = PlayerItems[i];
				Winner = i;
			}
		}
		
		Ending.Find("Tally").localPosition = TallyPosition;
		Ending.Find("Tally").DOLocalMoveX(0f, 1f).SetEase(Ease.OutQuad).OnComplete(PlaceEndIcons);
		
		float TallyPause = 0.5f;
		float TweenTime = 0.5f;
		
		// Matches the 1 s tally slide-in, so bar animations start after it.
		float timeSpot = 1f;
		
		for(int i = 0; i < PlayerItems.Length; i ++)
		{
			tk2dSpriteFromTexture thumb_Sprite = Ending.Find("Tally").Find("Tally" + i).Find("Icon").GetComponent<tk2dSpriteFromTexture>();
			thumb_Sprite.texture = Resources.Load("Images/Ponies/" + PonySlots[i] + "/Thumbnail") as Texture;
			thumb_Sprite.anchor = tk2dBaseSprite.Anchor.MiddleCenter;
			thumb_Sprite.spriteCollectionSize.pixelsPerMeter = 1;
			thumb_Sprite.ForceBuild();
			
			AnimateEndIcon(i, TallyPause, timeSpot + TweenTime);
			
			tk2dTextMesh textb = Ending.Find("Tally").Find("Tally" + i).Find("Text").GetComponent<tk2dTextMesh>();
			if(PlayerItems[i] > 0)
			{
				// Bars rise from -200 by 525 × the share of the winner's count: winner 10 and
				// player 4 gives 0.4 and a final y of 10. The winner's count is positive whenever
				// this branch runs, so the division is defined.
				float MaxY = -200f;
				float MinY = 325f;
				float AMT = Mathf.Abs(MaxY) + Mathf.Abs(MinY);
				float Points = (float)PlayerItems[i] / (float)PlayerItems[Winner];
				Ending.Find("Tally").Find("Tally" + i).Find("Bar").localPosition = new Vector3(0f, MaxY, 1f);
				Ending.Find("Tally").Find("Tally" + i).Find("Bar").DOLocalMoveY(MaxY + (AMT * Points), 2f).SetEase(Ease.OutQuad).SetDelay(timeSpot + TweenTime + TallyPause);
				
				textb.text = "+0";
				
				int itemCount = 0;
				// Counts up to the slot's total over the same 2 s as its bar.
				DOTween.To(() => itemCount, x => itemCount = x, PlayerItems[i], 2f).OnUpdate(() => 
				{
					UpdateText(textb, itemCount);
				}).SetEase(Ease.OutQuad).SetDelay(timeSpot + TweenTime + TallyPause);
				
				// Each scoring row delays later rows by 2 s, and each non-scoring row by 0.5 s.
				TweenTime += 1.5f;
				TweenTime += TallyPause;
			}
			else
			{
				Ending.Find("Tally").Find("Tally" + i).Find("Bar").localPosition = new Vector3(0f, -200f, 1f);
				textb.text = "+0";
				TweenTime += TallyPause;
			}
		}
		
		tk2dSlicedSprite fade = Ending.Find("Fade").GetComponent<tk2dSlicedSprite>();
		fade.color = new Color(0f, 0f, 0f, 0f);
		DOTween.ToAlpha(() => fade.color, x => fade.color = x, 0.75f, 0.5f).SetEase(Ease.OutQuad);
		
		Ending.gameObject.SetActive(true);
		
		// A tween with no visible effect used as a timer: GoToEnding runs 3 s after the last row's
		// delay window.
		float TweenFloat = 0f;
		DOTween.To(() => TweenFloat, x => TweenFloat = x, 0f, TweenTime + 3f).OnComplete(() => 
		{
			GoToEnding(Winner);
		});
	}
	
	private void TweenBackAI(Generic_Tube tube, Transform originalParent)
	{
		tube.transform.SetParent(originalParent);
		
		tube.transform.DOMove(tube.HomePos, 0.5f).SetEase(Ease.OutCubic);
	}
	
	/// <summary>
	/// Retries random food and direct-child picks until the food's x lies between 200 right of the
	/// disposer and 200 left of the container. The chosen fill is painted with the same squeeze
	/// sequence players get, but with a 0.5 s delay.
	/// </summary>
	private void GoToFoodAI(int slot)
	{
		Generic_Tube tube = Tubes[slot].GetComponent<Generic_Tube>();
		
		bool add = false;
		while(!add)
		{
			Transform food = Foods[UnityEngine.Random.Range(0, Foods.Count)].transform;
			Transform fill = food.GetChild(UnityEngine.Random.Range(0, food.childCount));
			
			if(food.position.x > FoodDisposer.position.x + 200f)
			{
				if(food.position.x < FoodContainer.position.x - 200f)
				{
					add = true;
					
					Transform originalParent = tube.transform.parent;
					
					tube.transform.SetParent(fill);
					
					Vector3 Zero = new Vector3(0f, 0f, tube.transform.localPosition.z);
					tube.transform.DOLocalMove(Zero, 0.5f).SetEase(Ease.OutCubic);
					
					if(fill.parent.name == "Food-Waffle")
						SoundManager.PlaySound("sfx_treats-game_squirt-waffle", "Common", true, true, 0f, 1f, 1f, true);
					else
						SoundManager.PlaySound("sfx_treats-game_squirt-cookie", "Common", true, true, 0f, 1f, 1f, true);
					
					FateAnimator anim = tube.GetComponent<FateAnimator>();
					anim.Play("Squirt", 0f);
					
					Vector3 flip = Vector3.one;
					if(tube.Slot == 1 || tube.Slot == 3)
						flip = new Vector3(-1f, 1f, 1f);
					
					Color c = TubeColors[tube.Slot];
					
					tube.transform.DOScale((flip * 0.9f), 0.1f).SetEase(Ease.OutCubic).OnComplete(() => 
					{
						TweenBackAI(tube, originalParent);
					}).OnStart(() => 
					{ 
						ChangeColor(tube.Slot, c, fill);
					}).SetDelay(0.5f).SetLoops(2, LoopType.Yoyo);;
				}
			}
		}
	}
	
	protected override void ActionGameAI(int slot, GameAIData data)
	{
		tk2dUIItem item = Tubes[slot].GetComponent<tk2dUIItem>();
		// An AI tube currently held by a touch is left alone.
		if(!ClickedItems.Contains(item))
		{
			GoToFoodAI(slot);
		}
		
		base.ActionGameAI(slot, data);
	}
	
	/// <summary>
	/// base.Update runs on every path. Spawning precedes moving, so new food scrolls on its first
	/// frame.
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
		
		UpdateTimerHandles();
		
		SpawnFood();
		MoveFood();
		
		DragItems();
		
		base.Update();
	}
}
