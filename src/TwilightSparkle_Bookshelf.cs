/*
 * Launches one tinted flying book per Animate call and ignores calls while a book is still in
 * flight. The book grows from zero scale at a random height while moving outward, then flies off
 * in a random direction. The completion of the DOTween sequence destroys the book and clears
 * isActive.
 */
using UnityEngine;
using DG.Tweening;

public class TwilightSparkle_Bookshelf : LandingInteraction
{
	public GameObject BookPrefab;

	private bool isActive;

	private Color[] colors = new Color[]
	{
		new Color(212/255f, 156/255f, 49/255f, 1f),
		new Color(193/255f, 228/255f, 103/255f, 1f),
		new Color(157/255f, 99/255f, 214/255f, 1f),
		new Color(67/255f, 207/255f, 88/255f, 1f),
		new Color(220/255f, 81/255f, 148/255f, 1f),
	};
	
	/// <summary>
	/// Target X scale of the book's grow-in tween.
	/// </summary>
	public float scaleX = 1f;

	#region Functions
	protected override void Animate ()
	{
		AnimateComplete();
		
		SpawnBook();
	}
	
	private void SpawnBook ()
	{
		if (isActive)
		{
			return;
		}
		
		isActive = true;
		
		SoundManager.PlaySound ("sfx_landing_s2_twilight_03", HostPony);
		
		GameObject obj = Instantiate(BookPrefab) as GameObject;
		obj.name = "FlyingBook";
		obj.transform.parent = transform;
		obj.transform.localPosition = new Vector3(0f, Random.Range(-100, 100), -15f);
		obj.transform.localScale = Vector3.zero;

		FateAnimator fate = obj.GetComponent<FateAnimator>();
		fate.tint = true;
		fate.tintColor = colors[Random.Range(0, colors.Length)];

		fate.SetLayerShouldTint("Blurs", false);
		fate.SetLayerShouldTint("Flappy Book Tint", true);
		fate.SetLayerShouldTint("Flappy Book", false);
		
		// Direction from the shelf toward a random point 250 to 500 units up the world y axis;
		// assigning to a Vector2 drops z.
		Vector2 dir = new Vector3(0, Random.Range(250, 500), 0) - transform.position;
		dir.Normalize();
		
		Vector2 randomDir = Quaternion.Euler(0, 0, Random.Range(0, 360)) * Vector3.up;
		
		Sequence sequence = DOTween.Sequence();
		sequence.OnComplete( ()=>
		{
			KillObject(obj);
		});
		
		// Join runs the outward move alongside this scale. The second Append starts the fly-off
		// after both, for a total of 2 + 4 = 6 seconds.
		sequence.Append(obj.transform.DOScale(new Vector3(scaleX, 1, 1), 1).SetEase(Ease.OutBack));
		
		sequence.Join(obj.transform.DOMove(dir * (float)Random.Range(400, 800), 2).SetEase(Ease.OutBack).SetRelative(true));
		// Moves 2850 units relative to the current position along randomDir, easing in with a
		// back-swing.
		sequence.Append(obj.transform.DOMove(randomDir * 2850, 4).SetEase(Ease.InBack).SetRelative(true));
		
		sequence.Play();
	}
		
	private void	KillObject (GameObject obj)
	{
		isActive = false;
		
		Destroy(obj);
	}
	#endregion
}
