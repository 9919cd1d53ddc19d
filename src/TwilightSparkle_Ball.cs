/*
 * Spawns one tinted firework above the ball when the ball's own Fate animation passes 2.16
 * seconds, and destroys the firework when its sequence completes. didSpawn limits this to one
 * spawn per play. It is cleared when the ball's animation completes.
 */
using UnityEngine;

public class TwilightSparkle_Ball : LandingFateInteraction
{
	public GameObject FireworkPrefab;
	
	private Color[] fireworkColors = new Color[]
	{
		new Color(1f, 244/255f, 117/255f, 1f),
		new Color(1f, 193/255f, 77/255f, 1f),
		new Color(100/255f, 247/255f, 122/255f, 1f),
		new Color(126/255f, 214/255f, 1f, 1f),
		new Color(247/255f, 142/255f, 1f, 1f),
	};
	
	private bool didSpawn = false;

	#region Functions
	private void SpawnFirework ()
	{
		GameObject firework = Instantiate(FireworkPrefab) as GameObject;
		firework.name = "Firework";
		
		// World position 135 units above the ball and one unit nearer on z, so the firework draws
		// in front of it.
		firework.transform.position = new Vector3(transform.position.x, transform.position.y + 135, transform.position.z - 1);
		
		firework.transform.localScale = Vector3.one * Random.Range(1.5f, 2f);
			
		FateAnimator fateFirework = firework.GetComponent<FateAnimator>();
		fateFirework.tint = true;
		fateFirework.tintColor = fireworkColors[Random.Range(0, fireworkColors.Length)];
		
		fateFirework.Play("Splode", 0);
		
		fateFirework.AnimationCompleted += AnimComplete;
	}
	
	private void AnimComplete(FateAnimator fateAnim, FateSequenceData fateData)
	{
		// Only spawned fireworks subscribe to this handler, so any completion destroys the
		// firework that raised it.
		Destroy(fateAnim.gameObject);
	}
	
	protected override void HandleAnimationComplete (FateAnimator animator, FateSequenceData sequence)
	{
		didSpawn = false;
		
		base.HandleAnimationComplete (animator, sequence);
	}
	
	protected override void Update ()
	{
		FateAnimator fate = GetComponent<FateAnimator>();
		
		if (!didSpawn && fate.currentSequenceTime >= 2.16f && fate.IsPlaying())
		{
			didSpawn = true;
			
			SpawnFirework();
		}
		
		base.Update ();
	}
	#endregion
}
