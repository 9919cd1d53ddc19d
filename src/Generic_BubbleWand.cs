/*
 * Spawns one bubble per animation trigger at a randomly chosen point, keeps at most 50 alive by
 * destroying the oldest first, and grows each new bubble from zero to a random size.
 */
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;

public class Generic_BubbleWand : LandingFateInteraction {
	public Transform bubbleHolder;
	public Transform[] bubblePoints;
	public GameObject bubblePrefab;
	
	int maxBubbles = 50;
	List<GameObject> bubbles = new List<GameObject>();
	
	protected override void HandleAnimationTrigger(FateAnimator animator, FateSequenceData sequence, FateTriggerData trigger){
		SpawnBubble();
	}
	
	void SpawnBubble () {
		int point = Random.Range(0, bubblePoints.Length);
		Vector3 spawnPos = bubblePoints[ point ].position;
		spawnPos.z = -50f;
		
		// Bubbles are only appended and removed from the front, so index 0 is always the oldest;
		// with 50 present, the first is destroyed before the 51st is made.
		while(bubbles.Count >= maxBubbles){
			Destroy( bubbles[0] );
			bubbles.RemoveAt(0);
		}
		
		GameObject newObject = Instantiate( bubblePrefab ) as GameObject;
		newObject.name = "Bubble";
		
		bubbles.Add( newObject );
		
		newObject.transform.parent = bubbleHolder;
		newObject.transform.position = spawnPos;
		newObject.transform.localScale = Vector3.zero;
		
		newObject.transform.DOScale(Vector3.one * Random.Range(0.5f, 1f), 2f ).SetEase( Ease.OutBack);
	}
}
