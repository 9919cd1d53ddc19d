/*
 * Each click on the centerpiece bounces the hive, plays its sound and spawns a bee under BeeSpawn.
 * Bees are tracked in spawn order so the oldest can be destroyed, which keeps at most 25 alive.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Xml.Schema;
using UnityEngine;
using DarkTonic.MasterAudio;
using DG.Tweening;
using FateGames;

public class Fluttershy_Centerpiece_Season2 : Centerpiece
{
	public FateAnimator Beehive;
	public GameObject Bee;
	public Transform BeeSpawn;
	
	private int MaxBees = 25;
	private List<GameObject> Bees = new List<GameObject>(); //List of active bees
	
	protected override void Start()
	{
		// HostPony is assigned before base.Start runs, so it is already set for anything the base
		// class does there.
		HostPony = MainController.instance.CurrentPlayers[0];
		
		base.Start();
	}
	
	protected override void HandleOnClickUIItem (tk2dUIItem clickedItem)
	{
		SpawnBee();
		
		base.HandleOnClickUIItem (clickedItem);
	}
	
	private void SpawnBee()
	{
		SoundManager.PlaySound("sfx_centertable_s2_fluttershy", HostPony, true, true);
		Beehive.Play("Bounce");
		
		//Remove Null Bees
		for(int i = 0; i < Bees.Count; i++)
		{
			if(Bees[i] == null)
			{
				Bees.RemoveAt(i);
				// Stepping i back makes sure the element that slid into slot i after RemoveAt is
				// still checked.
				i--;
			}
		}
		
		//Destroy bees until we're down to max
		while(Bees.Count >= MaxBees)
		{
			// New bees are appended, so index 0 is the oldest. With 25 entries, one is destroyed
			// before the 26th is added, so the count after spawning stays at 25.
			Destroy(Bees[0]);
			Bees.RemoveAt(0);
		}
			
		var newBee = Instantiate(Bee) as GameObject;
		newBee.name = "Bee";
		newBee.transform.parent = BeeSpawn;
		newBee.transform.localPosition = Vector3.zero;
		newBee.transform.localScale = Vector3.zero;
		Bees.Add(newBee);
	}
}
