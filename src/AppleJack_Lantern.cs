/*
 * Plays the lantern surprise: ducks the scene music, plays its sound and spins a burst of rays.
 * After two seconds it restores the music and reports completion. A static instance lets
 * AppleJack_MusicBox refuse to start while this runs, and this class checks that box's instance in
 * turn.
 */
using UnityEngine;
using System.Collections;

using DG.Tweening;

using Path = DG.Tweening.Plugins.Core.PathCore.Path;

public class AppleJack_Lantern : LandingInteraction 
{
	public Transform Rays;

	private static AppleJack_Lantern _instance;
	public static AppleJack_Lantern instance
	{
		get
		{
			return _instance;
		}
	}
	
	private void Awake()
	{
		// The last Awake wins; the music box reads this to block overlap.
		_instance = this;	
	}

	protected override void OnDisable()
	{
		// Stops the surprise sound so it doesn't outlive the disabled lantern.
		SoundManager.StopSound("sfx15_aj_surprise2", HostPony);

		base.OnDisable();
	}

	IEnumerator FadeMusicIn()
	{
		yield return new WaitForSeconds(2);
		SoundManager.Instance.StartCoroutine(SoundManager.Instance.xFadeMusic(MainController.instance.GetCurrentSceneMusic(string.Empty), false, -1f));
		Animating = false;
		AnimateComplete();
	}

	protected override void Animate()
	{
		// Requires AppleJack_MusicBox.instance to exist; the two surprises never run together.
		if(Animating || AppleJack_MusicBox.instance.Animating)
		{
			return;
		}

		Animating = true;

		SoundManager.Instance.StartCoroutine(SoundManager.Instance.xFadeMusic(MainController.instance.GetCurrentSceneMusic(string.Empty), false, 0.175f));
		// Stopping before playing restarts the sound instead of layering a second copy.
		SoundManager.StopSound("sfx15_aj_surprise2", HostPony);
		SoundManager.PlaySound("sfx15_aj_surprise2", HostPony, true);

		StartCoroutine(FadeMusicIn());

		foreach(Transform t in Rays)
		{
			tk2dSprite sprite = t.GetComponent<tk2dSprite>();
			t.localScale = Vector3.zero;

			// The first rotation runs 1 s from the start, so the second phase begins at 1 s: each
			// ray grows and brightens to 0.5 over 0.5 s, then shrinks and fades while turning
			// another 180°, 360° and 2 s in all, matching FadeMusicIn's wait.
			Sequence sequence = DOTween.Sequence();
			sequence.Append(DOTween.ToAlpha(() => sprite.color, x => sprite.color = x, 0.5f, 0.5f).SetEase(Ease.OutQuad));
			sequence.Join(t.DOScale(Vector3.one, 0.5f).SetEase(Ease.OutQuad));
			sequence.Join(t.DOLocalRotate(new Vector3(0, 0, 180), 1, RotateMode.LocalAxisAdd).SetEase(Ease.InQuad));
			sequence.Append(t.DOLocalRotate(new Vector3(0, 0, 180), 1, RotateMode.LocalAxisAdd).SetEase(Ease.OutQuad));
			sequence.Join(DOTween.ToAlpha(() => sprite.color, x => sprite.color = x, 0, 1f).SetEase(Ease.OutQuad));
			sequence.Join(t.DOScale(Vector3.zero, 1).SetEase(Ease.OutQuad));
			sequence.Play();
		}
	}
}
