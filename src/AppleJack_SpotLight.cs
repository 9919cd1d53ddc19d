/*
 * Swings a light forever. Start picks a random angle within the set range, negated unless flip is
 * set, then yoyo-tweens to the mirrored angle over three to five seconds.
 */
using UnityEngine;
using DG.Tweening;

public class AppleJack_SpotLight : MonoBehaviour {
	
	public bool flip;
	public float minAngle = 20f;
	public float maxAngle = 60f;
	
	void Start () {
		int dir = flip ? 1 : -1;
		float angle = Random.Range (minAngle,maxAngle);
		transform.localRotation = Quaternion.Euler(0, 0, angle * dir);
		transform.DOLocalRotate(new Vector3 (0, 0, angle * dir * -1), Random.Range(3f,5f),RotateMode.Fast)
			.SetEase(Ease.InOutCubic)
			.SetLoops(-1, LoopType.Yoyo);
		
	}
}
