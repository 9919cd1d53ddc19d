/*
 * Centerpiece for the first current player that pulses its "Top" child's width forever. Each click
 * spawns a butterfly at a random local position above centre and then runs the base click
 * handling.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

public class Fluttershy_Centerpiece : Centerpiece
{
	public GameObject Butterfly;
	private int MaxButterflies = 25;
	List<GameObject> Butterflies = new List<GameObject>();

	protected override void Start()
	{
		HostPony = MainController.instance.CurrentPlayers[0];
		transform.Find ("Top").DOScaleX (.95f, 2f).SetEase (Ease.InOutCubic).SetLoops (-1, LoopType.Yoyo);
		base.Start();
	}

	protected override void HandleOnClickUIItem(tk2dUIItem clickedItem)
	{
		SpawnButterfly ();
		base.HandleOnClickUIItem(clickedItem);
	}
	private void SpawnButterfly()
	{
		// Destroyed butterflies compare equal to null. Stepping i back rechecks the entry that
		// shifted into the removed slot.
		for (int i = 0; i < Butterflies.Count; i++)
			if (Butterflies[i] == null)
			{
				Butterflies.RemoveAt(i);
				i--;
			}
		// Removes the oldest entries until there is room, so at most 25 remain after the add.
		while (Butterflies.Count >= MaxButterflies)
		{
			Destroy(Butterflies[0]);
			Butterflies.RemoveAt(0);
		}

		SoundManager.PlaySound("sfx_centertable_fluttershy_05", HostPony);
		GameObject NewButterfly = Instantiate (Butterfly) as GameObject;
		NewButterfly.name = "Butterfly";
		NewButterfly.transform.parent = transform;
		NewButterfly.transform.localPosition = new Vector3(UnityEngine.Random.Range(-200, 200), UnityEngine.Random.Range(50, 150), -25);
		Butterflies.Add (NewButterfly);

	}

}
