/*
 * Makes a leaf fall in alternating left and right swoops until it drops out of view below the
 * origin. Start picks a random speed, drop distance, size and horizontal flip. MoveLeft and
 * MoveRight then call each other through their path tweens' completion callbacks, and each swoop
 * also tilts the leaf.
 */
using UnityEngine;
using System.Xml.Serialization;
using DG.Tweening;
using System.Xml.Schema;

public class Fluttershy_Leaf : MonoBehaviour
{
	private float travelDistance = 100;
	private float travelSpeed = 0.5f;
	
	private void Start()
	{
		// travelSpeed is used as the tween duration in seconds, so a larger value means a slower
		// swoop.
		travelSpeed = Random.Range(1f,3f);
		// This uses the integer Range, so the result runs from 150 to 299.
		travelDistance = Random.Range(150,300);
		
		var randScale = Random.Range(0.5f,1f);
		// Half the time the leaf is mirrored on X, while Y and Z stay positive.
		var newScale = randScale * (Random.value > 0.5f ? 1 : -1);
		transform.localScale = new Vector3(newScale,randScale,randScale);
		
		MoveLeft();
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
		
		// A leaf is only destroyed when no renderer shows it and its world y is below 0, so a
		// hidden leaf still above that line keeps falling.
		if(!outOfView)
		{
			if(transform.position.y < 0)
			{
				Destroy(gameObject);
			}
		}
	}
	
	private void MoveLeft()
	{
		// Example: travelDistance 200 puts pos2 50 to 100 below the start, and pos1 100 to 200
		// left and 200 below. The path visits pos2 first, and CatmullRom curves through both
		// points.
		var pos1 = transform.position + (Vector3.left * Random.Range(travelDistance * 0.5f, travelDistance)) + (Vector3.down * travelDistance);
		var pos2 = transform.position + (Vector3.down * Random.Range(travelDistance*0.5f, travelDistance) * 0.5f);
		Vector3[] path = {pos2,pos1};
		
		transform.DOPath(path, travelSpeed, PathType.CatmullRom, PathMode.Full3D, 10).SetEase(Ease.Linear)
			.OnComplete(MoveRight);
		
		// The leaf tilts by -5 to -24 degrees, since integer Range excludes its max.
		transform.DOLocalRotate(new Vector3(0,0,Random.Range(-5,-25)), travelSpeed).SetEase(Ease.Linear);
	}
	
	private void MoveRight()
	{
		var pos1 = transform.position + (Vector3.right * Random.Range(travelDistance * 0.5f, travelDistance)) + (Vector3.down * travelDistance);
		var pos2 = transform.position + (Vector3.down * Random.Range(travelDistance*0.5f, travelDistance) * 0.5f);
		Vector3[] path = {pos2,pos1};
		
		transform.DOPath(path, travelSpeed, PathType.CatmullRom, PathMode.Full3D, 10).SetEase(Ease.Linear)
			.OnComplete(MoveLeft);
		
		transform.DOLocalRotate(new Vector3(0,0,Random.Range(5,25)), travelSpeed).SetEase(Ease.Linear);
	}
}
