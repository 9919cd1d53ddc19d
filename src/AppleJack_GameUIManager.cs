/*
 * Runs an apple-sorting minigame with four buckets. Start pushes the buckets off screen, and
 * StartVO slides them back. StartGame sets a 30 second timer and spawns the first apple. Each
 * unpaused frame, Update moves held apples and spawns more on a timer. Players swipe an apple
 * toward a bucket, and GainItem adds or removes a point for that slot. AI slots score through
 * ActionGameAI. EndGame shows animated tally bars, then calls GoToEnding with the top slot.
 */
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;

public class AppleJack_GameUIManager : GameUIManager {


	public	GameObject	Apple;
	public	GameObject	AppleBasket;
	public	Transform[]	DropPoints;
	public GameObject TextFly;
	List<tk2dUIItem>	ClickedItems = new List<tk2dUIItem>();	

	private	List<Transform>	Apples = new List<Transform>();
	private	int				maxApples			= 15;
	private	int				applesNeeded		= 5;
	private	float			spawnTimer;
	private	float			spawnTime			= 2f;
	private	float			AppleSize			= 1.25f;
	private	int				AppleDurationMin	= 5;
	private int				AppleDurationMax	= 10;
	private float			AppleWidth			= 275f;
	private float			BucketWidth			= 525f;

	private int				hotstreak = 0;
	private int				lasthotstreakslot = -1;
	private bool			didHotStreak = false;

	private int[]			PlayerItems = new int[4];
	int splashAmount = 3;

	private int cycleSpawn = 0;
	private int cycled = 0;

	protected override void Start ()
	{
		SetupBuckets();

		base.Start();
	}

	/// <summary>
	/// Stores each bucket's HomePos, then moves the bucket 500 units outward along its direction
	/// from the origin. A bucket sitting exactly at the origin would get a zero direction and stay
	/// put.
	/// </summary>
	void SetupBuckets()
	{
		for (int s = 0; s < DropPoints.Length; s++)
		{
			AppleJack_Bucket bucket = DropPoints[s].parent.GetComponent<AppleJack_Bucket>();
			bucket.HomePos = bucket.transform.position;
			
			Vector3 vec = bucket.transform.position - Vector3.zero;
			vec.Normalize();

			bucket.transform.position += vec * 500;
		}
	}

	void EnableBuckets()
	{
		for (int s = 0; s < DropPoints.Length; s++)
		{
			AppleJack_Bucket bucket = DropPoints[s].parent.GetComponent<AppleJack_Bucket>();
			bucket.transform.DOMove(bucket.HomePos, 1f).SetEase(Ease.OutCubic);
		}
	}

	protected override void StartVO ()
	{
		EnableBuckets();

		base.StartVO();
	}

	protected override void StartGame()
	{

		SoundManager.Instance.StartCoroutine(SoundManager.Instance.xFadeMusic(MainController.instance.GetCurrentSceneMusic(""),false,-1));
		
		gameTimer = 30f;
		UpdateTimers();

		cycleSpawn = Random.Range(0,PonySlots.Length);
		SpawnApple();
		
		base.StartGame();
	}

	protected override void EndGame()
	{
		// Leaves without doing anything if the game never started, so the tally can't be built
		// without a round.
		if (!gameStarted)
		{
			return;
		}
		
		base.EndGame();
		
		SoundManager.Instance.StartCoroutine(SoundManager.Instance.xFadeMusic(MainController.instance.GetCurrentSceneMusic("GameEnding"),false,-1));

		foreach (Transform apple in Apples)
		{
			if (apple != null)
			{
				apple.GetComponent<tk2dUIItem>().OnDownUIItem -= HandleItemDown;
				apple.GetComponent<tk2dUIItem>().OnReleaseUIItem -= HandleItemUp;
			}
		}
		
		// Strict greater-than means a tie keeps the lower slot. If no slot scored, the winner
		// stays 0.
		int Winner = 0;
		int mostItems = 0;
		for (int s = 0; s < PlayerItems.Length; s++)
		{
			if (PlayerItems[s] > mostItems)
			{
				mostItems = PlayerItems[s];
				Winner = s;
			}
		}
		
		Ending.Find("Tally").localPosition = TallyPosition;
		Ending.Find("Tally").DOLocalMoveX(0,1f).SetEase(Ease.OutQuad).OnComplete(PlaceEndIcons);
		
		// totalTime starts at 0.5 and grows by 2.0 for each slot that scored and by 0.5 for each
		// that didn't, so each slot's bar and counter start after the slots before it.
		float iconSpawn = 0.5f;
		float iconTime = 1f;
		
		float totalTime = 0.5f;
		
		for (int s = 0; s < PlayerItems.Length; s++)
		{
			tk2dSpriteFromTexture icon = Ending.Find("Tally").Find("Tally"+s).Find("Icon").GetComponent<tk2dSpriteFromTexture>();
			icon.texture = Resources.Load("Images/Ponies/"+PonySlots[s]+"/Thumbnail") as Texture;
			icon.anchor = tk2dBaseSprite.Anchor.MiddleCenter;
			icon.spriteCollectionSize.pixelsPerMeter = 1f;
			icon.ForceBuild();
			
			AnimateEndIcon(s,iconSpawn,iconTime+totalTime);
			
			tk2dTextMesh txt = Ending.Find("Tally").Find("Tally"+s).Find("Text").GetComponent<tk2dTextMesh>();
			
			if (PlayerItems[s] > 0)
			{
				float StartPos = -265;
				float EndPos = 325;
				float Height = Mathf.Abs(StartPos) + Mathf.Abs(EndPos);
				// This only runs when this slot scored, so the winner's count is above zero. Bars
				// span from -265 to 325, a height of 590. For example, 3 points against a winner's
				// 6 gives -265 + 590 × 0.5 = 30.
				float Percentage = (float)PlayerItems[s] / (float)PlayerItems[Winner];
				float Destination = StartPos + Height * Percentage;
				
				Ending.Find("Tally").Find("Tally"+s).Find("Bar").localPosition = new Vector3(0,StartPos,-1f);
				Ending.Find("Tally").Find("Tally"+s).Find("Bar").DOLocalMoveY(Destination, 2f).SetEase(Ease.OutQuad).SetDelay(iconTime+totalTime+iconSpawn);
				
				txt.text = "+0";
				
				int score = 0;
				
				DOTween.To(()=> score, x=> score = x, PlayerItems[s],2f).OnUpdate( ()=> UpdateText(txt,score)).SetEase(Ease.OutQuad).SetDelay(iconTime+totalTime+iconSpawn);
				
				totalTime += 1.25f + 0.25f;
				totalTime += iconSpawn;
			}
			else
			{
				Ending.Find("Tally").Find("Tally"+s).Find("Bar").localPosition = new Vector3(0,-265,-1f);
				
				txt.text = "+0";
				
				totalTime += iconSpawn;
			}
		}
		
		tk2dSlicedSprite fade = Ending.Find("Fade").GetComponent<tk2dSlicedSprite>();
		fade.color = new Color(0,0,0,0);
		DOTween.ToAlpha(()=>fade.color,x=>fade.color = x, 0.75f  ,0.5f).SetEase(Ease.OutQuad);
		
		Ending.gameObject.SetActive(true);
		
		float TweenFloat = 0;
		
		// This tween changes nothing. It only waits totalTime plus 3 seconds before leaving for
		// the ending.
		DOTween.To(()=> TweenFloat, x=> TweenFloat = x, 0, totalTime + 3f).OnComplete( ()=> GoToEnding(Winner));
	}



	void PlaySplash()
	{
		// Plays a random one of four splash sounds on every second or third call, since the
		// integer Random.Range(2,4) gives 2 or 3.
		splashAmount--;
		if (splashAmount <= 0)
		{
			splashAmount = Random.Range(2,4);
			SoundManager.PlaySound("sfx40_splash_" + Random.Range(1,5),HostPony,true,true,0,1,1,true);
		}
	}

	/// <summary>
	/// Tries one spawn at a random angle and a radius up to BucketWidth. It returns false if the
	/// spot is within AppleWidth of an existing apple, so Update keeps its timer and tries again
	/// next frame. It returns true without spawning when more than maxApples remain, so the timer
	/// still resets.
	/// </summary>
	bool SpawnApple()
	{
		float Angle = Random.Range(0,360);
		
		Vector3 Position = Quaternion.Euler(0,0,Angle) * Vector3.up * Random.Range(0,BucketWidth);
		
		//Check for collsions
		for (int s = 0; s < Apples.Count; s++)
		{
			Transform apple = Apples[s];
			if (apple == null)
			{
				// Destroyed apples compare equal to null in Unity. They are pruned here, and s is
				// stepped back so the next entry isn't skipped.
				Apples.RemoveAt(s);
				s--;
			}
			else
			{
				float distance = Vector2.Distance(Position,apple.position);
				if (distance <= AppleWidth)
				{
					return false;
				}
			}
		}
		
		if (Apples.Count > maxApples)
		{
			return true;
		}
		
		GameObject appleObj = Instantiate(Apple) as GameObject;
		appleObj.transform.position = Position;
		appleObj.transform.localScale = Vector3.zero;
		appleObj.transform.DOScale(Vector3.one * AppleSize,0.5f).SetEase(Ease.OutQuad).OnComplete(PlaySplash);
		// This second tween keeps the same scale, so it only acts as a lifetime of 5 to 9 seconds,
		// since the integer Random.Range excludes its maximum. After that the apple shrinks away.
		appleObj.transform.DOScale(Vector3.one * AppleSize,Random.Range(AppleDurationMin,AppleDurationMax)).SetDelay(0.5f).OnComplete( ()=> DestroyItem(appleObj));
		
		Apples.Add(appleObj.transform);
		
		appleObj.GetComponent<tk2dUIItem>().OnDownUIItem += HandleItemDown;
		appleObj.GetComponent<tk2dUIItem>().OnReleaseUIItem += HandleItemUp;
		
		// About one apple in four is rotten. A rotten apple has no mark and no pony, and it costs
		// a point in any bucket.
		if (Random.value > 0.75f)
		{
			appleObj.name = "Rotten";
			appleObj.GetComponent<tk2dSprite>().SetSprite("Apple-Rotten");
			Destroy(appleObj.transform.Find("Mark").gameObject);
		}
		else
		{
			appleObj.name = "Apple";
			appleObj.GetComponent<tk2dSprite>().SetSprite("Game-Apple5");

			tk2dSpriteFromTexture mark = appleObj.transform.Find("Mark").GetComponent<tk2dSpriteFromTexture>();
			mark.texture = Resources.Load("Images/Ponies/"+PonySlots[cycleSpawn]+"/CutieMark-Thumb") as Texture;
			mark.anchor = tk2dBaseSprite.Anchor.MiddleCenter;
			mark.spriteCollectionSize.pixelsPerMeter = 1f;
			mark.ForceBuild();

			appleObj.GetComponent<PickupItem>().AssociatedPony = cycleSpawn;

			// Good apples cycle through the pony slots in order. After every four good apples, the
			// cycle restarts at a random slot.
			cycleSpawn++;
			cycled++;

			if (cycleSpawn >= PonySlots.Length)
			{
				cycleSpawn = 0;
			}

			if (cycled >= 4)
			{
				cycled = 0;
				cycleSpawn = Random.Range(0,PonySlots.Length);
			}
		}
		
		Transform Ripple = appleObj.transform.Find("Ripple");
		Ripple.localScale = Vector3.zero;
		Ripple.localRotation = Quaternion.Euler(0,0,Random.Range(0,360));
		
		Ripple.DOScale(Vector3.one * 0.75f,0.5f).SetEase(Ease.Linear);
		// The ripple grows and fades in over 0.5s, then fades out over 2s and is destroyed.
		Ripple.DOScale(Vector3.one * 1.1f, 2f).SetEase(Ease.Linear).SetDelay(0.5f).OnComplete(()=> DestroyObject(Ripple.gameObject));
		
		tk2dSprite sprite = Ripple.GetComponent<tk2dSprite>();
		sprite.color = new Color(1,1,1,0);
		DOTween.ToAlpha(()=> sprite.color, x=> sprite.color = x, 1f, 0.5f).SetEase(Ease.Linear);
		DOTween.ToAlpha(()=> sprite.color, x=> sprite.color = x, 0f, 2f).SetEase(Ease.Linear).SetDelay(0.5f);
		
		return true;
	}
	
	void HandleItemDown (tk2dUIItem clickedItem)
	{
		if (clickedItem.transform.Find("Ripple")) Destroy(clickedItem.transform.Find("Ripple").gameObject);
		
		// DragOffset keeps the apple from snapping its centre to the finger. HomePos works out to
		// the apple's own position at the moment it was grabbed.
		Vector3 clickPoint = cam.ScreenToWorldPoint(clickedItem.Touch.position);
		
		PickupItem pickup = clickedItem.GetComponent<PickupItem>();
		pickup.DragOffset = clickPoint - clickedItem.transform.position;
		pickup.HomePos = clickPoint - pickup.DragOffset;
		
		ClickedItems.Add (clickedItem);
	}
	
	void HandleItemUp (tk2dUIItem clickedItem)
	{
		ClickedItems.Remove(clickedItem);
		
		PickupItem pickup = clickedItem.GetComponent<PickupItem>();
		Vector3 newPos = cam.ScreenToWorldPoint(clickedItem.Touch.position) - pickup.DragOffset;
		newPos.z = clickedItem.transform.position.z;
		
		Vector3 Line = pickup.HomePos - newPos;
		Line.Normalize();
		
		float dragDistance = Vector2.Distance(clickedItem.GetComponent<PickupItem>().HomePos,newPos);
		
		// Line points from the release point back to HomePos, so adding 180 gives the drag
		// direction in degrees. Dragging right gives 360, which is slot 3. Dragging up gives 90,
		// which is slot 1. A direction of exactly 0 matches no branch.
		float atan = Mathf.Atan2(Line.y, Line.x) * Mathf.Rad2Deg + 180;
		// A drag shorter than 75 units counts as a drop in place, and the apple is removed without
		// scoring.
		if (Mathf.Abs(dragDistance) >= 75)
		{
			int		associatedParent = pickup.AssociatedPony;
			
			if (atan > 0 && atan <= 90	) GainItem(clickedItem.gameObject, 1, clickedItem.name != "Rotten" && associatedParent == 1 );
			else if (atan > 90 && atan <= 180 ) GainItem(clickedItem.gameObject, 0 , clickedItem.name != "Rotten" && associatedParent == 0);
			else if (atan > 180 && atan <= 270	)GainItem(clickedItem.gameObject, 2, clickedItem.name != "Rotten" && associatedParent == 2);
			else if (atan > 270 && atan <= 360) GainItem(clickedItem.gameObject, 3, clickedItem.name != "Rotten" && associatedParent == 3);

		}
		else
		{
			DestroyItem(clickedItem.gameObject);
		}
	}

	void GenerateFlyText(int slot, int added)
	{
		GameObject textObj = Instantiate(TextFly) as GameObject;
		textObj.name = "FlyText";
		textObj.transform.position = new Vector3(DropPoints[slot].position.x,DropPoints[slot].position.y,-15);
		
		Vector3 Line = textObj.transform.position - Vector3.zero;
		Line.Normalize();
		
		// The extra 90 degrees turns the text so its local up points away from the origin. That
		// way it rises outward from the bucket.
		float Angle = Mathf.Atan2 (Line.y, Line.x) * Mathf.Rad2Deg + 90;
		textObj.transform.rotation = Quaternion.Euler(0,0,Angle);

		tk2dTextMesh txt = textObj.GetComponent<tk2dTextMesh>();

		if (added > 0)
		{
			SoundManager.PlaySound("sfx42_thud_" + Random.Range(1,3),HostPony,true,true,0,1,1,true);
			SpeechBubbleUIManager.instance.PlayVO(slot,"19");
			txt.text = "+" + added;
		}
		else
		{
			SoundManager.PlaySound("sfx43_bad_apple",HostPony,true,true,0,1,0.5f,true);
			SpeechBubbleUIManager.instance.PlayVO(slot,"20");
			txt.text = added.ToString();
		}

		textObj.transform.DOLocalMove(textObj.transform.up * 50f,0.5f).SetEase(Ease.OutCubic).SetRelative(true).OnComplete(()=> DestroyObject(textObj) );
		DOTween.ToAlpha(()=> txt.color, x=> txt.color = x, 0f, 0.25f).SetEase(Ease.OutCubic).SetDelay(0.25f);
	}
	
	/// <summary>
	/// Always plays the swipe sound. A correct apple is copied into the bucket and adds a point.
	/// Any other apple is shown falling in, then takes a point away, never going below zero.
	/// </summary>
	void GainItem(GameObject item, int slot, bool gained)
	{

		SoundManager.PlaySound("sfx41_woosh_" + Random.Range(1,5),HostPony,true,true,0,1,1,true);

		if (gained)
		{
			GameObject fruit = Instantiate(AppleBasket) as GameObject;
			fruit.name = "AppleBasket";
			fruit.transform.parent = DropPoints[slot];
			fruit.transform.position = item.transform.position;
			fruit.GetComponent<tk2dSprite>().SetSprite(item.GetComponent<tk2dSprite>().GetCurrentSpriteDef().name + "-Up");
			
			float angle = 360f/applesNeeded;
			
			// Stored apples form a ring of radius 50 spaced by 360/applesNeeded. With 5 needed and
			// 2 already stored, the third lands at 144 degrees. Its scale grows 0.01 per stored
			// apple.
			float AppleAngle = angle * PlayerItems[slot];
			
			Vector3 leftOverAngle = Quaternion.Euler(0,0,AppleAngle) * Vector3.up * 50;
			
			fruit.transform.DOLocalMove(new Vector3(leftOverAngle.x,leftOverAngle.y,-201),0.5f).OnComplete(()=> GenerateFlyText(slot,1));
			fruit.transform.DOScale(Vector3.one * (0.5f + 0.01f * PlayerItems[slot]), 0.5f);
			Destroy(item);
			PlayerItems[slot]++;

			// Five correct scores in a row into the same slot play the streak line once. It can
			// play again only after a different slot scores. Penalties don't touch the streak.
			if (lasthotstreakslot != slot)
			{
				didHotStreak = false;
				hotstreak = 1;
			}
			else
			{
				hotstreak++;


				if (hotstreak >= 5 && didHotStreak == false)
				{
					didHotStreak = true;
					SpeechBubbleUIManager.instance.PlayVO(slot,"21");
				}
			}
			lasthotstreakslot = slot;

		}
		else
		{
			GameObject fruit = Instantiate(AppleBasket) as GameObject;
			fruit.name = "AppleBasket";
			fruit.transform.parent = DropPoints[slot];
			fruit.transform.position = item.transform.position;
			fruit.GetComponent<tk2dSprite>().SetSprite("Apple-Rotten");
			
			Sequence FruitSequence = DOTween.Sequence();
			
			FruitSequence.OnComplete(()=> RemoveApple(fruit,slot));
			FruitSequence.Append(fruit.transform.DOLocalMove(new Vector3(0,0,-201),0.5f));
			FruitSequence.Join(fruit.transform.DOScale(Vector3.one * 0.5f,0.5f));
			FruitSequence.Play();
			
			Destroy(item);

			PlayerItems[slot]--;

			if (PlayerItems[slot] < 0)
			{
				PlayerItems[slot] = 0;
			}
		}
		
		
	}
	
	/// <summary>
	/// Takes the first child of the bucket that isn't being tweened, lifts it 100 units and
	/// destroys it. Then it shows the -1 text.
	/// </summary>
	void RemoveApple(GameObject obj, int slot)
	{
		Destroy(obj);
		
		if (DropPoints[slot].childCount > 0)
		{
			for (int s = 0; s < DropPoints[slot].childCount; s++)
			{
				GameObject removal = DropPoints[slot].GetChild(s).gameObject;
				
				if (DOTween.IsTweening(removal.transform) == false)
				{
					removal.transform.DOLocalMove(Vector3.up * 100,0.25f).SetEase(Ease.OutQuad).SetRelative(true).OnComplete(()=> DestroyObject(removal));
					break;
				}
			}
		}
		
		GenerateFlyText(slot,-1);
	}
	
	/// <summary>
	/// Moves each held apple with its touch. Any drag past 100 units releases the apple
	/// automatically. The loop stops after changing ClickedItems, because HandleItemUp and Remove
	/// both edit the list being walked.
	/// </summary>
	void DragItems()
	{
		foreach (tk2dUIItem item in ClickedItems)
		{
			if (item == null)
			{
				ClickedItems.Remove(item);
				break;
			}
			
			PickupItem pickup = item.GetComponent<PickupItem>();
			
			Vector3 newPos = cam.ScreenToWorldPoint(item.Touch.position) - pickup.DragOffset;
			newPos.z = item.transform.position.z;
			
			item.transform.position = newPos;
			
			float dragDistance = Vector2.Distance(pickup.HomePos,newPos);
			
			if (dragDistance >= 100)
			{
				HandleItemUp(item);
				break;
			}
		}
	}
	
	/// <summary>
	/// Unsubscribes first, so an apple that is shrinking can't be grabbed or released.
	/// </summary>
	void DestroyItem(GameObject obj)
	{
		obj.GetComponent<tk2dUIItem>().OnDownUIItem -= HandleItemDown;
		obj.GetComponent<tk2dUIItem>().OnReleaseUIItem -= HandleItemUp;
		
		obj.transform.DOScale(Vector3.zero,0.25f).OnComplete(()=> DestroyObject(obj));
	}
	
	void DestroyObject(GameObject obj)
	{
		Destroy (obj);
	}
	
	/// <summary>
	/// An AI slot takes at most one apple per call: the first good apple marked for it that no
	/// player is holding. The apple scores right away, with no drag.
	/// </summary>
	protected override void ActionGameAI(int slot, GameAIData data)
	{
		for (int s = 0; s < Apples.Count; s++)
		{
			Transform apple = Apples[s];
			if (apple == null)
			{
				Apples.RemoveAt(s);
				s--;
			}
			else
			{
				tk2dUIItem item = apple.GetComponent<tk2dUIItem>();
				PickupItem pickup = apple.GetComponent<PickupItem>();
				int		associatedParent = pickup.AssociatedPony;
				if (associatedParent == slot && apple.name != "Rotten" && ClickedItems.Contains(item) == false)
				{
					GainItem(apple.gameObject,slot,apple.name != "Rotten" && associatedParent == slot);
					break;
				}
			}
		}
		
		base.ActionGameAI(slot, data);
	}

	/// <summary>
	/// Dragging and spawning happen only while the game runs and isn't paused. base.Update runs in
	/// every case.
	/// </summary>
	void Update ()
	{
		if (!gameStarted)
		{
			base.Update();
			return;
		}
		
		if (gamePaused)
		{
			base.Update();
			return;
		}
		
		DragItems();
		
		spawnTimer += Time.deltaTime;
		
		if (spawnTimer >= spawnTime)
		{
			if (SpawnApple() == true)
			{
				// The first apple waits the initial 2 seconds. After each successful spawn, the
				// next one comes 0 to 0.5 seconds later.
				spawnTime = Random.Range(0f,0.5f);
				spawnTimer = 0;
			}
		}
		
		base.Update();
	}
}
