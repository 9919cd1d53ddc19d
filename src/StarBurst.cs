/*
 * Builds a ring of 30 inactive star holders in Awake. Burst then activates each one and flings its
 * "Twinkle" child outward with a random distance, spin and shrink, destroying the holder when its
 * move ends.
 */
using UnityEngine;
using DG.Tweening;

public class StarBurst : MonoBehaviour {
	public GameObject starPrefab;

	public GameObject[] starHolders;

	int starCount = 30;

	void Awake() {
		starHolders = new GameObject[starCount];
		for (int i = 0; i < starCount; ++i) {
			GameObject starHolder = Instantiate(starPrefab) as GameObject;
			starHolder.name = "starHolder";
			starHolder.transform.parent = transform;
			starHolder.transform.localPosition = Vector3.zero;
			// The holders are 12 degrees apart with up to 2 degrees of jitter; for example, i = 5
			// gives 60 to 62 degrees.
			starHolder.transform.Rotate(0, 0, (360f / starCount) * i + Random.value * 2f);
			
			starHolder.SetActive(false);
			starHolders[i] = starHolder;
		}
	}

	public void Burst() {
		for (int i = 0; i < starCount; ++i) {
			GameObject starHolder = starHolders[i];
			starHolder.SetActive(true);
			
			Twinkle twinkle = starHolder.transform.Find("Twinkle").GetComponent<Twinkle>();
			twinkle.scale = Random.Range(0.25f, 0.5f);
			Vector3 pos = twinkle.transform.localPosition;
			// The offset is in the holder's rotated local space, so the holder's angle sets the
			// direction of flight.
			pos.x += Random.Range(100f, 300f);
			pos.y += Random.Range(-100f, 100f);
			float t = Random.Range(0.9f, 1.1f);
			twinkle.transform.DOLocalMove(pos, t, false).SetEase(Ease.OutQuad).OnComplete(delegate() {
				RemoveStar(starHolder);
			});
			twinkle.transform.DOLocalRotate(new Vector3(0, 0, Random.Range(180f, 720f)), t).SetEase(Ease.OutQuad);
			// The twinkle shrinks to zero from 0.5t to 0.9t, so it vanishes before its move ends
			// at t.
			DOTween.To(()=> twinkle.scale, x=> twinkle.scale = x, 0f, t * 0.4f).SetEase(Ease.InQuad).SetDelay(t * 0.5f);
		}
	}

	void RemoveStar(GameObject obj) {
		Destroy(obj);
	}
}
