/*
 * Runs a setup screen where player icons are dragged onto corner slots before a match starts.
 * Touch-down on an icon puts it in ClickedItems, Update moves those icons each frame, and an icon
 * within 300 units of an empty corner snaps into it; clicking a filled corner sends its icon back
 * to the center. After each attach or detach CheckPlay swaps between the join text and the play
 * button and moves the highlights. Pressing play fills each empty slot with a random unplaced
 * player marked as AI, animates the screen away, and one second later destroys the icons and
 * passes the slots to GameUIManager.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;

public class GameSetupUIManager : MonoBehaviour {

	public Transform CenterAnchor;	
	public Transform[] EmptyCircles;
	public tk2dSlicedSprite Fade;

	public tk2dUIItem[] Items;
	public CutieCorner[] Corners;
	public Transform JoinText;
	public tk2dUIItem PlayButton;

	/// <summary>
	/// Icons currently held by a touch and not attached; entries leave on release or when DragItems
	/// attaches them.
	/// </summary>
	List<tk2dUIItem> ClickedItems = new List<tk2dUIItem>();
	
	static GameSetupUIManager _instance;

	public Camera cam;

	public static GameSetupUIManager instance {
		get {
			return _instance;
		}
	}

	void Awake () {
		// Static access point set on Awake, so the most recently awakened instance is the one
		// returned.
		_instance = this;
	}

	// Use this for initialization
	void Start () {
		for(int i = 0; i < Items.Length; i++)
		{
			// Icons are matched to players by index, so CurrentPlayers needs at least as many
			// entries as Items.
			Items[i].GetComponent<SetupIcon>().GenerateIcon(MainController.instance.CurrentPlayers[i]);
		}
		AddHighlights();

		SaveManager.SetLocalizedString("data", "gamesetup_01", JoinText.GetComponent<tk2dTextMesh>());
		TutorialManager.instance.CallTutorial("spike_26", true, false, false);
	}

	void AddHighlights()
	{
		foreach(CutieCorner corner in Corners)
		{
			HighlightManager.instance.AddHighlight(corner.gameObject, 2f, Vector2.zero, corner.gameObject.layer);
		}
	}

	void RemoveHighlights()
	{
		foreach(CutieCorner corner in Corners)
		{
			HighlightManager.instance.RemoveHighlight(corner.gameObject);
		}
	}
	
	void OnEnable()
	{
		// Each subscription here is undone in OnDisable, so re-enabling the object does not add
		// the handlers twice.
		PlayButton.OnClickUIItem += HandlePlayClick;
		PlayButton.OnDownUIItem += HandlePlayDown;
		PlayButton.OnUpUIItem += HandlePlayUp;
		foreach(tk2dUIItem icon in Items)
		{
			icon.OnDownUIItem += HandleOnDownUIItem;
			icon.OnReleaseUIItem += HandleOnReleaseUIItem;
		}
	}

	void OnDisable()
	{
		PlayButton.OnClickUIItem -= HandlePlayClick;
		PlayButton.OnDownUIItem -= HandlePlayDown;
		PlayButton.OnUpUIItem -= HandlePlayUp;
		foreach(tk2dUIItem icon in Items)
		{
			icon.OnDownUIItem -= HandleOnDownUIItem;
			icon.OnReleaseUIItem -= HandleOnReleaseUIItem;
		}
	}

	void HandlePlayDown (tk2dUIItem clickedItem)
	{
		// Killing the running tween first keeps a press and a quick release from fighting over
		// scale; press shrinks to 0.9 in 0.1s, release springs back with an OutBack overshoot.
		clickedItem.transform.DOKill();
		clickedItem.transform.DOScale(Vector3.one * 0.9f, 0.1f);
	}

	void HandlePlayUp (tk2dUIItem clickedItem)
	{
		clickedItem.transform.DOKill();
		clickedItem.transform.DOScale(Vector3.one, 0.25f).SetEase(Ease.OutBack, 10f);
	}

	void HandlePlayClick (tk2dUIItem clickedItem)
	{
		SoundManager.PlaySound("sfx9_general_tap");

		// A copy, so taking players out below leaves MainController's list untouched; removing
		// every placed name leaves only unplaced players for the random picks.
		List<string> AvailablePonies = new List<string>(MainController.instance.CurrentPlayers);

		bool[] AISlots = new bool[4];
		string[] Slots = new string[4];
		for(int i = 0; i < Corners.Length; i++)
		{
			Slots[i] = Corners[i].Pony;
			AvailablePonies.Remove(Slots[i]);
		}
		
		// Example: corners hold A, empty, C, empty with players A, B, C, D; slots 1 and 3 get B
		// and D in random order and both are flagged AI.
		for(int i = 0; i < Slots.Length; i++)
		{
			if(string.IsNullOrEmpty(Slots[i]))
			{
				int r = Random.Range(0,AvailablePonies.Count);
				Slots[i] = AvailablePonies[r];
				AISlots[i] = true;
				AvailablePonies.RemoveAt(r);
				foreach(tk2dUIItem icon in Items)
				{
					SetupIcon sp = icon.GetComponent<SetupIcon>();
					if(sp.Pony == Slots[i])
					{
						// ai=true skips the pop sound; the corner click handler this subscribes is
						// taken off again in the loop below.
						AttachCorner(Corners[i], icon, true);
						break;
					}
				}
			}
		}

		print(Slots[0] + " / AI: " + AISlots[0]);
		print(Slots[1] + " / AI: " + AISlots[1]);
		print(Slots[2] + " / AI: " + AISlots[2]);
		print(Slots[3] + " / AI: " + AISlots[3]);

		// Disabling the collider stops a second play press while the button shrinks away.
		PlayButton.collider.enabled = false;
		PlayButton.transform.DOKill();
		PlayButton.transform.DOScale(Vector3.zero, 0.25f).SetEase(Ease.InBack).OnComplete(()=>{DisableObject(PlayButton.gameObject);});
		HighlightManager.instance.RemoveHighlight(PlayButton.gameObject);
		foreach(CutieCorner icon in Corners)
		{
			icon.collider.enabled = false;
			icon.GetComponent<tk2dUIItem>().OnClickUIItem -= HandleCornerClick;
		}
		foreach(Transform circle in EmptyCircles)
		{
			circle.DOScale(Vector3.zero, 0.25f).SetEase(Ease.InBack);
		}
		// Zero duration with a one-second delay, so the fade's alpha drops to 0 at once after one
		// second, when PlayGame also continues.
		DOTween.ToAlpha(()=>Fade.color,x=>Fade.color = x,0f,0f).SetEase(Ease.OutQuad).SetDelay(1f);

		StartCoroutine(PlayGame(Slots, AISlots));
	}

	void Cleanup()
	{
		foreach(tk2dUIItem icon in Items)
		{
			Destroy(icon.gameObject);
		}
	}

	IEnumerator PlayGame(string[] Slots, bool[] AISlots)
	{
		yield return new WaitForSeconds(1f);

		// If no GameUIManager exists the icons are still destroyed but no game is started.
		Cleanup();
		if(GameUIManager.instance != null)
		{
			GameUIManager.instance.PlayGame(Slots, AISlots);
		}
	}

	void HandleOnDownUIItem (tk2dUIItem clickedItem)
	{
		SoundManager.PlaySound("sfx3_help_exit");
		SetupIcon sp = clickedItem.GetComponent<SetupIcon>();
		// Attached icons are not grabbed; DragOffset stores where the touch sits on the icon so
		// dragging does not make it jump to the touch point.
		if(!sp.isAttached)
		{
			Vector3 mPoint = cam.ScreenToWorldPoint(clickedItem.Touch.position);
			sp.DragOffset = mPoint - clickedItem.transform.position;
			sp.isGrabbed = true;
			ClickedItems.Add(clickedItem);
		}
		foreach(CutieCorner corner in Corners)
		{
			if(string.IsNullOrEmpty(corner.Pony))
			{
				// Scale is reset to 1 before the endless yoyo so each press starts the pulse
				// between 1 and 1.1 from the same size.
				corner.transform.DOKill();
				corner.transform.localScale = Vector3.one;
				corner.transform.DOScale(Vector3.one * 1.1f, 0.5f).SetLoops(-1, LoopType.Yoyo).SetEase(Ease.OutCubic);
			}
		}
	}

	void HandleOnReleaseUIItem (tk2dUIItem clickedItem)
	{
		SetupIcon sp = clickedItem.GetComponent<SetupIcon>();
		ClickedItems.Remove(clickedItem);
		sp.isGrabbed = false;
		if(!sp.isAttached)
			SoundManager.PlaySound("sfx3_help_exit");
		foreach(CutieCorner corner in Corners)
		{
			// Every corner stops pulsing on release, including ones filled during the drag.
			corner.transform.DOKill();
			corner.transform.DOScale(Vector3.one, 0.25f).SetEase(Ease.OutCubic);
		}
	}

	void AttachItem(tk2dUIItem clickedItem, CutieCorner corner, bool ai)
	{
		if(!ai)
			SoundManager.PlaySound("sfx12_icon_pop", true, true, 0, 1, 0.25f);
		SetupIcon sp = clickedItem.GetComponent<SetupIcon>();
		sp.isAttached = true;
		ClickedItems.Remove(clickedItem);
		// Setting parent through the property keeps the world position, so the icon slides from
		// where it was dropped to (-150,-150) in the corner's space; z is set to -5 at once so
		// only x and y animate.
		clickedItem.transform.parent = corner.transform;
		clickedItem.transform.localPosition = new Vector3(clickedItem.transform.localPosition.x, clickedItem.transform.localPosition.y, -5);
		clickedItem.transform.DOLocalMove(new Vector3(-150, -150, -5), 0.5f).SetEase(Ease.InCubic);
	}

	void DetachItem(tk2dUIItem clickedItem, CutieCorner corner)
	{
		SoundManager.PlaySound("sfx5_invites_no", true, true, 0, 1, 0.25f);
		SetupIcon sp = clickedItem.GetComponent<SetupIcon>();
		sp.isAttached = false;
		// The icon keeps its world position under CenterAnchor; only scale is reset.
		clickedItem.transform.parent = CenterAnchor;
		clickedItem.transform.localScale = Vector3.one;
	}

	void DragItems()
	{
		foreach(tk2dUIItem icon in ClickedItems)
		{
			// A destroyed icon is removed and the loop left at once, since changing the list would
			// break the enumeration; other icons wait for the next frame.
			if(icon == null)
			{
				ClickedItems.Remove(icon);
				break;
			}
			SetupIcon sp = icon.GetComponent<SetupIcon>();
			Vector3 mPoint = cam.ScreenToWorldPoint(icon.Touch.position);

			float dist;
			Vector3 pos = mPoint - sp.DragOffset;

			pos.z = icon.transform.position.z;
			icon.transform.position = pos;

			foreach(CutieCorner corner in Corners)
			{
				// Distance ignores z. Example: corner at (0,0) and icon at (200,200) gives about
				// 283, under 300, so it attaches.
				dist = Vector2.Distance(corner.transform.position, icon.transform.position);
				if(dist<300f && string.IsNullOrEmpty(corner.Pony))
				{
					AttachCorner(corner, icon, false);
					// AttachCorner removes this icon from ClickedItems, so the loop must end here
					// rather than continue over a changed list.
					return;
				}
			}
		}
	}



	void DetachCorner(CutieCorner c, tk2dUIItem item)
	{
		c.RemoveMark();
		c.AnimateOut();
		DetachItem(item, c);
		CheckPlay();
	}

	void AttachCorner(CutieCorner c, tk2dUIItem item, bool ai)
	{
		SetupIcon sp = item.GetComponent<SetupIcon>();
		c.GenerateMark(sp.Pony);
		c.AnimateIn();
		AttachItem(item, c, ai);
		CheckPlay();
		TutorialManager.instance.CallTutorial("spike_27", true, false, false);
		// Lets a click on the filled corner detach it; HandleCornerClick unsubscribes first, so
		// each attach adds one subscription.
		c.GetComponent<tk2dUIItem>().OnClickUIItem += HandleCornerClick;

	}

	void HandleCornerClick (tk2dUIItem clickedItem)
	{
		clickedItem.OnClickUIItem -= HandleCornerClick;
		// Every child named Pony1 to Pony4 found under the corner is detached, not just the first.
		if(clickedItem.transform.Find("Pony1"))
		{
			DetachCorner(clickedItem.GetComponent<CutieCorner>(), clickedItem.transform.Find("Pony1").GetComponent<tk2dUIItem>());
		}
		if(clickedItem.transform.Find("Pony2"))
		{
			DetachCorner(clickedItem.GetComponent<CutieCorner>(), clickedItem.transform.Find("Pony2").GetComponent<tk2dUIItem>());
		}
		if(clickedItem.transform.Find("Pony3"))
		{
			DetachCorner(clickedItem.GetComponent<CutieCorner>(), clickedItem.transform.Find("Pony3").GetComponent<tk2dUIItem>());
		}
		if(clickedItem.transform.Find("Pony4"))
		{
			DetachCorner(clickedItem.GetComponent<CutieCorner>(), clickedItem.transform.Find("Pony4").GetComponent<tk2dUIItem>());
		}
		
		
	}

	void CheckPlay()
	{
		// isFull means every corner is filled and highlights play; hasCorner means at least one
		// is, which shows play instead of the join text. With no corners, isFull stays true and
		// hasCorner false.
		bool isFull = true;
		bool hasCorner = false;
		foreach(CutieCorner corner in Corners)
		{
			if(!string.IsNullOrEmpty(corner.Pony))
			{
				hasCorner = true;
			}
			else
			{
				isFull = false;
			}
		}
		if(isFull)
		{
			HighlightManager.instance.AddHighlight(PlayButton.gameObject, 1.5f, new Vector2(10,10), PlayButton.gameObject.layer);
		} else {
			HighlightManager.instance.RemoveHighlight(PlayButton.gameObject);
		}
		if(hasCorner)
		{
			RemoveHighlights();
			// The activeSelf checks make the swap animations run only on a change of state, not on
			// every call.
			if(!PlayButton.gameObject.activeSelf)
			{
				Transform t = PlayButton.transform;
				t.localScale = Vector3.zero;
				t.DOScale(Vector3.one, 0.25f).SetEase(Ease.OutBack).SetDelay(0.25f);
				t.gameObject.SetActive(true);
				JoinText.DOScale(Vector3.zero, 0.25f).SetEase(Ease.InBack).OnComplete(()=>{DisableObject(JoinText.gameObject);});
			}
		}
		else
		{
			AddHighlights();
			if(!JoinText.gameObject.activeSelf)
			{
				Transform t = PlayButton.transform;
				t.DOScale(Vector3.zero, 0.25f).SetEase(Ease.InBack).OnComplete(()=>{DisableObject(t.gameObject);});
				JoinText.localScale = Vector3.zero;
				JoinText.DOScale(Vector3.one, 0.25f).SetEase(Ease.OutBack).SetDelay(0.25f);
				JoinText.gameObject.SetActive(true);
			}
		}
	}

	public void HideCorners()
	{
		for(int i = 0; i < Corners.Length; i++)
		{
			CutieCorner c = Corners[i];
			c.transform.DOKill();
			Vector3 newpos = Vector3.zero;
			// Indexes 0 to 3 move to (-200,200), (200,200), (-200,-200), (200,-200); any higher
			// index goes to the origin.
			switch(i)
			{
				case 0: newpos = new Vector3(-200, 200, 0); break;
				case 1: newpos = new Vector3(200, 200, 0); break;
				case 2: newpos = new Vector3(-200, -200, 0); break;
				case 3: newpos = new Vector3(200, -200, 0); break;
			}
			c.transform.DOLocalMove(newpos, 0.5f).SetEase(Ease.OutCubic);
		}
	}

	public void EndGame()
	{
	}

	/// <summary>
	/// Used as a tween completion callback to hide an object after it has shrunk to zero.
	/// </summary>
	void DisableObject(GameObject obj)
	{
		obj.SetActive(false);
	}

	void Update () {
		DragItems();
	}
}
