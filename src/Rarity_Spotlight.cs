/*
 * Swings a spotlight forever from a random angle between minAngle and maxAngle to its mirror,
 * taking 3–5 s per swing. flip picks the side it starts on.
 */
using UnityEngine;
using DG.Tweening;

public class Rarity_Spotlight : MonoBehaviour
{
	public bool flip;
	public float minAngle = 20f;
	public float maxAngle = 60f;

	private void Start()
	{
		float dir = flip == false ? -1 : 1;
		float startAngle = Random.Range (minAngle, maxAngle);
		transform.localRotation = Quaternion.Euler(0f, 0f, startAngle * dir);
		transform.DOLocalRotate(new Vector3(0f, 0f, startAngle * dir * -1), Random.Range(3f, 5f)).SetEase(Ease.InOutCubic).SetLoops(-1, LoopType.Yoyo);
	}
}
