using UnityEngine;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Xml.Schema;
using DarkTonic.MasterAudio;
using TouchScript.Gestures;
using DG.Tweening;
using FateGames;

/// <summary>
/// A hive that toggles between In and Out on tap and spawns bees on a timer, faster while Out.
/// </summary>
public class Fluttershy_Hive : LandingFateInteraction
{
	public GameObject Bee;
	private float beeTimer = 0; //Timer until next bee spawn
	private float beeTime = 10; //How long it takes before a bee spawns
	private int MaxBees = 10;
	private List<GameObject> Bees = new List<GameObject>(); //List of active bees
	
	protected override void Setup()
	{
		var fate = GetComponent<FateAnimator>();
		fate.Play("In", fate.sequencesByName["In"].duration);
		
		base.Setup();
	}
	protected override void Animate()
	{
		if(!Animating)
		{
			var fateComponent = GetComponent<FateAnimator>();
			
			//Play the in or out animation
			if(fateComponent.currentSequence.name == "Out")
			{
				SoundManager.PlaySound("sfx_landing_s2_fluttershy_04_1", HostPony, true, true);
				animationName = "In";
				
				//Set bee spawnrate to 10 seconds
				beeTime = 10;
			}
			else
			{
				SoundManager.PlaySound("sfx_landing_s2_fluttershy_04_2", HostPony, true, true);
				animationName = "Out";
				beeTime = 2;
			}
		}
		
		base.Animate();
	}
	protected override void Update()
	{
		// This timer runs whether or not an animation is playing.
		beeTimer += Time.deltaTime;
		if(beeTimer >= beeTime)
		{
			beeTimer = 0;
			SpawnBee();
		}
		
		base.Update();
	}
	
	private void SpawnBee()
	{
		var beehive = transform.Find("0-BottomHiveBit");
		
		//Remove Null Bees
		for(int i = 0; i < Bees.Count; i++)
		{
			if(Bees[i] == null)
			{
				Bees.RemoveAt(i);
				i--;
			}
		}
		
		//Kill bees until we're down to max
		while(Bees.Count >= MaxBees)
		{
			Bees[0].GetComponent<Fluttershy_LandingBee>().KillBee();
			Bees.RemoveAt(0);
		}
				                  
		var newBee = Instantiate(Bee) as GameObject;
		newBee.name = "Bee";
		// Offset 65 right and 25 down from the hive part, and 1 nearer on z so it draws in front.
		newBee.transform.position = new Vector3(beehive.position.x+65, beehive.position.y-25, beehive.position.z-1);
		// Starts at zero scale; the bee grows itself through beeScale.
		newBee.transform.localScale = Vector3.zero;
		Bees.Add(newBee);
	}
}
