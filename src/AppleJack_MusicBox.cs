/*
 * Plays the music-box surprise: ducks the scene music, plays its sound and starts the "Particle"
 * child's particle system. Ten seconds later it restores the music, clears Animating and reports
 * completion. It won't start while the lantern surprise is running.
 */
using UnityEngine;
using System.Collections;

public class AppleJack_MusicBox : LandingInteraction 
{
	private static AppleJack_MusicBox _instance;
	public static AppleJack_MusicBox instance
	{
		get
		{
			return _instance;
		}
	}
	
	private void Awake()
	{
		_instance = this;
	}

	protected override void OnDisable()
	{
		// Stops the surprise sound when the music box is disabled.
		SoundManager.StopSound("sfx14_aj_surprise1", HostPony);

		base.OnDisable();
	}

	IEnumerator FadeMusicIn()
	{
		yield return new WaitForSeconds(10f);
		SoundManager.Instance.StartCoroutine(SoundManager.Instance.xFadeMusic(MainController.instance.GetCurrentSceneMusic(string.Empty), false, -1f));
		Animating = false;
		AnimateComplete();
	}

	protected override void Animate()
	{
		if(Animating || AppleJack_Lantern.instance.Animating)
		{
			return;
		}

		Animating = true;

		SoundManager.Instance.StartCoroutine(SoundManager.Instance.xFadeMusic(MainController.instance.GetCurrentSceneMusic(string.Empty), false, 0.175f));
		SoundManager.StopSound("sfx14_aj_surprise1", HostPony);
		SoundManager.PlaySound("sfx14_aj_surprise1", HostPony, true);

		StartCoroutine(FadeMusicIn());

		// Expects a child named "Particle" holding a ParticleSystem.
		transform.Find("Particle").GetComponent<ParticleSystem>().Play();
	}
}
