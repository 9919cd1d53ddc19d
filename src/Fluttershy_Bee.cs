/*
 * Moves a spawned bee in short random straight-line bursts, grows it into view, and deletes it
 * once it has been seen and then leaves the camera's sight. Start tweens beeScale from zero up to
 * 1. Update applies that scale each frame, mirrored on X when the bee heads left, adds the current
 * speeds to the position, and rolls new speeds whenever DirectionTimer runs out.
 */
using System;
using System.Xml.Serialization;
using System.Xml.Schema;
using UnityEngine;
using DarkTonic.MasterAudio;
using DG.Tweening;
using FateGames;
using Random = UnityEngine.Random;

public class Fluttershy_Bee : MonoBehaviour
{
	private float DirectionTimer;
	private float HorSpeed;
	private float VerSpeed;
	private float beeScale;
	private bool hasBeenVisible;
	private Vector3 HorDirection = Vector3.right;
	private Vector3 VerDirection = Vector3.zero;
	private float HorMin = -10;
	private float HorMax = 10;
	private float VerMin = -10;
	private float VerMax = 10;
	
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
		
		// The tween drives beeScale, not transform.localScale, because Update rewrites localScale
		// from beeScale every frame and would overwrite a direct scale tween.
		DOTween.To(()=> beeScale, x=> beeScale = x, 1f, 0.5f).SetEase(Ease.OutCubic);
	}
	
	private void Update()
	{
		var outOfView = false;
		var rends = transform.GetComponentsInChildren<Renderer>();
		foreach(var rend in rends)
		{
			if(rend.isVisible)
			{
				outOfView = true;
			}
		}
		
		// Destroyed once no child renderer is visible after having been seen.
		if(outOfView)
		{
			hasBeenVisible = true;
		}
		else if(hasBeenVisible)
		{
			Destroy(gameObject);
		}
		
		if(HorSpeed < 0)
		{
			// A negative X scale flips the sprite so it faces the way it is moving.
			transform.localScale = new Vector3(-beeScale, beeScale, 1);
		}
		else
		{
			transform.localScale = new Vector3(beeScale, beeScale, 1);
		}

		transform.position += HorDirection * HorSpeed;
		transform.position += VerDirection * VerSpeed;
		
		DirectionTimer -= Time.deltaTime;
		if(DirectionTimer <= 0)
		{
			// DirectionTimer starts at 0, so the first frame already rolls speeds. Each roll then
			// holds for 0.25 to 1 second. For example, HorSpeed -3 and VerSpeed 7 carry the bee
			// left and up until the next roll.
			DirectionTimer = Random.Range(0.25f, 1f);
			HorSpeed = Random.Range(HorMin, HorMax);
			VerSpeed = Random.Range(VerMin, VerMax);
		}
	}
}
