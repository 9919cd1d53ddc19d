/*
 * Lets the player drag a spinning object, which eases toward the pointer while a looping sound
 * plays. After 5 s without dragging it drifts toward the current Positions target. The target
 * advances every 15 s whatever the input and wraps at the end.
 */
using UnityEngine;

public class RainbowDash_Tank : LandingFateInteraction
{
	public Transform Spin;
	public tk2dUIItem Grab;
	public Transform[] Positions;
	private int currPosition;

	private Vector2 dragOffset = Vector2.zero;
	private bool isDragging;

	private float idleTimer;
	private float idleTime = 5f;
	
	private float changeTimer;
	private float changeTime = 15f;

	protected override void Setup()
	{
		Grab.OnDownUIItem += HandleDown;
		Grab.OnReleaseUIItem += HandleRelease;

		base.Setup();
	}

	/// <summary>
	/// Both are empty, so input arrives only through Grab's events, which are wired in Setup.
	/// </summary>
	protected override void AddHandlers(){}
	protected override void RemoveHandlers(){}

	private void StartSound()
	{
		SoundManager.PlaySound("sfx_landing_s2_rainbowdash_05_1_start", HostPony);
		SoundManager.PlaySound("sfx_landing_s2_rainbowdash_05_2_loop", HostPony, false, true, 1f);
	}
	private void StopSound()
	{
		SoundManager.StopSound("sfx_landing_s2_rainbowdash_05_2_loop", HostPony);
	}

	private void HandleDown (tk2dUIItem obj)
	{
		StartSound();

		Vector2 mouse = RainbowDash_LandingUIManager_Season2.instance.mainCam.ScreenToWorldPoint(Input.mousePosition);
		// The offset keeps the grab point fixed relative to the object, so the object doesn't jump
		// onto the pointer.
		dragOffset = (Vector2)Spin.transform.position - mouse;

		idleTimer = 0f;
		isDragging = true;
	}

	private void HandleRelease (tk2dUIItem obj)
	{
		StopSound();
		isDragging = false;
	}

	protected override void Update()
	{
		if (isDragging)
		{
			idleTimer = 0f;
			Vector2 mouse = RainbowDash_LandingUIManager_Season2.instance.mainCam.ScreenToWorldPoint(Input.mousePosition);
			// A lerp factor of deltaTime×1 closes only a small part of the gap each frame, about
			// 1.7% at 60 fps, so the object trails the pointer.
			Spin.position = Vector3.Lerp(Spin.position, new Vector3(mouse.x + dragOffset.x, mouse.y + dragOffset.y, Spin.position.z), Time.deltaTime * 1f);
		}

		changeTimer += Time.deltaTime;
		if (changeTimer >= changeTime)
		{
			changeTimer = 0f;
			currPosition += 1;
			if (currPosition >= Positions.Length)
				currPosition = 0;
		}

		idleTimer += Time.deltaTime;
		// Dragging resets idleTimer every frame, so the drift back starts only 5 s after release.
		if (idleTimer >= idleTime)
		{
			Spin.position = Vector3.Lerp(Spin.position, Positions[currPosition].position, Time.deltaTime * 0.5f);
		}

		base.Update ();
	}
}
