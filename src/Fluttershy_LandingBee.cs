/*
 * A landing-screen bee that flies in random bursts of -5..5 per axis, grows from zero through
 * beeScale, and mirrors on X when heading left. KillBee lets its spawner retire it: isKilling
 * stops Update from writing scale so the shrink tween can run, and the tween's completion destroys
 * the object. A bee that has been seen and then leaves view is destroyed directly.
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

public class Fluttershy_LandingBee : MonoBehaviour
{
	private float DirectionTimer;
	private float HorSpeed;
	private float VerSpeed;
	private float beeScale;
	private Vector3 HorDirection = Vector3.right;
	private Vector3 VerDirection = Vector3.zero;
	private float HorMin = -5;
	private float HorMax = 5;
	private float VerMin = -5;
	private float VerMax = 5;
	private bool isKilling;
	private bool hasBeenVisible;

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
		
		// Scale goes through beeScale so Update can combine it with the left/right flip each
		// frame.
		DOTween.To(()=> beeScale, x=> beeScale = x, 1f, 0.5f).SetEase(Ease.OutCubic);
	}
	
	public void KillBee()
	{
		isKilling = true;
		// If isKilling were not set first, Update would reapply beeScale every frame and undo this
		// shrink.
		transform.DOScale(Vector3.zero, 0.5f).SetEase(Ease.OutCubic).OnComplete(KillObject);
	}
	
	private void KillObject()
	{
		Destroy(gameObject);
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
		
		// Destroyed once no child renderer is visible after having been seen, even during the
		// shrink.
		if(outOfView)
		{
			hasBeenVisible = true;
		}
		else if(hasBeenVisible)
		{
			Destroy(gameObject);
		}
		
		if(!isKilling)
		{
			if(HorSpeed < 0)
			{
				transform.localScale = new Vector3(-beeScale, beeScale, 1);
			}
			else
			{
				transform.localScale = new Vector3(beeScale, beeScale, 1);
			}
		}
		
		transform.position += HorDirection * HorSpeed;
		transform.position += VerDirection * VerSpeed;
		
		DirectionTimer -= Time.deltaTime;
		if(DirectionTimer <= 0)
		{
			// Each heading lasts 0.25 to 1 second. For example, HorSpeed -2 gives a mirrored
			// sprite moving left 2 units per frame until the next roll.
			DirectionTimer = Random.Range(0.25f, 1f);
			HorSpeed = Random.Range(HorMin, HorMax);
			VerSpeed = Random.Range(VerMin, VerMax);
		}
	}
}
