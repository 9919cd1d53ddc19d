/*
 * Spins a disco ball on tap and drives the beam colours from its spin. Each tap adds negative
 * angular velocity, capped at -1000. While the ball spins faster than -25, the beams retint to
 * random palette colours every second. Once the spin slows past that, the beams fade to
 * transparent. Every colour change kills the previous beam tweens first, so only one set runs at a
 * time.
 */
using UnityEngine;
using DG.Tweening;
using System.Collections.Generic;

public class RainbowDash_Strobe : MonoBehaviour
{
	public Rigidbody2D BallBody;
	public Transform Ball;
	public tk2dSprite[] Beams;
	private Color[] Colors;

	private bool isEnabled;
	private float changeTimer;
	private float changeTime = 1f;

	private float clickForce = 100f;
	private float forceMax = 1000f;

	private List<Tweener> tweens = new List<Tweener>();

	private void Start()
	{
		GetComponent<tk2dUIItem>().OnDownUIItem += HandleOnDownUIItem;

		Colors = new Color[]{
			GetColor(142f, 234f, 86f),
			GetColor(252f, 145f, 76f),
			GetColor(255f, 242f, 74f),
			GetColor(126f, 201f, 255f),
			GetColor(255f, 92f, 79f)
		};
		BeamsOff();
	}

	private void KillTweens()
	{
		foreach(Tweener t in tweens)
			t.Kill(false);

		tweens = new List<Tweener>();
	}

	private void BeamsOn()
	{
		KillTweens();

		Tweener t;
		foreach(tk2dSprite s in Beams)
		{
			tk2dSprite beam = s;
			t = DOTween.To(() => beam.color, x => beam.color = x, Colors[Random.Range(0, Colors.Length)], 1f).SetEase(Ease.OutCubic);			
			tweens.Add (t);
		}
	}
	
	private void BeamsOff()
	{
		KillTweens();
		
		Tweener t;
		foreach(tk2dSprite s in Beams)
		{
			tk2dSprite beam = s;
			t = DOTween.ToAlpha(() => beam.color, x => beam.color = x, 0f, 1f).SetEase(Ease.OutCubic);			
			tweens.Add (t);
		}
	}

	private void HandleOnDownUIItem (tk2dUIItem obj)
	{
		if (!isEnabled)
		{
			changeTimer = 0f;
			isEnabled = true;
			BeamsOn();
		}

		// Example, ignoring any slowdown between taps: three taps from rest give -300, and ten or
		// more reach the -1000 cap.
		BallBody.angularVelocity += -clickForce;
		if (BallBody.angularVelocity <= -forceMax)
			BallBody.angularVelocity = -forceMax;
	}

	private void Update()
	{
		// The threshold is a quarter of the click force, -25. The spin is negative, so values at
		// or above it mean the ball has nearly stopped.
		if (BallBody.angularVelocity >= (-clickForce*0.25f))
		{
			if (isEnabled)
			{
				isEnabled = false;
				BeamsOff();
			}
		}
		else
		{
			changeTimer += Time.deltaTime;
			if (changeTimer >= changeTime)
			{
				changeTimer = 0f;
				BeamsOn();
			}
		}
	}

	private Color GetColor(float r, float g, float b, float a = 1f)
	{
		// Takes channels on a 0–255 scale, while Color expects 0–1.
		return new Color(r/255f, g/255f, b/255f, a);
	}
}
