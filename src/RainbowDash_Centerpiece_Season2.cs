/*
 * Turns taps on the centerpiece into a trumpet blast: each tap plays a sound, bounces one trumpet
 * and its cloud if it has one, and launches a puff sprite. The puff grows, drifts, spins, fades
 * and is then destroyed. Trumpets are used in turn, and the turn wraps at the length of
 * PuffPoints, so Trumpets and Clouds need at least that many entries.
 */
using DG.Tweening;
using UnityEngine;

public class RainbowDash_Centerpiece_Season2 : Centerpiece
{
	public GameObject PuffPrefab;
	public Transform[] PuffPoints;
	public FateAnimator[] Trumpets;
	public FateAnimator[] Clouds;
	int currTrumpet;
	/// <summary>
	/// The sound suffix alternates 1, 2, 1, 2, formatted as two digits, so 1 becomes "01".
	/// </summary>
	int currTrumpetSfx = 1;

	protected override void Start()
	{
		HostPony = MainController.instance.CurrentPlayers[0];
		GetComponent<tk2dUIItem>().OnDownUIItem += (System.Action<tk2dUIItem>)this.HandleOnClickUIItem;
	}

	protected override void HandleOnClickUIItem(tk2dUIItem clickedItem)
	{
		PlayTrumpet(currTrumpet);
		currTrumpet++;
		if (currTrumpet >= PuffPoints.Length)
			currTrumpet = 0;

		base.HandleOnClickUIItem(clickedItem);
	}
	
	void PlayTrumpet(int num)
	{
		SoundManager.PlaySound("sfx_centertable_s2_rainbowdash_" + currTrumpetSfx.ToString("00"), HostPony);
		currTrumpetSfx++;
		if (currTrumpetSfx > 2)
		{
			currTrumpetSfx = 1;
		}

		Trumpets[num].Play("Bounce", 0f);
		// A null slot means that trumpet has no cloud to bounce.
		if (Clouds[num] != null)
			Clouds[num].Play("Bounce", 0f);

		GameObject prefab = (GameObject)Instantiate(PuffPrefab);
		prefab.name = "Puff";
		prefab.transform.parent = transform;
		prefab.transform.localPosition = new Vector3(PuffPoints[num].localPosition.x, PuffPoints[num].localPosition.y, -15);
		prefab.transform.localRotation = PuffPoints[num].localRotation;
		prefab.transform.localScale = Vector3.zero;

		prefab.transform.DOScale(Vector3.one, 0.5f).SetEase(Ease.OutBack);
		// SetRelative makes this an offset over 5 s: 400–799 units along the puff's own up, plus
		// up to 300 units either way sideways.
		prefab.transform.DOLocalMove(prefab.transform.up * UnityEngine.Random.Range(400, 800) + transform.right * UnityEngine.Random.Range(-300, 300), 5f).SetEase(Ease.OutCubic).SetRelative(true);
		prefab.transform.DOLocalRotate(new Vector3(0f, 0f, UnityEngine.Random.Range(-180, 180)), 2, RotateMode.LocalAxisAdd).SetEase(Ease.OutCubic);

		tk2dSprite sprite = prefab.GetComponent<tk2dSprite>();
		// After a 3 s delay the alpha fades to 0 over 1 s, then the puff is destroyed about 4 s
		// after it was spawned.
		DOTween.ToAlpha(() => sprite.color, x => sprite.color = x, 0f, 1f).SetEase(Ease.OutCubic).SetDelay(3f).OnComplete(()=>{ KillObject(prefab); });
	}

	void KillObject(GameObject obj)
	{
		Destroy(obj);
	}
}
