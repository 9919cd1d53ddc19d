/*
 * Drives a cake that toggles a water spray on each tap and, while spraying, spawns physics
 * bubbles. Animate flips isEnabled and plays the start or end sequence. HandleAnimationComplete
 * then calls AnimateComplete and either loops the spray with its looping sound or returns to
 * "Closed". While isSpraying, Update spawns a bubble every half second, and SpawnBubble keeps at
 * most 20 alive.
 */
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;

public class Generic_Cake : LandingFateInteraction
{
	public GameObject BubblePrefab;

	private bool isEnabled = false;
	private bool isSpraying = false;
	private float sprayTimer = 0;
	private float sprayTime = 0.5f;

	private int MaxBubbles = 20;
	private List<GameObject> Bubbles = new List<GameObject>();

	protected override void Setup()
	{
		FateAnimator Fate = GetComponent<FateAnimator>();
		Fate.SetSequence("Closed", 0f, true, FateLoopType.Once);
		base.Setup();
	}
	
	protected override void Animate ()
	{
		FateAnimator Fate = GetComponent<FateAnimator>();
		// Taps are ignored while Animating is set. It is set here, and AnimateComplete is called
		// when the start or end sequence finishes.
		if(!Animating)
		{
			Animating = true;
			isEnabled = !isEnabled;
			if(isEnabled)
			{
				SoundManager.PlaySound("sfx_landing_s2_generic_04_1", HostPony, true, true, 0, 1, 1, true);
				Fate.Play("WaterSpray");
			}
			else
			{
				SoundManager.StopSound("sfx_landing_s2_generic_04_loop", HostPony);
				SoundManager.PlaySound("sfx_landing_s2_generic_04_2", HostPony, true, true, 0, 1, 1, true);
				Fate.Play("WaterSprayEnd");
				// Bubble spawning stops at the tap, before the end sequence has finished.
				isSpraying = false;
			}
		}
	}

	protected override void HandleAnimationComplete(FateAnimator animator, FateSequenceData sequence)
	{
		switch(sequence.name)
		{
		// Spray
		case "WaterSpray":
			SoundManager.PlaySound("sfx_landing_s2_generic_04_loop", HostPony, false, true, 0, 1, 1, true);
			AnimateComplete();
			// Spawning begins only once the start sequence has finished, not on the tap itself.
			isSpraying = true;
			animator.Play("WaterSprayLoop", FateLoopType.Loop);
			break;
			// Off
		case "WaterSprayEnd":
			AnimateComplete();
			animator.SetSequence("Closed", 0f, true, FateLoopType.Once);
			break;
		}
	}

	protected override void Update()
	{
		if(isSpraying)
		{
			sprayTimer += Time.deltaTime;
			if(sprayTimer >= sprayTime)
			{
				sprayTimer = 0;
				SpawnBubble();
			}
		}
		base.Update();
	}

	private void SpawnBubble()
	{
		// Destroyed bubbles compare equal to null in Unity, so they are pruned before the cap
		// check. i is stepped back so the element shifted into slot i is not skipped.
		for(int i = 0; i < Bubbles.Count; i ++)
		{
			if(Bubbles[i] == null)
			{
				Bubbles.RemoveAt(i);
				i --;
			}
		}

		if(Bubbles.Count >= MaxBubbles)
			return;

		GameObject Bubble = Instantiate(BubblePrefab) as GameObject;
		Bubble.name = "Bubble";
		// Starts 325 units above the cake at z -15, with a whole-number horizontal offset from -50
		// to 49.
		Bubble.transform.position = new Vector3(transform.position.x,transform.position.y, -15) + Vector3.up*325 + Vector3.right*Random.Range(-50,50);
		Bubble.transform.localScale = Vector3.zero;
		Bubbles.Add(Bubble);

		// Tween
		Bubble.transform.DOScale(Vector3.one, 0.5f).SetEase(Ease.OutCubic);
		Rigidbody2D RGDBody = Bubble.GetComponent<Rigidbody2D>();
		// Whole-number impulses: upward 100 to 249, sideways -250 to 249.
		RGDBody.AddForce(Vector2.up*Random.Range(100,250), ForceMode2D.Impulse);
		RGDBody.AddForce(Vector2.right*Random.Range(-250,250), ForceMode2D.Impulse);
	}
}
