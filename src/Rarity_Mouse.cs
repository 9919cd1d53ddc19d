/*
 * Lets the player drag a tail sprite with the pointer; the tail is shown only while held. If it
 * moved at least 30 units, release brings Opal up at the nearest of the left wall, the right wall
 * or the ground. isPlaying blocks a new Opal until the animator reports a completed animation.
 */
using UnityEngine;

public class Rarity_Mouse : MonoBehaviour
{
	public Camera cam;
	public Transform Tail;
	public Transform WallLeft;
	public Transform WallRight;
	public Transform Ground;
	public FateAnimator Opal;

	private bool isDragging;
	private bool isPlaying;


	private void Start()
	{
		Opal.AnimationCompleted += AnimComplete;
	}

	private void OnEnable()
	{
		// Handlers are attached in OnEnable and detached in OnDisable, so a disabled mouse gets no
		// input and re-enabling does not subscribe twice.
		GetComponent<tk2dUIItem>().OnDownUIItem += HandleOnDownUIItem;
		GetComponent<tk2dUIItem>().OnReleaseUIItem += HandleOnReleaseUIItem;
	}

	private void OnDisable()
	{
		GetComponent<tk2dUIItem>().OnDownUIItem -= HandleOnDownUIItem;
		GetComponent<tk2dUIItem>().OnReleaseUIItem -= HandleOnReleaseUIItem;
	}

	private bool didMove;
	private Vector2 startPos;
	private void HandleOnDownUIItem (tk2dUIItem obj)
	{
		didMove = false;
		startPos = cam.ScreenToWorldPoint(Input.mousePosition);
		Tail.gameObject.SetActive(true);
		isDragging = true;
	}

	private void HandleOnReleaseUIItem (tk2dUIItem obj)
	{
		Tail.gameObject.SetActive(false);
		isDragging = false;

		if (didMove)
			SummonOpal(Tail.position);
	}

	private void SummonOpal(Vector3 pos)
	{
		if (isPlaying)
			return;

		isPlaying = true;

		// The tail's position picks the nearest edge. A tie between left and right favours left,
		// and a tie with the ground favours the ground.
		float distLeft = Mathf.Abs(Tail.position.x - WallLeft.position.x);
		float distRight = Mathf.Abs(Tail.position.x - WallRight.position.x);
		float distBottom = Mathf.Abs(Tail.position.y - Ground.position.y);
		
		if (distLeft < distBottom && distLeft <= distRight)
		{
			// Opal is placed 100 units in from the wall at the release height and turned 90° to
			// stand off it.
			Opal.transform.position = new Vector3(WallLeft.position.x + 100, pos.y, Opal.transform.position.z);
			Opal.transform.rotation = Quaternion.Euler(0f, 0f, -90f);
			Opal.Play("Opal", 0f);
		}
		else if (distRight < distBottom)
		{
			Opal.transform.position = new Vector3(WallRight.position.x - 100, pos.y, Opal.transform.position.z);
			Opal.transform.rotation = Quaternion.Euler(0f, 0f, 90f);
			Opal.Play("Opal", 0f);
		}
		else
		{
			Opal.transform.position = new Vector3(pos.x, Ground.position.y + 100, Opal.transform.position.z);
			Opal.transform.rotation = Quaternion.Euler(0f, 0f, 0f);
			Opal.Play("Opal", 0f);
		}
	}
	
	private void AnimComplete(FateAnimator fateAnim, FateSequenceData fateData)
	{
		isPlaying = false;
	}
	
	private void Update()
	{
		if (isDragging)
		{
			Vector2 mouse = cam.ScreenToWorldPoint(Input.mousePosition);
			float distMoved = Vector2.Distance(mouse, startPos);
			// 30 units is the drag distance that counts as a move; a shorter press only shows the
			// tail.
			if (distMoved >= 30f)
				didMove = true;

			Tail.position = new Vector3(mouse.x, mouse.y, Tail.position.z);
		}
	}
}
