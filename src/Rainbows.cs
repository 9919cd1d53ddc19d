/*
 * Plays a staged rainbow reveal. Play activates the object and starts the Reveal coroutine, which
 * runs three reveal steps in order; each step starts its cloud paths, and the coroutine waits on
 * those paths' pathTime. Each rainbow is uncovered by sliding a mask Transform from a start to an
 * end local position. EnableMask shows the mask and rainbow before a slide, and DisableMask hides
 * the mask afterwards, bringing in the name text when the last mask finishes. After the last step
 * a voice line plays, rotating rays grow in, a white overlay fades in, and OnComplete is invoked.
 * Start hides every part and puts each mask at its start position, so it must have run before
 * Play.
 */
using System.Collections;
using UnityEngine;
using DG.Tweening;

public class Rainbows : MonoBehaviour {
	public tk2dBaseSprite white;

	public CloudPath curvedCloudPath;
	public Transform curvedRainbowTwinkles;
	public Transform lastRainbowTwinkles;
	public tk2dTextMesh ponyname;

	public Transform rays;
	
	public GameObject rainbowBack;
	public Transform maskBack;
	/// <summary>
	/// Each mask time is a fraction of the matching cloud path's pathTime. For example, a pathTime
	/// of 2 and a maskBackTime of 0.3 give a 0.6 s slide.
	/// </summary>
	public float maskBackTime;
	public Vector3 maskBackStart;
	public Vector3 maskBackEnd;

	public GameObject rainbowMiddle;
	public Transform maskMiddle;
	public float maskMiddleTime;
	public Vector3 maskMiddleStart;
	public Vector3 maskMiddleEnd;

	public GameObject rainbowFront;
	public Transform maskFront;
	public float maskFrontTime;
	public Vector3 maskFrontStart;
	public Vector3 maskFrontEnd;

	public CloudPath diagonalCloudPath;
	public GameObject rainbowDiagonal;
	public Transform maskDiagonal;
	public float maskDiagonalTime;
	public Vector3 maskDiagonalStart;
	public Vector3 maskDiagonalEnd;

	public CloudPath[] lastCloudPaths;
	public GameObject rainbowLast;
	public Transform maskLast;
	public float maskLastTime;
	public Vector3 maskLastStart;
	public Vector3 maskLastEnd;
	
	public delegate void OnCompleteCallback();
	/// <summary>
	/// Invoked once at the end of Reveal, 1 s after the white overlay appears; if it is null,
	/// nothing is called.
	/// </summary>
	public OnCompleteCallback OnComplete;

	/// <summary>
	/// White with zero alpha: twinkles start invisible and are faded to alpha 1 when their rainbow
	/// is revealed.
	/// </summary>
	Color clear = new Color(1f, 1f, 1f, 0f);



	void Start() {
		// The whole object stays hidden until Play reactivates it.
		gameObject.SetActive(false);
		white.gameObject.SetActive(false);
		ponyname.gameObject.SetActive(false);
		rays.gameObject.SetActive(false);

		maskBack.localPosition = maskBackStart;
		maskMiddle.localPosition = maskMiddleStart;
		maskFront.localPosition = maskFrontStart;
		rainbowBack.SetActive(false);
		rainbowMiddle.SetActive(false);
		rainbowFront.SetActive(false);
		foreach(Transform twinkleholder in curvedRainbowTwinkles) {
			Twinkle twinkle = twinkleholder.GetComponent<Twinkle>();
			if (twinkle != null) {
				// A random size from 0.2 to 0.8, which Twinkle.Update applies to its sprite every
				// frame.
				twinkle.scale = Random.Range(0.2f, 0.8f);
				twinkle.sprite.color = clear;
			}
		}
		curvedRainbowTwinkles.gameObject.SetActive(false);

		foreach(Transform twinkleholder in lastRainbowTwinkles) {
			Twinkle twinkle = twinkleholder.GetComponent<Twinkle>();
			if (twinkle != null) {
				twinkle.scale = Random.Range(0.2f, 0.8f);
				twinkle.sprite.color = clear;
			}
		}
		lastRainbowTwinkles.gameObject.SetActive(false);

		maskDiagonal.localPosition = maskDiagonalStart;
		rainbowDiagonal.SetActive(false);

		maskLast.localPosition = maskLastStart;
		rainbowLast.SetActive(false);
	}

	void Update() {
		if (rays != null) {
			// Spins the rays clockwise at 90 degrees per second, independent of frame rate.
			rays.Rotate(0, 0, -90f * Time.deltaTime);
		}
	}

	public void Play(string ponyName) {
		gameObject.SetActive(true);
		StartCoroutine(Reveal(ponyName));
	}

	IEnumerator Reveal(string ponyName) {
		RevealCurvedRainbow();
		// Each wait is the path's time plus a 0.25 s gap; for example, a pathTime of 2 waits 2.25
		// s.
		yield return new WaitForSeconds(curvedCloudPath.pathTime + 0.25f);

		RevealDiagonalRainbow();
		yield return new WaitForSeconds(diagonalCloudPath.pathTime + 0.25f);

		RevealLastRainbow();
		// Waits 0.05 s less than the first last path, so the voice and rays start just before
		// those clouds finish. lastCloudPaths needs at least one element.
		yield return new WaitForSeconds(lastCloudPaths[0].pathTime - 0.05f);

        // The clip name is the lowercased name plus "_04"; secondary characters also get "-" and
        // the name again, so a name "Ab" gives "ab_04-ab".
        if (SaveManager.IsSecondaryCharacter(ponyName)) {
            SoundManager.PlayVoiceOver(ponyName.ToLower() + "_04-" + ponyName.ToLower(), ponyName);
        } else {
            SoundManager.PlayVoiceOver(ponyName.ToLower() + "_04", ponyName);
        }

		rays.gameObject.SetActive(true);
		
		// From() starts the rays' parent at y scale 0 and grows it back to its current scale over
		// 1 s after a 0.25 s delay, overshooting slightly.
		rays.parent.DOScale(new Vector3(1, 0, 1), 1).SetDelay(0.25f).SetEase(Ease.OutBack).From();

		yield return new WaitForSeconds(3.25f);

		white.gameObject.SetActive(true);
		// From() starts the white sprite at alpha 0 and brings it up to its current alpha over
		// 0.25 s.
		DOTween.ToAlpha(() => white.color, x => white.color = x, 0f, 0.25f).SetEase(Ease.InQuad).From();

		yield return new WaitForSeconds(1f);

		if (OnComplete != null)
			OnComplete();
	}

	/// <summary>
	/// The three curved bands are revealed one after another in a Sequence, back then middle then
	/// front. Each OnStart enables its mask and rainbow only when that slide begins, so later bands
	/// stay hidden until their turn.
	/// </summary>
	void RevealCurvedRainbow() {
		curvedCloudPath.FollowPath();

		curvedRainbowTwinkles.gameObject.SetActive(true);
		foreach(Transform twinkleholder in curvedRainbowTwinkles) {
			Twinkle twinkle = twinkleholder.GetComponent<Twinkle>();
			if (twinkle != null) {
				// The twinkles fade in over 0.5 s alongside the mask sequence rather than as part
				// of it.
				DOTween.ToAlpha(() => twinkle.sprite.color, x => twinkle.sprite.color = x, 1f, 0.5f)
					.SetEase(Ease.InOutQuad);
			}
		}

		Sequence seq = DOTween.Sequence();
		seq.Append(
			maskBack
				.DOLocalMove(maskBackEnd, curvedCloudPath.pathTime * maskBackTime, false)
				.SetEase(Ease.Linear)
				.OnStart(delegate() { EnableMask(maskBack, rainbowBack); })
				.OnComplete(delegate() { DisableMask(maskBack); })
		);
		seq.Append(
			maskMiddle
				.DOLocalMove(maskMiddleEnd, curvedCloudPath.pathTime * maskMiddleTime, false)
				.SetEase(Ease.Linear)
				.OnStart(delegate() { EnableMask(maskMiddle, rainbowMiddle); })
				.OnComplete(delegate() { DisableMask(maskMiddle); })
		);
		seq.Append(
			maskFront
				.DOLocalMove(maskFrontEnd, curvedCloudPath.pathTime * maskFrontTime, false)
				.SetEase(Ease.Linear)
				.OnStart(delegate() { EnableMask(maskFront, rainbowFront); })
				.OnComplete(delegate() { DisableMask(maskFront); })
		);
		seq.Play();
	}

	void RevealDiagonalRainbow() {
		diagonalCloudPath.FollowPath();

		// The diagonal mask is enabled at once, not on tween start, because it is the only slide
		// in this step.
		EnableMask(maskDiagonal, rainbowDiagonal);
		maskDiagonal.DOLocalMove(maskDiagonalEnd, diagonalCloudPath.pathTime * maskDiagonalTime, false)
			.SetEase(Ease.Linear)
			.OnComplete(delegate() { DisableMask(maskDiagonal); });
	}

	void RevealLastRainbow() {
		// All last paths start together, but only the first one's pathTime sets the mask duration
		// and the coroutine wait.
		foreach(CloudPath path in lastCloudPaths) {
			path.FollowPath();
		}

		EnableMask(maskLast, rainbowLast);
		maskLast.DOLocalMove(maskLastEnd, lastCloudPaths[0].pathTime * maskLastTime, false)
			.SetEase(Ease.Linear)
			.OnComplete(delegate() { DisableMask(maskLast); });
		lastRainbowTwinkles.gameObject.SetActive(true);
		foreach(Transform twinkleholder in lastRainbowTwinkles) {
			Twinkle twinkle = twinkleholder.GetComponent<Twinkle>();
			if (twinkle != null) {
				DOTween.ToAlpha(() => twinkle.sprite.color, x => twinkle.sprite.color = x, 1f, 0.5f)
					.SetEase(Ease.InOutQuad);
			}
		}
	}

	void EnableMask(Transform mask, GameObject rainbow) {
		mask.gameObject.SetActive(true);
		rainbow.SetActive(true);
	}
	
	void DisableMask(Transform mask) {
		// When the final mask finishes, the name scales from zero to full size over 0.5 s. The
		// scale is zeroed before activation so the name never shows at full size first.
		if (mask == maskLast) {
			ponyname.transform.localScale = Vector3.zero;
			ponyname.transform.DOScale(Vector3.one, 0.5f).SetEase(Ease.OutBack);
			ponyname.gameObject.SetActive(true);
		}
		// Only the mask is hidden; the rainbow it uncovered stays visible.
		mask.gameObject.SetActive(false);
	}
}
