/*
 * A tap fades in a rainbow spotlight and swings it through three random angles between 0 and 90
 * degrees before it fades out. While the player drags, the spotlight follows the touch instead,
 * and releasing ends the show. Either path starts the same sound, and AnimateComplete stops it.
 */
using UnityEngine;
using DG.Tweening;

public class RainbowDash_Spotlight : LandingInteraction {
	
	public Camera cam;
	public Transform body;
	public tk2dSlicedSprite rainbow;
	
	protected override void Setup()
	{
		base.Setup();
		// Zero duration hides the rainbow instantly at setup.
		Off(0);
	}
	
	protected override void Animate()
	{
		if (!Animating)
		{
			Animating = true;
			// When a drag is already under way, the random sweep is skipped and only the fade-in
			// runs.
			if(!interacting)
			{
				SoundManager.PlaySound("sfx_landing_rainbowdash_04", HostPony, false, true, 0f, 1f, 0.5f, true);
				Sequence animateRainbow = DOTween.Sequence();
				
				animateRainbow.Append(body.DOLocalRotate(Vector3.forward * Random.Range(0, 90f), Random.Range(0.5f,1.5f)).SetEase(Ease.InOutQuad));
				animateRainbow.Append(body.DOLocalRotate(Vector3.forward * Random.Range(0, 90f), Random.Range(0.5f,1.5f)).SetEase(Ease.InOutQuad));
				animateRainbow.Append(body.DOLocalRotate(Vector3.forward * Random.Range(0, 90f), Random.Range(0.5f,1.5f)).SetEase(Ease.InOutQuad));
				animateRainbow.OnComplete(AnimateComplete);
				
				animateRainbow.Play();
			}
			On();
		}
		
	}

	protected override void AnimateComplete()
	{
		base.AnimateComplete();
		SoundManager.StopSound("sfx_landing_rainbowdash_04", HostPony);
		Off();
	}
	
	protected override void StartInteracting()
	{
		base.StartInteracting();
		SoundManager.PlaySound("sfx_landing_rainbowdash_04", HostPony, false, true, 0f, 1f, 0.5f, true);
	}
			
	protected override void UpdateInteraction()
	{
		if (interacting)
		{
			Vector2 direction = cam.ScreenToWorldPoint(interactionItem.Touch.position) - body.position;
			float angle = Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg;
			// The angle is measured from +X toward the touch and held between -15 and 170 degrees;
			// a touch straight below, at -90, gives -15.
			angle = Mathf.Clamp(angle, -15, 170);
			
			body.localRotation = Quaternion.Euler(Vector3.forward * angle);
		}
	}
	
	protected override void StopInteracting()
	{
		base.StopInteracting();
		AnimateComplete();
	}

	void Off(float t=0.25f)
	{
		DOTween.ToAlpha(()=> rainbow.color, x=> rainbow.color = x, 0, t).SetEase(Ease.InOutQuad);
	}

	void On(float t=0.25f)
	{
		DOTween.ToAlpha(()=> rainbow.color, x=> rainbow.color = x, 0.8f, t).SetEase(Ease.InOutQuad);
	}
}
