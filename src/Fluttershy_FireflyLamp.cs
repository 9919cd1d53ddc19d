/*
 * Drifts a firefly in short random bursts after growing it to full size, and destroys it once it
 * has been on screen and then leaves. Update adds the per-axis speeds to the position each frame
 * and redraws them from -2..2 when DirectionTimer runs out, which gives a gentler jitter than the
 * bees.
 */
using UnityEngine;
using System;
using System.Xml.Serialization;
using System.Xml.Schema;
using DarkTonic.MasterAudio;
using TouchScript.Gestures;
using DG.Tweening;
using FateGames;
using Random = UnityEngine.Random;

public class Fluttershy_FireflyLamp : MonoBehaviour
{
	private float DirectionTimer;
	private float HorSpeed;
	private float VerSpeed;
	private bool hasBeenVisible;
	private Vector3 HorDirection = Vector3.right;
	private Vector3 VerDirection = Vector3.zero;
	private float HorMin = -2;
	private float HorMax = 2;
	private float VerMin = -2;
	private float VerMax = 2;

	private void Start()
	{
		var rand = Random.value;
		
		if(rand > 0.75f)
		{
			VerDirection = Vector3.up;
		}
		else if(rand > 0.5f)
		{
			VerDirection = Vector3.up;
		}
		else if(rand > 0.25f)
		{
			VerDirection = Vector3.up;	
		}
		else
		{
			VerDirection = Vector3.up;
		}
		
		// The firefly tweens its own localScale directly, which works because Update never writes
		// scale.
		transform.DOScale(Vector3.one, 1f).SetEase(Ease.OutCubic);
	}
	
	private void Update()
	{
		var outOfView = false;
		// The flag is set when any child renderer is visible; when none is, a firefly that has
		// been seen is destroyed.
		var rends = transform.GetComponentsInChildren<Renderer>();
		foreach(var rend in rends)
		{
			if(rend.isVisible)
			{
				outOfView = true;
			}
		}
		
		if(outOfView)
		{
			// Without this flag, a firefly spawned off screen would be destroyed on its first
			// frame, before it ever became visible.
			hasBeenVisible = true;
		}
		else if(hasBeenVisible)
		{
			Destroy(gameObject);
		}
		
		transform.position += HorDirection * HorSpeed;
		transform.position += VerDirection * VerSpeed;
		
		DirectionTimer -= Time.deltaTime;
		if(DirectionTimer <= 0)
		{
			// DirectionTimer starts at 0, so speeds are first rolled on the first frame. Each
			// later roll holds for 0.25 to 1 second.
			DirectionTimer = Random.Range(0.25f, 1f);
			HorSpeed = Random.Range(HorMin, HorMax);
			VerSpeed = Random.Range(VerMin, VerMax);
		}
	}
}
