/*
 * Charges a clickable orb over ten clicks. Each click raises the counter, tints the overlay more
 * strongly, adds a sparkle at a random spot and plays the sound matching the count. On the tenth
 * click it stops taking clicks, clears the sparkles, brightens the overlay and rays, and spins the
 * orb twice. It then fades them out, and OrbComplete resets the counter and takes clicks again.
 */
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;

public class TwilightSparkle_Centerpiece : Centerpiece {
	
	public tk2dSlicedSprite[] rays;
	public tk2dSprite overlay;
	public GameObject sparkle;
	private int orbCharge;
	private List<GameObject> sparkles = new List<GameObject> ();
	/// <summary>
	/// maxCharge must not exceed the length of SFXName, because each click plays the sound at
	/// orbCharge - 1.
	/// </summary>
	private int maxCharge = 10;
	
	private string[] SFXName = new string[] {"sfx_centertable_twilight_01", "sfx_centertable_twilight_02", "sfx_centertable_twilight_03",
											 "sfx_centertable_twilight_04", "sfx_centertable_twilight_05", "sfx_centertable_twilight_06",
											 "sfx_centertable_twilight_07", "sfx_centertable_twilight_08", "sfx_centertable_twilight_09",
											 "sfx_centertable_twilight_10"};
	
	//Start
	protected override void Start() {
		HostPony = MainController.instance.CurrentPlayers[0];
		SetupRays ();
		base.Start();
	}
	
	//Setup Rays
	private void SetupRays () {
		foreach (tk2dSlicedSprite ray in rays) {
			// The rays start fully transparent and are shown only during the orb animation.
			ray.color = new Color (ray.color.r, ray.color.g, ray.color.b, 0);
		}
	}
	
	//HANDLE ON CLICK
	protected override void HandleOnClickUIItem(tk2dUIItem clickedItem) {
		orbCharge++;
		UpdateCharge ();
		// For example, the third click plays index 2, the third name.
		SoundManager.PlaySound(SFXName[orbCharge - 1] , HostPony);
		if (orbCharge >= maxCharge) {
			// Unsubscribing keeps clicks during the animation from pushing orbCharge past
			// SFXName's range; OrbComplete subscribes again.
			GetComponent<tk2dUIItem>().OnClickUIItem -= HandleOnClickUIItem;
			AnimateOrb ();
		}
		base.HandleOnClickUIItem (clickedItem);
	}
	
	//CLEAN SPARKLES
	private void CleanSparkles () {
		foreach (GameObject sprite in sparkles) {
			Destroy (sprite);
		}
		// A fresh list drops the references to the destroyed sparkles.
		sparkles = new List<GameObject> ();
	}
	
	//ANIMATE ORB
	private void AnimateOrb () {
		
		//Clean the Sparkles
		CleanSparkles ();
		
		//Change the Color of the Sprite
		DOTween.To(()=> overlay.color, x=> overlay.color = x, new Color (1f, 1f, 1f, 0.75f), 0.5f)
		.SetEase(Ease.OutCubic);		
		
		//Change the Rays
		for (int i = 0; i < rays.Length; i++) {
			// The local gives each tween's lambdas their own sprite; reading rays[i] inside them
			// would use i after the loop has ended.
			tk2dSlicedSprite sprite = rays[i];
			DOTween.ToAlpha(()=> sprite.color, x=> sprite.color = x, 1f, 0.5f)
			.SetEase(Ease.OutCubic);
		}
		
		//Rotate the Orb
		Transform Orb = transform.Find("Orb");
		// Two loops of 360 degrees at 2 seconds each take 4 seconds before AnimateComplete starts
		// the fade-out.
		Orb.DOLocalRotate(new Vector3 (0, 0, 360), 2, RotateMode.LocalAxisAdd)
		.SetEase(Ease.Linear)
		.SetLoops(2, LoopType.Restart)
		.OnComplete(AnimateComplete);
	}
	
	//ANIMATE COMPLETE
	private void AnimateComplete () {
		
		//Radiate the Sprite
		DOTween.To(()=> overlay.color, x=> overlay.color = x, new Color (1f, 0f, 1f, 0f), 0.5f)
			.SetEase(Ease.OutCubic)
			.OnComplete(OrbComplete);
		
		//Change the Rays
		for (int i = 0; i < rays.Length; i++) {
			tk2dSlicedSprite sprite = rays[i];
			DOTween.ToAlpha(()=> sprite.color, x=> sprite.color = x, 0f, 0.5f)
			.SetEase(Ease.OutCubic);
		}
		
	}
	
	//Orb Complete
	private void OrbComplete () {
		orbCharge = 0;
		UpdateCharge ();
		GetComponent<tk2dUIItem>().OnClickUIItem += HandleOnClickUIItem;
	}
	
	//Update Charge
	private void UpdateCharge () {
		// For example, 4 clicks give 0.4 and an alpha of 0.3, and 10 clicks give 0.75.
		float percent = (float)orbCharge / (float)maxCharge;
		float alpha = (percent * 0.75f);
		overlay.color = new Color (1f, 0f, 1f, alpha);
		// At zero charge, after OrbComplete, the overlay turns transparent and no sparkle is
		// added.
		if (orbCharge > 0) {
			GameObject spark = (GameObject)Instantiate(sparkle);
			spark.name = "Sparkle";
			spark.transform.parent = transform;
			// The integer Range gives x and y from -150 to 149, just in front on z.
			spark.transform.localPosition = new Vector3 (Random.Range (-150,150), Random.Range (-150,150), -5f);
			sparkles.Add (spark);
		}
	}
}
