/*
 * Builds the Season 2 landing screen around the first current player. It tints sprite groups from
 * that pony's party colours, shows its cutie mark and an optional static pose, and bobs the train
 * car. Update then keeps spawning scenery on the left and right parallax tracks at random
 * intervals. Each piece grows from nothing while tweening toward its track's "End" child, gets a
 * random colour variant chosen by its prefab name, and is destroyed when the move completes. Both
 * track roots need a child named "End", which the spawners and gizmos look up by name.
 */
using UnityEngine;
using DG.Tweening;

public class Generic_LandingUIManager_Season2 : LandingUIManager
{
	public tk2dSpriteFromTexture cutiemark;
	public Transform PonyContainer;

	/// <summary>
	/// Per-pony colour sets; Start applies only the first entry whose ponyName equals the current
	/// pony ID.
	/// </summary>
	public GenericPartyColors[] partyColors;

	public Transform TrainCar;

	/// <summary>
	/// Roots of the two scenery tracks; spawned pieces are parented here and travel toward each
	/// root's "End" child.
	/// </summary>
	public Transform ParallaxLeft;
	public Transform ParallaxRight;
	/// <summary>
	/// Pieces are coloured by prefab name, so only prefabs named BigTree, Bush, Grass, LongGrass,
	/// SmallTree, WideBush or WideTree get random variants.
	/// </summary>
	public GameObject[] ParallaxPrefabs;

	/// <summary>
	/// The first scenery spawn comes after 1 second; later gaps are random floats from 1 to 1.5
	/// seconds.
	/// </summary>
	private float ParallaxTimer = 0;
	private float ParallaxTime = 1;

	protected override void Start ()
	{
		// Party Color
		string ponyID = MainController.instance.CurrentPlayers[0];
		foreach(GenericPartyColors pcolor in partyColors)
		{
			if(pcolor.ponyName == ponyID)
			{
				foreach(PartyColors p in pcolor.partyColors)
				{
					foreach(tk2dSprite obj in p.groupObjects)
					{
						obj.color = p.groupColor;
					}
				}
				// Stops at the first matching pony; an ID with no match leaves every sprite at its
				// existing colour.
				break;
			}
		}

		// Set_Cutiemark
		cutiemark.texture = Resources.Load("Images/Ponies/"+ponyID+"/CutieMark-Thumb")as Texture;
		cutiemark.anchor = tk2dBaseSprite.Anchor.MiddleCenter;
		// With one pixel per metre the sprite's size in units equals the texture's size in pixels;
		// ForceBuild rebuilds it with these settings.
		cutiemark.spriteCollectionSize.pixelsPerMeter = 1;
		cutiemark.ForceBuild();

		// Pony static pose
		GameObject staticPonyPrefab = Resources.Load("Images/Ponies/"+ponyID+"/LandingPony") as GameObject;
		// A missing LandingPony prefab is allowed; the screen then simply has no static pose.
		if(staticPonyPrefab != null)
		{
			GameObject StaticPony = Instantiate(staticPonyPrefab) as GameObject;
			StaticPony.name = "Pony";
			StaticPony.transform.parent = PonyContainer;
			// Keeps the prefab's local x and y, forces z to -20, then shifts 225 left and 160 up.
			// For example, a prefab at (10, 5) ends up at (-215, 165, -20).
			StaticPony.transform.localPosition = new Vector3(staticPonyPrefab.transform.localPosition.x, staticPonyPrefab.transform.localPosition.y, -20) + Vector3.left*225 + Vector3.up*160;
			StaticPony.transform.localRotation = staticPonyPrefab.transform.localRotation;
			// Replaces the prefab's own scale rather than multiplying it.
			StaticPony.transform.localScale = Vector3.one*1.25f;
		}
		// Free unused assets
		Resources.UnloadUnusedAssets();

		// Train Shake
		TrainCar.localPosition = new Vector3(TrainCar.localPosition.x, -4, TrainCar.localPosition.z);
		TrainCar.DOLocalMoveY(4, 0.5f, false).SetEase(Ease.InSine).SetLoops(-1, LoopType.Yoyo);
	
		base.Start ();
	}

	private void SpawnParallaxLeft()
	{
		// One whole-number offset from 0 to 799 is added to both start and end, so the piece
		// travels parallel to the track instead of converging on End.
		Vector3 spawnOffset = Vector3.left*Random.Range(0,800);
		GameObject ParallaxPrefab = ParallaxPrefabs[Random.Range(0, ParallaxPrefabs.Length)];
		GameObject ParallaxObj = Instantiate(ParallaxPrefab) as GameObject;
		ParallaxObj.name = "Scenery";
		ParallaxObj.transform.parent = ParallaxLeft;
		ParallaxObj.transform.localPosition = Vector3.zero + spawnOffset;
		// Starting at scale zero, the piece grows to full size over 2 seconds.
		ParallaxObj.transform.localScale = Vector3.zero;

		// Custom Colors
		ColorizeObject(ParallaxPrefab.name, ParallaxObj);
		// The move waits 0.25 seconds but the scale tween starts at once, so the piece begins
		// growing in place before it travels. KillObject destroys it when the move completes, 2.25
		// seconds after spawning.
		ParallaxObj.transform.DOLocalMove(ParallaxLeft.Find("End").localPosition + spawnOffset, 2f ,false).SetEase(Ease.Linear).OnComplete(()=>{KillObject(ParallaxObj);}).SetDelay(0.25f);
		ParallaxObj.transform.DOScale(Vector3.one, 2f).SetEase(Ease.Linear);
	}

	private void SpawnParallaxRight()
	{
		// Mirror of SpawnParallaxLeft on the right track, with the offset pointing right.
		Vector3 spawnOffset = Vector3.right*Random.Range(0,800);
		GameObject ParallaxPrefab = ParallaxPrefabs[Random.Range(0, ParallaxPrefabs.Length)];
		GameObject ParallaxObj = Instantiate(ParallaxPrefab) as GameObject;
		ParallaxObj.name = "Scenery";
		ParallaxObj.transform.parent = ParallaxRight;
		ParallaxObj.transform.localPosition = Vector3.zero + spawnOffset;
		ParallaxObj.transform.localScale = Vector3.zero;
		
		// Custom Colors
		ColorizeObject(ParallaxPrefab.name, ParallaxObj);
		ParallaxObj.transform.DOLocalMove(ParallaxRight.Find("End").localPosition + spawnOffset, 2f ,false).SetEase(Ease.Linear).OnComplete(()=>{KillObject(ParallaxObj);}).SetDelay(0.25f);
		ParallaxObj.transform.DOScale(Vector3.one, 2f).SetEase(Ease.Linear);
	}

	/// <summary>
	/// For a known scenery type, picks one of four colour variants with equal chance and paints
	/// named child sprites. Any other type keeps the prefab's colours. Every listed path is a
	/// Transform.Find path relative to obj, so each prefab must contain those children.
	/// </summary>
	private void ColorizeObject(string type, GameObject obj)
	{
		switch(type)
		{
		case "BigTree":
		{
			// The int overload excludes the upper bound, so ColorID is 0, 1, 2 or 3, and the final
			// else handles 3.
			int ColorID = Random.Range(0,4);
			if(ColorID == 0)
			{
				// BigTree paints three nested layers: trunk, the leaves under it, and the lines
				// under the leaves.
				obj.transform.Find("Trunk").GetComponent<tk2dSprite>().color = GetColor(139, 127, 85);
				obj.transform.Find("Trunk/Leaves").GetComponent<tk2dSprite>().color = GetColor(71, 126, 71);
				obj.transform.Find("Trunk/Leaves/Lines").GetComponent<tk2dSprite>().color = GetColor(102, 204, 51);
			}
			else if(ColorID == 1)
			{
				obj.transform.Find("Trunk").GetComponent<tk2dSprite>().color = GetColor(224, 212, 171);
				obj.transform.Find("Trunk/Leaves").GetComponent<tk2dSprite>().color = GetColor(107, 159, 87);
				obj.transform.Find("Trunk/Leaves/Lines").GetComponent<tk2dSprite>().color = GetColor(71, 126, 70);
			}
			else if(ColorID == 2)
			{
				obj.transform.Find("Trunk").GetComponent<tk2dSprite>().color = GetColor(175, 201, 214);
				obj.transform.Find("Trunk/Leaves").GetComponent<tk2dSprite>().color = GetColor(66, 99, 201);
				obj.transform.Find("Trunk/Leaves/Lines").GetComponent<tk2dSprite>().color = GetColor(175, 201, 214);
			}
			else
			{
				obj.transform.Find("Trunk").GetComponent<tk2dSprite>().color = GetColor(127, 99, 71);
				obj.transform.Find("Trunk/Leaves").GetComponent<tk2dSprite>().color = GetColor(66, 99, 201);
				obj.transform.Find("Trunk/Leaves/Lines").GetComponent<tk2dSprite>().color = GetColor(0, 51, 102);
			}
			break;
		}
		case "Bush":
		{
			// Bush has no trunk; its leaves sit directly under the root.
			int ColorID = Random.Range(0,4);
			if(ColorID == 0)
			{
				obj.transform.Find("Leaves").GetComponent<tk2dSprite>().color = GetColor(41, 89, 69);
				obj.transform.Find("Leaves/Lines").GetComponent<tk2dSprite>().color = GetColor(143, 196, 154);
			}
			else if(ColorID == 1)
			{
				obj.transform.Find("Leaves").GetComponent<tk2dSprite>().color = GetColor(102, 102, 204);
				obj.transform.Find("Leaves/Lines").GetComponent<tk2dSprite>().color = GetColor(73, 0, 204);
			}
			else if(ColorID == 2)
			{
				obj.transform.Find("Leaves").GetComponent<tk2dSprite>().color = GetColor(6, 136, 149);
				obj.transform.Find("Leaves/Lines").GetComponent<tk2dSprite>().color = GetColor(143, 208, 199);
			}
			else
			{
				obj.transform.Find("Leaves").GetComponent<tk2dSprite>().color = GetColor(0, 153, 102);
				obj.transform.Find("Leaves/Lines").GetComponent<tk2dSprite>().color = GetColor(0, 83, 3);
			}
			break;
		}
		case "Grass":
		{
			// Grass tints only the Blades sprite; LongGrass below also tints the Dots nested under
			// Blades.
			int ColorID = Random.Range(0,4);
			if(ColorID == 0)
			{
				obj.transform.Find("Blades").GetComponent<tk2dSprite>().color = GetColor(81, 119, 83);
			}
			else if(ColorID == 1)
			{
				obj.transform.Find("Blades").GetComponent<tk2dSprite>().color = GetColor(51, 102, 153);
			}
			else if(ColorID == 2)
			{
				obj.transform.Find("Blades").GetComponent<tk2dSprite>().color = GetColor(102, 102, 51);
			}
			else
			{
				obj.transform.Find("Blades").GetComponent<tk2dSprite>().color = GetColor(81, 75, 175);
			}
			break;
		}
		case "LongGrass":
		{
			int ColorID = Random.Range(0,4);
			if(ColorID == 0)
			{
				obj.transform.Find("Blades").GetComponent<tk2dSprite>().color = GetColor(23, 74, 98);
				obj.transform.Find("Blades/Dots").GetComponent<tk2dSprite>().color = GetColor(208, 231, 210);
			}
			else if(ColorID == 1)
			{
				obj.transform.Find("Blades").GetComponent<tk2dSprite>().color = GetColor(0, 102, 51);
				obj.transform.Find("Blades/Dots").GetComponent<tk2dSprite>().color = GetColor(255, 255, 255);
			}
			else if(ColorID == 2)
			{
				obj.transform.Find("Blades").GetComponent<tk2dSprite>().color = GetColor(0, 51, 0);
				obj.transform.Find("Blades/Dots").GetComponent<tk2dSprite>().color = GetColor(255, 102, 204);
			}
			else
			{
				obj.transform.Find("Blades").GetComponent<tk2dSprite>().color = GetColor(51, 51, 0);
				obj.transform.Find("Blades/Dots").GetComponent<tk2dSprite>().color = GetColor(255, 255, 0);
			}
			break;
		}
		case "SmallTree":
		{
			// SmallTree leaves its trunk at the prefab colour and tints only the leaves and lines.
			int ColorID = Random.Range(0,4);
			if(ColorID == 0)
			{
				obj.transform.Find("Trunk/Leaves").GetComponent<tk2dSprite>().color = GetColor(127, 136, 174);
				obj.transform.Find("Trunk/Leaves/Lines").GetComponent<tk2dSprite>().color = GetColor(107, 120, 150);
			}
			else if(ColorID == 1)
			{
				obj.transform.Find("Trunk/Leaves").GetComponent<tk2dSprite>().color = GetColor(51, 154, 130);
				obj.transform.Find("Trunk/Leaves/Lines").GetComponent<tk2dSprite>().color = GetColor(0, 102, 102);
			}
			else if(ColorID == 2)
			{
				obj.transform.Find("Trunk/Leaves").GetComponent<tk2dSprite>().color = GetColor(102, 102, 204);
				obj.transform.Find("Trunk/Leaves/Lines").GetComponent<tk2dSprite>().color = GetColor(102, 0, 204);
			}
			else
			{
				obj.transform.Find("Trunk/Leaves").GetComponent<tk2dSprite>().color = GetColor(102, 190, 227);
				obj.transform.Find("Trunk/Leaves/Lines").GetComponent<tk2dSprite>().color = GetColor(102, 149, 181);
			}
			break;
		}
		case "WideBush":
		{
			// WideBush is the only type with flower layers, so each of its variants sets four
			// sprites.
			int ColorID = Random.Range(0,4);
			if(ColorID == 0)
			{
				obj.transform.Find("Leaves").GetComponent<tk2dSprite>().color = GetColor(73, 128, 83);
				obj.transform.Find("Leaves/Lines").GetComponent<tk2dSprite>().color = GetColor(116, 201, 130);
				obj.transform.Find("Leaves/OuterFlower").GetComponent<tk2dSprite>().color = GetColor(255, 255, 255);
				obj.transform.Find("Leaves/InnerFlower").GetComponent<tk2dSprite>().color = GetColor(255, 0, 255);
			}
			else if(ColorID == 1)
			{
				obj.transform.Find("Leaves").GetComponent<tk2dSprite>().color = GetColor(51, 51, 153);
				obj.transform.Find("Leaves/Lines").GetComponent<tk2dSprite>().color = GetColor(51, 0, 102);
				obj.transform.Find("Leaves/OuterFlower").GetComponent<tk2dSprite>().color = GetColor(51, 102, 255);
				obj.transform.Find("Leaves/InnerFlower").GetComponent<tk2dSprite>().color = GetColor(255, 255, 255);
			}
			else if(ColorID == 2)
			{
				obj.transform.Find("Leaves").GetComponent<tk2dSprite>().color = GetColor(0, 153, 102);
				obj.transform.Find("Leaves/Lines").GetComponent<tk2dSprite>().color = GetColor(0, 102, 51);
				obj.transform.Find("Leaves/OuterFlower").GetComponent<tk2dSprite>().color = GetColor(102, 51, 204);
				obj.transform.Find("Leaves/InnerFlower").GetComponent<tk2dSprite>().color = GetColor(102, 0, 102);
			}
			else
			{
				obj.transform.Find("Leaves").GetComponent<tk2dSprite>().color = GetColor(0, 153, 153);
				obj.transform.Find("Leaves/Lines").GetComponent<tk2dSprite>().color = GetColor(0, 204, 204);
				obj.transform.Find("Leaves/OuterFlower").GetComponent<tk2dSprite>().color = GetColor(255, 204, 51);
				obj.transform.Find("Leaves/InnerFlower").GetComponent<tk2dSprite>().color = GetColor(255, 102, 0);
			}
			break;
		}
		case "WideTree":
		{
			// WideTree has no Lines child; only the trunk and leaves are tinted.
			int ColorID = Random.Range(0,4);
			if(ColorID == 0)
			{
				obj.transform.Find("Trunk").GetComponent<tk2dSprite>().color = GetColor(175, 201, 214);
				obj.transform.Find("Trunk/Leaves").GetComponent<tk2dSprite>().color = GetColor(78, 107, 132);
			}
			else if(ColorID == 1)
			{
				obj.transform.Find("Trunk").GetComponent<tk2dSprite>().color = GetColor(77, 53, 16);
				obj.transform.Find("Trunk/Leaves").GetComponent<tk2dSprite>().color = GetColor(85, 102, 0);
			}
			else if(ColorID == 2)
			{
				obj.transform.Find("Trunk").GetComponent<tk2dSprite>().color = GetColor(225, 215, 193);
				obj.transform.Find("Trunk/Leaves").GetComponent<tk2dSprite>().color = GetColor(102, 51, 153);
			}
			else
			{
				obj.transform.Find("Trunk").GetComponent<tk2dSprite>().color = GetColor(96, 93, 100);
				obj.transform.Find("Trunk/Leaves").GetComponent<tk2dSprite>().color = GetColor(102, 153, 153);
			}
			break;
		}
		}
	}

	private Color GetColor(float r, float g, float b)
	{
		// Example: GetColor(102, 204, 51) gives (0.4, 0.8, 0.2, 1).
		return new Color(r/255, g/255, b/255, 1);
	}

	private void KillObject(GameObject obj)
	{
		// Serves as the OnComplete callback of each scenery move tween.
		Destroy(obj);
	}

	protected override void Update ()
	{
		ParallaxTimer += Time.deltaTime;
		if(ParallaxTimer >= ParallaxTime)
		{
			// Resetting to zero rather than subtracting the interval discards any time past the
			// threshold.
			ParallaxTimer = 0;
			ParallaxTime = Random.Range(1f,1.5f);
			// Half the time both tracks spawn. Otherwise a second, fresh Random.value splits the
			// rest evenly, so left-only and right-only each happen a quarter of the time.
			if(Random.value >= 0.5f)
			{
				SpawnParallaxLeft();
				SpawnParallaxRight();
			}
			else if(Random.value >= 0.5f)
			{
				SpawnParallaxLeft();
			}
			else
			{
				SpawnParallaxRight();
			}
		}
		base.Update ();
	}

	// Debug
	private void OnDrawGizmos()
	{
		// Editor aid that draws each track from its root to its End child.
		Gizmos.color = Color.white;
		Gizmos.DrawLine(ParallaxLeft.position, ParallaxLeft.Find("End").position);
		Gizmos.DrawLine(ParallaxRight.position, ParallaxRight.Find("End").position);
	}
}
