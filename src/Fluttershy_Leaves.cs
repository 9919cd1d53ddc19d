/*
 * Drops a leaf prefab every second at a random X within SpawnerWidth, centred on this object,
 * parents it here and gives it a numbered leaf sprite. The red wire box drawn in the editor shows
 * that spawn width.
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

public class Fluttershy_Leaves : MonoBehaviour
{
	public float SpawnerWidth;
	public GameObject LeafPrefab;
	private float LeafTimer;
	private float LeafTime = 1f;
	
	private void Update()
	{
		LeafTimer += Time.deltaTime;
		if(LeafTimer >= LeafTime)
		{
			LeafTimer = 0;
			SpawnLeaf();
		}
	}
	
	private void SpawnLeaf()
	{
		var leaf = Instantiate(LeafPrefab) as GameObject;
		leaf.name = "Leaf";
		leaf.transform.parent = transform;
		// For example, a width of 400 spreads leaves from -200 to 200 in local X.
		leaf.transform.localPosition = new Vector3(Random.Range(-SpawnerWidth*0.5f, SpawnerWidth*0.5f),0,0);
		var spriteComponent = leaf.GetComponent<tk2dSprite>();
		// Integer Range excludes 5, so the names run from Leaf1 to Leaf4.
		spriteComponent.SetSprite("Leaf" + Random.Range(1,5));
	}
	
	private void OnDrawGizmos()
	{
		Gizmos.color = Color.red;
		Gizmos.DrawWireCube(transform.position, new Vector3(SpawnerWidth,100,1));
	}
}
