/*
 * Lets the player cut a four-piece food by dragging or tapping, then hands the pieces over as
 * draggable food. While unlocked, Update enables the collider and checks each frame between press
 * and release whether the touch has moved far enough along one axis. A long enough drag or a short
 * tap calls SplitPie. The first cut spreads the quarters along one axis and records that axis. A
 * second cut spreads them along the other axis with random jitter, then KillSplit frees each
 * FoodItem and removes this component, its collider and its tk2dUIItem.
 */
using UnityEngine;
using DG.Tweening;
using System;
using System.Linq;


public class FoodSplit : MonoBehaviour {
	/// <summary>
	/// Number of cuts made so far; only values 1 and 2 move pieces in SplitPie.
	/// </summary>
	public int splitLevel;
	private Vector2 startPos;
	private bool isDown, didSplit;
	private tk2dUIItem item;
	private bool Locked=true;
	/// <summary>
	/// Axis of the first cut, "X" or "Y"; null until then, so either drag axis can make the first
	/// cut.
	/// </summary>
	private string firstCutType;
	/// <summary>
	/// Local distance each quarter moves per cut.
	/// </summary>
	private float splitAmount=15;
	/// <summary>
	/// Travel along a single axis, measured from the press position, that counts as a cut drag.
	/// </summary>
	private float distanceNeeded=100;

	/// <summary>
	/// Kept so the wobble can be killed when it is rebuilt or when splitting ends.
	/// </summary>
	private Sequence seq;

	public void SetUnlocked(){
		Locked=false;
		DrawAttention();
	}
	public void SetLocked(){
		Locked=true;
	}
	/// <summary>
	/// Kills any earlier wobble so repeated unlocks don't stack sequences. The loop tilts to 5,
	/// swings to -5 and back, returns to 0, then waits 4 to 8 seconds (picked once, when built) and
	/// repeats forever.
	/// </summary>
	void DrawAttention(){
		if (seq != null) {
			seq.Kill();
		}
		seq = DOTween.Sequence();
		seq.Append(transform.DOLocalRotate(new Vector3 (0f, 0f, 5f), .1f));
		seq.Append(transform.DOLocalRotate(new Vector3 (0f, 0f, -5f), .1f).SetLoops(2,LoopType.Yoyo));
		seq.Append(transform.DOLocalRotate(new Vector3 (0f, 0f, 0f), .1f)); //make sure they go back
		seq.AppendInterval (UnityEngine.Random.Range(4f,8f));
		seq.SetLoops (-1);
		seq.Play();
	}
	// Use this for initialization
	void Start () {
		item = GetComponent<tk2dUIItem>();
		item.OnDownUIItem += HandleOnDown;
		item.OnUpUIItem += HandleOnUp;

	}
	/// <summary>
	/// Each axis is measured separately from the press start, and X is tested first. For example, a
	/// start of (0,0) and a touch at (120,40) gives deltaX 120 ≥ 100, so the food is cut along X
	/// unless X was already the first cut. HandleOnUp(null) ends the gesture so one drag makes at
	/// most one cut; null skips the tap check.
	/// </summary>
	void CheckSplit(){
		var deltaX = Mathf.Abs(startPos.x-item.Touch.position.x);
		var deltaY = Mathf.Abs(startPos.y-item.Touch.position.y);

		if ((deltaX >= distanceNeeded) && (firstCutType!="X")) {
			SplitPie("X");
			HandleOnUp(null);
		}else if(deltaY >= distanceNeeded && (firstCutType!="Y"))  {
			SplitPie("Y");
			HandleOnUp (null);

		}
	}
	/// <summary>
	/// Needs children named BRFood, TRFood, BLFood and TLFood. A Y cut pushes the right pieces +15
	/// in X and the left ones -15. An X cut pushes the bottom pieces -15 in Y and the top ones +15.
	/// </summary>
	void SplitPie(string type="X"){
		didSplit = true;
		splitLevel++;
		if (splitLevel == 1) {
			firstCutType = type;
			if(type=="Y"){
				transform.Find("BRFood").DOLocalMoveX(splitAmount, .25f).SetRelative(true);
				transform.Find("TRFood").DOLocalMoveX(splitAmount, .25f).SetRelative(true);
				transform.Find("BLFood").DOLocalMoveX(-splitAmount, .25f).SetRelative(true);
				transform.Find("TLFood").DOLocalMoveX(-splitAmount, .25f).SetRelative(true);
			}
			else{
				transform.Find("BRFood").DOLocalMoveY(-splitAmount, .25f).SetRelative(true);
				transform.Find("BLFood").DOLocalMoveY(-splitAmount, .25f).SetRelative(true);
				transform.Find("TRFood").DOLocalMoveY(splitAmount, .25f).SetRelative(true);
				transform.Find("TLFood").DOLocalMoveY(splitAmount, .25f).SetRelative(true);
			}
		} else if (splitLevel == 2) {

			// On the second cut, each piece also gets its own random offset on the first cut's
			// axis, so the pieces don't line up.
			var randAmounts = new int[]{-1*5,5,-8,8};

			if (firstCutType == "X") {
				transform.Find ("BRFood").DOLocalMoveY (randAmounts [UnityEngine.Random.Range (0,randAmounts.Length)], .25f).SetRelative (true);
				transform.Find ("BLFood").DOLocalMoveY (randAmounts [UnityEngine.Random.Range (0,randAmounts.Length)], .25f).SetRelative (true);
				transform.Find ("TRFood").DOLocalMoveY (randAmounts [UnityEngine.Random.Range (0,randAmounts.Length)], .25f).SetRelative (true);
				transform.Find ("TLFood").DOLocalMoveY (randAmounts [UnityEngine.Random.Range (0,randAmounts.Length)], .25f).SetRelative (true);

				transform.Find ("BRFood").DOLocalMoveX (splitAmount, .25f).SetRelative (true);
				transform.Find ("TRFood").DOLocalMoveX (splitAmount, .25f).SetRelative (true);
				transform.Find ("BLFood").DOLocalMoveX (-splitAmount, .25f).SetRelative (true);
				// Only the last tween triggers KillSplit; all tweens last 0.25s, so it fires once
				// every piece has moved.
				transform.Find ("TLFood").DOLocalMoveX (-splitAmount, .25f).SetRelative (true).OnComplete (() => KillSplit());
			}
			else {
				transform.Find ("BRFood").DOLocalMoveX (randAmounts [UnityEngine.Random.Range (0,randAmounts.Length)], .25f).SetRelative (true);
				transform.Find ("BLFood").DOLocalMoveX (randAmounts [UnityEngine.Random.Range (0,randAmounts.Length)], .25f).SetRelative (true);
				transform.Find ("TRFood").DOLocalMoveX (randAmounts [UnityEngine.Random.Range (0,randAmounts.Length)], .25f).SetRelative (true);
				transform.Find ("TLFood").DOLocalMoveX (randAmounts [UnityEngine.Random.Range (0,randAmounts.Length)], .25f).SetRelative (true);

				transform.Find ("BRFood").DOLocalMoveY (-splitAmount, .25f).SetRelative (true);
				transform.Find ("BLFood").DOLocalMoveY (-splitAmount, .25f).SetRelative (true);
				transform.Find ("TRFood").DOLocalMoveY (splitAmount, .25f).SetRelative (true);
				transform.Find ("TLFood").DOLocalMoveY (splitAmount, .25f).SetRelative (true).OnComplete (() => KillSplit());
			}

		}
	}
	/// <summary>
	/// Ignores further presses until release, and clears didSplit for the new gesture.
	/// </summary>
	void HandleOnDown (tk2dUIItem clickedItem)
	{
		if(isDown){
			return;
		}
		SoundManager.PlaySound ("sfx33_cut_pie", false, true);
		startPos = clickedItem.Touch.position;
		isDown=true;
		didSplit=false;
	}
	/// <summary>
	/// With a real item, a release within 30 units of the press counts as a tap and cuts with
	/// SplitPie's default "X". A null call from CheckSplit only resets state, so the later real
	/// release sees a long drag and makes no tap cut.
	/// </summary>
	void HandleOnUp (tk2dUIItem clickedItem)
	{
		SoundManager.StopSound ("sfx33_cut_pie");
		if (clickedItem != null) {
			var distance = Vector2.Distance(startPos,clickedItem.Touch.position);
			if(!didSplit && distance <=30){
				SoundManager.PlaySound ("sfx33_cut_pie", true, true);
				SplitPie();
			}
		}
		isDown=false;
		didSplit=false;
	}
	/// <summary>
	/// Stores each piece's current position as its home and makes it draggable and unlocked. Then
	/// it stops the wobble, straightens the food, and destroys the input item, the collider and
	/// this component, so no further cuts can happen.
	/// </summary>
	void KillSplit(){
		var foods = transform.GetComponentsInChildren<FoodItem> ();
		foreach (var f in foods) {
			f.LocalHome = f.transform.localPosition;
			f.status = FoodItem.FoodStatus.EdibleDrag;
			f.SetUnlocked();
		}

		if (seq != null) {
			seq.Kill();
		}
		transform.localRotation = Quaternion.Euler (0, 0, 0);
		Destroy (item);
		Destroy (this.collider);
		Destroy (this);
	}

	// Update is called once per frame
	void Update () {
		// The collider follows Locked every frame, so locked food ignores touches.
		this.collider.enabled = !Locked;
			if(isDown){
				CheckSplit();
			}

	}
}
