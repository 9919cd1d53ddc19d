/*
 * While the mouse button is held, casts a 3D ray from the pointer's world position and rings every
 * chime it hits. Ringing plays a sound numbered by list order, a Shine animation and a swing
 * sequence. A chime that is already swinging is skipped until its sequence ends.
 */
using UnityEngine;
using DG.Tweening;
using System.Collections.Generic;

public class Rarity_Chimes : MonoBehaviour
{
	public Camera cam;
	public List<Transform> chimes;

	private List<Transform> isPlaying = new List<Transform>();
	
	private void Update()
	{
		if (Input.GetMouseButton(0))
		{
			CheckRaycast();
		}
	}
	
	private void CheckRaycast()
	{
		Vector3 mouse = cam.ScreenToWorldPoint(Input.mousePosition);
		RaycastHit[] hits = Physics.RaycastAll(mouse, Vector3.back);
		foreach(RaycastHit h in hits)
		{
			if (chimes.Contains(h.collider.transform))
			{
				AnimateChime(h.collider.transform);
			}
		}
	}

	private void AnimateChime(Transform t)
	{
		// This guard stops a held button from retriggering the same chime every frame.
		if (isPlaying.Contains(t))
			return;

		isPlaying.Add(t);

		string pony = MainController.instance.CurrentPlayers[0];
		// The chime at index 0 plays the sound ending in _1.
		SoundManager.PlaySound("sfx_landing_s2_rarity_01_" + (chimes.IndexOf(t)+1) , pony);

		FateAnimator anim = t.Find("Fate").GetComponent<FateAnimator>();
		anim.Play("Shine", 0f);

		Sequence seq = DOTween.Sequence();
		seq.OnComplete(()=>{ RemovePlaying(t); });
		seq.Append (t.DOLocalRotate(new Vector3(0f, 0f, 10f), 0.25f).SetEase(Ease.OutCubic));
		// Yoyo with two loops swings from 10 to -10 and back, 0.5 s each, so the whole swing lasts
		// 0.25 + 1 + 0.25 = 1.5 s.
		seq.Append (t.DOLocalRotate(new Vector3(0f, 0f, -10f), 0.5f).SetEase(Ease.InOutCubic).SetLoops(2, LoopType.Yoyo));
		seq.Append (t.DOLocalRotate(new Vector3(0f, 0f, 0f), 0.25f).SetEase(Ease.InCubic));
		seq.Play();
	}

	private void RemovePlaying(Transform t)
	{
		isPlaying.Remove (t);
	}
}
