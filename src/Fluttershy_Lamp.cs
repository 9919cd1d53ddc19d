/*
 * Each tap on the lamp plays a sound and spawns a firefly above its glass, keeping no more than 10
 * tracked by shrinking and then destroying the oldest. Animate reports completion straight after
 * base.Animate, with no animation callback involved.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Xml.Serialization;
using System.Xml.Schema;
using DarkTonic.MasterAudio;
using TouchScript.Gestures;
using DG.Tweening;
using FateGames;
using Random = UnityEngine.Random;

public class Fluttershy_Lamp : LandingInteraction
{
	public GameObject Firefly;
	private int MaxFireflies = 10;
	private List<GameObject> Fireflies = new List<GameObject>(); //List of active fireflies

	protected override void Animate()
	{
		SpawnFirefly();
		
		base.Animate();
		AnimateComplete();
	}
	
	private void SpawnFirefly()
	{
		SoundManager.PlaySound("sfx_landing_s2_fluttershy_01", HostPony, true, true);
		var glass = transform.Find("1-Glass");
		
		//Remove Null Fireflies
		for(int i = 0; i < Fireflies.Count; i++)
		{
			if(Fireflies[i] == null)
			{
				Fireflies.RemoveAt(i);
				// Stepping back makes sure the item that shifted into slot i is still checked.
				i--;
			}
		}
		
		//Destroy fireflies until we're down to max
		while(Fireflies.Count >= MaxFireflies)
		{
			// The firefly leaves the list now but is only destroyed when its half-second shrink
			// ends. kill is a fresh local each pass, so the callback destroys that object and not
			// whatever sits at index 0 later.
			var kill = Fireflies[0];
			kill.transform.DOScale(Vector3.zero, 0.5f).SetEase(Ease.OutCubic).OnComplete(()=>
			{
				KillObject(kill);
			});
			
			Fireflies.RemoveAt(0);
		}
               
		var newFire = Instantiate(Firefly) as GameObject;
		newFire.name = "Firefly";
		// The firefly spawns 105 above the glass, shifted on X by an integer from -25 to 24, and 1
		// less on Z.
		newFire.transform.position = new Vector3(glass.position.x + Random.Range(-25,25), glass.position.y+105, glass.position.z-1);
		newFire.transform.localScale = Vector3.zero;
		Fireflies.Add(newFire);
	}
	
	private void KillObject(GameObject obj)
	{
		Destroy(obj);
	}
}
