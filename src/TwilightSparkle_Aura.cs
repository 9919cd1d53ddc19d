/*
 * Pairs two aura toggles. Tapping either aura item, or a random Animate call, switches that aura
 * on or off. When both are visible at once, CheckBurst plays the burst's "Fireworks" sequence,
 * whose completion spawns 5 to 10 staggered fireworks and then a heart. The heart coroutine hides
 * the burst and both auras so the cycle can start again. AnimComplete serves both the burst and
 * every spawned firework, which it tells apart by GameObject name.
 */
using UnityEngine;
using System.Collections;

public class TwilightSparkle_Aura : LandingFateInteraction
{
	public GameObject FireworkPrefab;
	public GameObject FireworkHeartPrefab;
	
	public Transform FireworkSpawn;

	public tk2dUIItem AuraLeft;
	public tk2dUIItem AuraRight;
	
	public FateAnimator FateAuraLeft;
	public FateAnimator FateAuraRight;
	public FateAnimator FateAuraBurst;
	
	/// <summary>
	/// Set in CheckBurst and cleared in SpawnHeart; while it is true, AnimateObj ignores all
	/// toggles.
	/// </summary>
	private bool isBursting;

	#region Functions
	protected override void Setup ()
	{
		Reset();
		
		FateAuraBurst.AnimationCompleted += AnimComplete;
		
		base.Setup();
	}
	
	protected override void AddHandlers ()
	{
		AuraLeft.OnDownUIItem += this.HandleOnDownUIItem;
		AuraRight.OnDownUIItem += this.HandleOnDownUIItem;
	}
	
	protected override void RemoveHandlers ()
	{
		AuraLeft.OnDownUIItem -= this.HandleOnDownUIItem;
		AuraRight.OnDownUIItem -= this.HandleOnDownUIItem;
	}
	
	protected override void HandleOnDownUIItem (tk2dUIItem obj)
	{
		// Relies on the tapped item's GameObject being named "AuraLeft" or "AuraRight", the same
		// strings AnimateObj switches on.
		AnimateObj(obj.name);
		
		AnimateComplete();
	}
	
	protected override void Animate ()
	{
		string[] types = new string[]{"AuraLeft", "AuraRight"};
		
		AnimateObj(types[Random.Range(0, types.Length)]);
		
		AnimateComplete();
	}
	
	private void AnimComplete(FateAnimator fateAnim, FateSequenceData fateData)
	{
		if (fateAnim.name == "AuraBurst")
		{
			switch (fateData.name)
			{
				case "Fireworks":
					SpawnFireworks();
					break;
			}
		}
		else if (fateAnim.name == "Firework")
		{
			switch (fateData.name)
			{
				case "Splode":
					// Fireworks and the heart are both named "Firework", so each is destroyed here
					// when its "Splode" sequence ends.
					Destroy(fateAnim.gameObject);
					break;
			}
		}
	}
	
	private IEnumerator SpawnFirework (int i, float delay)
	{
		yield return new WaitForSeconds(delay);
		
		Color[] fireworkColors = new Color[]
		{
			new Color(100/255f, 236/255f, 1f, 1f),
			new Color(1f, 132/255f, 186/255f, 1f),
		};
		
		GameObject firework = Instantiate(FireworkPrefab) as GameObject;
		firework.name = "Firework";
		firework.transform.parent = FireworkSpawn;
		
		// The first firework sits at the spawn center; the rest scatter up to 200 units around it.
		if (i == 0)
		{
			firework.transform.localPosition = new Vector3(0, 0, -1);
			firework.transform.localScale = Vector3.one * Random.Range(1f, 1.5f);
		}
		else
		{
			firework.transform.localPosition = new Vector3(Random.Range(-200, 200), Random.Range(-200, 200), -1);
			firework.transform.localScale = Vector3.one * Random.Range(.75f, 1.5f);
		}
		
		FateAnimator fate = firework.GetComponent<FateAnimator>();
		fate.tint = true;
		fate.tintColor = fireworkColors[Random.Range(0, fireworkColors.Length)];
		
		fate.Play("Splode", 0);
		
		fate.AnimationCompleted += AnimComplete;
	}
	
	private IEnumerator SpawnHeart (float delay)
	{
		yield return new WaitForSeconds(delay);
		
		SoundManager.PlaySound("sfx_landing_s2_twilight_04_3", HostPony);
		
		GameObject heartObj = Instantiate(FireworkHeartPrefab) as GameObject;
		heartObj.name = "Firework";
		heartObj.transform.parent = FireworkSpawn;
		
		heartObj.transform.localPosition = Vector3.zero;
		
		FateAnimator fateHeart = heartObj.GetComponent<FateAnimator>();
		
		fateHeart.Play("Splode", 0);
		
		fateHeart.AnimationCompleted += AnimComplete;
		
		// Clearing isBursting only when the heart appears keeps toggles blocked through the whole
		// firework display.
		isBursting = false;
		FateAuraBurst.visible = false;
		FateAuraBurst.Stop();
		
		Reset();
	}
	
	private void SpawnFireworks ()
	{
		SoundManager.PlaySound("sfx_landing_s2_twilight_04_2", HostPony);
		
		int count = 0;
		
		// Random.Range(5, 11) is evaluated again on each pass of the loop test, so the first five
		// fireworks always spawn and later ones depend on each new roll.
		for (int i = 0; i < Random.Range(5, 11); i++)
		{
			StartCoroutine(SpawnFirework(i, (i * .2f)));
			
			count++;
		}
		
		// The extra count pushes the heart past the last firework. With 6 fireworks, the last
		// starts at 1.0s and the heart at 7 * .25 = 1.75s.
		count++;
		
		StartCoroutine(SpawnHeart(count * .25f));
	}
	
	private void CheckBurst ()
	{
		if (FateAuraLeft.visible && FateAuraRight.visible)
		{
			isBursting = true;
			
			FateAuraBurst.visible = true;
			
			FateAuraBurst.Play("Fireworks", 0);
		}
	}
	
	private void Reset ()
	{
		FateAuraLeft.visible = false;
		FateAuraRight.visible = false;
		FateAuraBurst.visible = false;
	}
	
	private void AnimateObj (string type)
	{
		if (isBursting)
		{
			return;
		}
		
		switch (type)
		{
			case "AuraLeft":
				// Each aura is a toggle: a tap on an aura that is already visible hides and stops
				// it instead.
				if (!FateAuraLeft.visible)
				{
					SoundManager.PlaySound("sfx_landing_s2_twilight_04_1", HostPony);
					
					FateAuraLeft.visible = true;
					FateAuraLeft.Play("AuraLoop", 0, FateLoopType.Loop);
				}
				else
				{
					FateAuraLeft.visible = false;
					FateAuraLeft.Stop();
				}
				break;
				
			case "AuraRight":
				if (!FateAuraRight.visible)
				{
					SoundManager.PlaySound("sfx_landing_s2_twilight_04_1", HostPony);
					
					FateAuraRight.visible = true;
					FateAuraRight.Play("AuraLoop", 0, FateLoopType.Loop);
				}
				else
				{
					FateAuraRight.visible = false;
					FateAuraRight.Stop();
				}
				break;
		}
		
		CheckBurst();
	}
	#endregion
}
