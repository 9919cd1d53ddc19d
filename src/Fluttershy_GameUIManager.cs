using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;

/// <summary>
/// Bunny feeding mini-game: bunnies cross the screen and each seat flicks food from its bucket at
/// them. A bunny that eats a seat's food scores 1 for that seat, the angel bunny 5; when the time
/// runs out the seat with the most points wins.
/// </summary>
public class Fluttershy_GameUIManager : GameUIManager {

	public	GameObject				BunnyPrefab;
	public	GameObject				FoodPrefab;
	public	Fluttershy_Bucket[]		Buckets;
	public	GameObject				TextFly;

	/// <summary>
	/// The one angel bunny on screen, claimed by the bunny itself and cleared when it leaves.
	/// </summary>
	[HideInInspector]
	public	GameObject				Angel;

	List<tk2dUIItem>				ClickedItems = new List<tk2dUIItem>();
	List<Fluttershy_Bunny>			Bunnies = new List<Fluttershy_Bunny>();
	List<Fluttershy_Food>			ThrownFood = new List<Fluttershy_Food>();
	Dictionary<Rigidbody2D, Vector2>	StoredVelocities;

	/// <summary>
	/// The food resting in each seat's bucket, ready to throw; null while the bucket refills.
	/// </summary>
	private Fluttershy_Food[]		ReadyFood = new Fluttershy_Food[4];
	private int[]					PlayerItems = new int[4];

	private	float			spawnTimer;
	private	float			spawnTime			= 1f;
	private float			ThrowSpeed			= 1500f;
	private float			ThrowDistance		= 150f;
	private float			MissDistance		= 75f;
	private float			RefillTime			= 0.5f;

	static Fluttershy_GameUIManager _instance;
	public static Fluttershy_GameUIManager instance { get { return _instance; } }

	protected override void Awake()
	{
		_instance = this;

		base.Awake();
	}

	protected override void Start ()
	{
		SetupBuckets();

		AIActionSpeedMin = 1f;
		AIActionSpeedMax = 2.5f;

		base.Start();
	}

	void SetupBuckets()
	{
		foreach (Fluttershy_Bucket bucket in Buckets)
		{
			bucket.HomePos = bucket.transform.position;
			bucket.FoodType = "Food" + Random.Range(1,5);

			// Pushed 500 units outward from the world origin; EnableBuckets slides it back to
			// HomePos.
			Vector3 vec = bucket.transform.position - Vector3.zero;
			vec.Normalize();

			bucket.transform.position += vec * 500;
		}
	}

	void EnableBuckets()
	{
		foreach (Fluttershy_Bucket bucket in Buckets)
		{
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

		foreach (Fluttershy_Bucket bucket in Buckets)
		{
			SpawnFood(bucket, 0f);
		}
		SpawnBunny();

		base.StartGame();
	}

	protected override void EndGame()
	{
		if (!gameStarted)
		{
			return;
		}

		base.EndGame();

		SoundManager.Instance.StartCoroutine(SoundManager.Instance.xFadeMusic(MainController.instance.GetCurrentSceneMusic("GameEnding"),false,-1));

		foreach (Fluttershy_Food food in ReadyFood)
		{
			if (food != null)
			{
				DisableFood(food.GetComponent<tk2dUIItem>());
			}
		}
		ClickedItems.Clear();

		int Winner = 0;
		int mostItems = 0;
		// Strict greater-than keeps the lowest slot on a tie, and slot 0 when every score is zero.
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
				// Bars are scaled against the winner's points, so the winner's bar reaches EndPos.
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

		// A timer only: waits until every bar has animated, plus 3 seconds, then calls GoToEnding.
		DOTween.To(()=> TweenFloat, x=> TweenFloat = x, 0, totalTime + 3f).OnComplete( ()=> GoToEnding(Winner));
	}

	/// <summary>
	/// Called by a bunny that ate food thrown from the given seat: 1 point, or 5 for the angel.
	/// </summary>
	public void GainPoint(int slot, int points)
	{
		// Food still in the air when the time runs out no longer scores.
		if (!gameStarted)
		{
			return;
		}

		PlayerItems[slot] += points;

		SpeechBubbleUIManager.instance.PlayVO(slot, points > 1 ? "21" : "19");
		GenerateFlyText(slot, points);
	}

	void GenerateFlyText(int slot, int added)
	{
		GameObject textObj = Instantiate(TextFly) as GameObject;
		textObj.name = "FlyText";
		textObj.transform.position = new Vector3(Buckets[slot].transform.position.x,Buckets[slot].transform.position.y,-15);

		Vector3 Line = textObj.transform.position - Vector3.zero;
		Line.Normalize();

		float Angle = Mathf.Atan2 (Line.y, Line.x) * Mathf.Rad2Deg + 90;
		textObj.transform.rotation = Quaternion.Euler(0,0,Angle);

		tk2dTextMesh txt = textObj.GetComponent<tk2dTextMesh>();
		txt.text = "+" + added;

		textObj.transform.DOLocalMove(textObj.transform.up * 50f,0.5f).SetEase(Ease.OutCubic).SetRelative(true).OnComplete(()=> Destroy(textObj) );
		DOTween.ToAlpha(()=> txt.color, x=> txt.color = x, 0f, 0.25f).SetEase(Ease.OutCubic).SetDelay(0.25f);
	}

	/// <summary>
	/// The visible area in world units: bottom-left and top-right corners.
	/// </summary>
	void GetView(out Vector3 min, out Vector3 max)
	{
		min = cam.ScreenToWorldPoint(Vector3.zero);
		max = cam.ScreenToWorldPoint(new Vector3(Screen.width, Screen.height, 0f));
	}

	void SpawnBunny()
	{
		Vector3[] Directions = new Vector3[] { Vector3.left, Vector3.right, Vector3.up, Vector3.down };
		Vector3 Direction = Directions[Random.Range(0,Directions.Length)];

		Vector3 min, max;
		GetView(out min, out max);
		Vector3 center = (min + max) * 0.5f;
		Vector3 half = (max - min) * 0.5f;

		// Starts 200 units past the edge it walks away from, on a lane in the middle half of the
		// screen, clear of the buckets in the corners.
		Vector3 Position = new Vector3(center.x + Random.Range(-0.5f,0.5f) * half.x, center.y + Random.Range(-0.5f,0.5f) * half.y, BunnyPrefab.transform.position.z);
		if (Direction.x != 0)
		{
			Position.x = center.x - Direction.x * (half.x + 200f);
		}
		else
		{
			Position.y = center.y - Direction.y * (half.y + 200f);
		}

		GameObject bunnyObj = Instantiate(BunnyPrefab) as GameObject;
		bunnyObj.name = "Bunny";
		bunnyObj.transform.position = Position;

		Fluttershy_Bunny bunny = bunnyObj.GetComponent<Fluttershy_Bunny>();
		bunny.Direction = Direction;
		Bunnies.Add(bunny);
	}

	/// <summary>
	/// Puts a new food in the bucket; it pops in after the delay and only then can be thrown.
	/// </summary>
	void SpawnFood(Fluttershy_Bucket bucket, float delay)
	{
		GameObject foodObj = Instantiate(FoodPrefab) as GameObject;
		foodObj.name = "Food";
		foodObj.transform.parent = bucket.transform;
		foodObj.transform.localPosition = new Vector3(0,0,-1f);
		foodObj.transform.localScale = Vector3.zero;
		foodObj.GetComponent<tk2dSprite>().SetSprite(bucket.FoodType);
		Fluttershy_Food food = foodObj.GetComponent<Fluttershy_Food>();
		// Held in place until thrown.
		food.rigidbody2D.isKinematic = true;
		food.Slot = bucket.Slot;
		food.Thrown = false;
		food.StartPos = foodObj.transform.position;
		food.StoredPositions = new List<Vector3>();

		foodObj.transform.DOScale(FoodPrefab.transform.localScale,0.25f).SetEase(Ease.OutBack).SetDelay(delay).OnComplete(()=> LoadFood(food));
	}

	void LoadFood(Fluttershy_Food food)
	{
		if (food == null || !gameStarted)
		{
			return;
		}

		ReadyFood[food.Slot] = food;

		// Computer seats throw from ActionGameAI only, so their food takes no touches.
		if (!AISlots[food.Slot].Enabled)
		{
			EnableFood(food.GetComponent<tk2dUIItem>());
		}
	}

	void EnableFood(tk2dUIItem item)
	{
		item.OnDownUIItem += HandleItemDown;
		item.OnReleaseUIItem += HandleItemUp;
	}

	void DisableFood(tk2dUIItem item)
	{
		item.OnDownUIItem -= HandleItemDown;
		item.OnReleaseUIItem -= HandleItemUp;
	}

	void HandleItemDown (tk2dUIItem clickedItem)
	{
		// Stops a return to the bucket that may still be running.
		clickedItem.transform.DOKill();

		Fluttershy_Food food = clickedItem.GetComponent<Fluttershy_Food>();
		food.StoredPositions = new List<Vector3>();
		food.StoredPositions.Add(clickedItem.transform.position);

		ClickedItems.Add(clickedItem);
	}

	void HandleItemUp (tk2dUIItem clickedItem)
	{
		// DragItems may already have thrown it before the finger lifted.
		if (!ClickedItems.Contains(clickedItem))
		{
			return;
		}
		ClickedItems.Remove(clickedItem);

		Fluttershy_Food food = clickedItem.GetComponent<Fluttershy_Food>();
		MoveToTouch(clickedItem, food);

		// The flick runs from the oldest kept position to the newest, so only the last few
		// frames of the drag decide the direction.
		Vector2 flick = food.StoredPositions[food.StoredPositions.Count - 1] - food.StoredPositions[0];
		float dragDistance = Vector2.Distance(food.StartPos, clickedItem.transform.position);

		if (dragDistance >= MissDistance && flick.magnitude > 0f)
		{
			ThrowFood(food, flick);
		}
		else
		{
			clickedItem.transform.DOMove(food.StartPos, 0.25f).SetEase(Ease.OutCubic);
		}
	}

	/// <summary>
	/// Moves the food under the finger and keeps its last five positions.
	/// </summary>
	void MoveToTouch(tk2dUIItem item, Fluttershy_Food food)
	{
		Vector3 newPos = cam.ScreenToWorldPoint(item.Touch.position);
		newPos.z = item.transform.position.z;
		item.transform.position = newPos;

		food.StoredPositions.Add(newPos);
		if (food.StoredPositions.Count > 5)
		{
			food.StoredPositions.RemoveAt(0);
		}
	}

	void DragItems()
	{
		foreach (tk2dUIItem item in ClickedItems)
		{
			if (item == null)
			{
				// Removing ends the foreach, so one null is cleared per frame.
				ClickedItems.Remove(item);
				break;
			}

			Fluttershy_Food food = item.GetComponent<Fluttershy_Food>();
			MoveToTouch(item, food);

			// Dragging ThrowDistance away from the bucket lets go on its own, so food cannot be
			// carried onto a bunny. The loop breaks because HandleItemUp changes ClickedItems.
			if (Vector2.Distance(food.StartPos, item.transform.position) >= ThrowDistance)
			{
				HandleItemUp(item);
				break;
			}
		}
	}

	void ThrowFood(Fluttershy_Food food, Vector2 direction)
	{
		DisableFood(food.GetComponent<tk2dUIItem>());
		ReadyFood[food.Slot] = null;

		food.Thrown = true;
		food.transform.parent = null;
		food.rigidbody2D.isKinematic = false;
		food.rigidbody2D.velocity = direction.normalized * ThrowSpeed;
		ThrownFood.Add(food);

		SoundManager.PlaySound("sfx41_woosh_" + Random.Range(1,5),HostPony,true,true,0,1,1,true);

		SpawnFood(Buckets[food.Slot], RefillTime);
	}

	protected override void ActionGameAI(int slot, GameAIData data)
	{
		Fluttershy_Food food = ReadyFood[slot];
		if (food == null)
		{
			base.ActionGameAI(slot, data);
			return;
		}

		Vector3 min, max;
		GetView(out min, out max);

		// Aims at the nearest bunny in view, leading it by the time the food needs to reach it.
		Vector2 target = Vector2.zero;
		float nearest = Mathf.Infinity;
		for (int s = 0; s < Bunnies.Count; s++)
		{
			Fluttershy_Bunny bunny = Bunnies[s];
			if (bunny == null)
			{
				Bunnies.RemoveAt(s);
				s--;
				continue;
			}

			Vector3 pos = bunny.transform.position;
			if (pos.x < min.x || pos.x > max.x || pos.y < min.y || pos.y > max.y)
			{
				continue;
			}

			float distance = Vector2.Distance(food.transform.position, pos);
			if (distance < nearest)
			{
				nearest = distance;
				target = (Vector2)pos + bunny.rigidbody2D.velocity * (distance / ThrowSpeed);
			}
		}

		if (nearest < Mathf.Infinity)
		{
			ThrowFood(food, target - (Vector2)food.transform.position);
		}

		base.ActionGameAI(slot, data);
	}

	public override void PauseGame()
	{
		HoldPhysics();
		base.PauseGame();
	}

	public override void ResumeGame()
	{
		ReleasePhysics();
		base.ResumeGame();
	}

	/// <summary>
	/// Stops the bunnies and the food in the air while the menu is open: a kinematic body ignores
	/// the push a bunny gives itself every frame, so it stays put.
	/// </summary>
	void HoldPhysics()
	{
		if (!gameStarted || StoredVelocities != null)
		{
			return;
		}

		StoredVelocities = new Dictionary<Rigidbody2D, Vector2>();
		List<Rigidbody2D> bodies = new List<Rigidbody2D>();
		foreach (Fluttershy_Bunny bunny in Bunnies)
		{
			if (bunny != null) bodies.Add(bunny.rigidbody2D);
		}
		foreach (Fluttershy_Food food in ThrownFood)
		{
			// Eaten food rides on its bunny and has lost its body; only food still in the air counts.
			if (food != null && food.transform.parent == null) bodies.Add(food.rigidbody2D);
		}

		foreach (Rigidbody2D body in bodies)
		{
			StoredVelocities[body] = body.velocity;
			body.velocity = Vector2.zero;
			body.isKinematic = true;
		}
	}

	void ReleasePhysics()
	{
		if (StoredVelocities == null)
		{
			return;
		}

		foreach (KeyValuePair<Rigidbody2D, Vector2> K in StoredVelocities)
		{
			if (K.Key != null)
			{
				K.Key.isKinematic = false;
				K.Key.velocity = K.Value;
			}
		}

		StoredVelocities = null;
	}

	protected override void Update ()
	{
		if (!gameStarted || gamePaused)
		{
			base.Update();
			return;
		}

		DragItems();

		spawnTimer += Time.deltaTime;
		if (spawnTimer >= spawnTime)
		{
			// A new bunny every 0.75 to 1.5 seconds.
			SpawnBunny();
			spawnTime = Random.Range(0.75f,1.5f);
			spawnTimer = 0;
		}

		base.Update();
	}
}
