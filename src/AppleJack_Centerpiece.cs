/*
 * Runs a toggleable "disco" on the centre table: a looping track plus six staggered dots, each
 * sweeping a quarter-circle arc while a randomly chosen light child fades in and out with it. Each
 * finished dot spawns a replacement, so six stay in flight until a click stops the disco. Stopping
 * kills the tweens keyed by each light and destroys every Dot child. HostPony must be set before
 * the first sound plays, which Start does.
 */
using UnityEngine;
using DG.Tweening;
using Path = DG.Tweening.Plugins.Core.PathCore.Path;

public class AppleJack_Centerpiece : Centerpiece 
{
	public GameObject Dot;

	private bool disco = false;

	protected override void Start()
	{
		// Set before StartDisco because its sound call passes HostPony.
		HostPony = MainController.instance.CurrentPlayers[0];
		StartDisco();
		
		base.Start();
	}

	protected override void HandleOnClickUIItem(tk2dUIItem clickedItem)
	{
		if(disco)
		{
			StopDisco();
		}
		else
		{
			StartDisco();
		}

		base.HandleOnClickUIItem(clickedItem);
	}

	void StartDisco()
	{
		SoundManager.PlaySound("sfx_centertable_applejack_01a", HostPony, false, true, 0f, 1, 0.25f, true);
		disco = true;
		SpawnDot();
		// The 0–1 s delays stagger the six dots so they don't all appear at once.
		SpawnDot(0.2f);
		SpawnDot(0.4f);
		SpawnDot(0.6f);
		SpawnDot(0.8f);
		SpawnDot(1);
	}

	void StopDisco()
	{
		SoundManager.StopSound("sfx_centertable_applejack_01a", HostPony);
		disco = false;

		// Destroy is deferred to the end of the frame, so iterating children while destroying them
		// is fine; non-Dot children are expected to carry a tk2dSprite.
		foreach(Transform t in transform)
		{
			if(t.name == "Dot")
			{
				Destroy(t.gameObject);
			}
			else
			{
				tk2dSprite s = t.GetComponent<tk2dSprite>();
				// The sequence's id is this sprite, so killing it also stops the dot's path;
				// OnComplete isn't run on a plain kill, so no new dot respawns.
				DOTween.Kill(s);
				s.color = new Color(1,1,1,0);
			}
		}
	}

	void SpawnDot(float delay = 0)
	{
		float time = Random.Range(2f, 3f);
		Transform t = transform.GetChild(Random.Range(0, transform.childCount));
		tk2dSprite s = t.GetComponent<tk2dSprite>();
		// Loops until an idle light child turns up, so it never ends if every light is tweening.
		while(t.name == "Dot" || DOTween.IsTweening(s))
		{
			t = transform.GetChild(Random.Range(0, transform.childCount));
			s = t.GetComponent<tk2dSprite>();
		}
		
		// Make sure we're cleared
		DOTween.Kill(s);
		s.color = new Color(1,1,1,0);

		t.gameObject.SetActive(true);
		float depth = -10;
		
		float Radius = Random.Range(300,800);
		float Angle = Random.Range(0,360);
		// Rotating up by Angle about z gives the start point; +45 and +90 give the path points.
		// For example, Angle 30 and Radius 400 start at 30° and pass through 75° and 120°, all 400
		// units out.
		Vector3 pos1 = Quaternion.Euler(0, 0, Angle) * Vector3.up * Radius;
		Vector3 pos2 = Quaternion.Euler(0, 0, Angle + 45) * Vector3.up * Radius;
		Vector3 pos3 = Quaternion.Euler(0, 0, Angle + 90) * Vector3.up * Radius;
		int sign1 = 1;
		int sign2 = 1;
		if(Random.value > 0.5f)
			sign1 = -1;
		if(Random.value > 0.5f)
			sign2 = -1;

		GameObject go = Instantiate(Dot) as GameObject;
		go.name = "Dot";
		// Dot is parented here; later spawns skip it when picking a light child.
		go.transform.parent = transform;
		go.transform.localPosition = new Vector3(pos1.x, pos1.y, depth);
		go.transform.localScale = Vector3.one * Random.Range(0.75f, 1.5f);
		tk2dSprite dot = go.GetComponent<tk2dSprite>();
		dot.color = new Color(1,1,1,0);
		
		Vector3[] path = new Vector3[2]{ new Vector3(pos2.x, pos2.y, depth), new Vector3(pos3.x, pos3.y, depth)};
		
		Sequence sequence = DOTween.Sequence();
		// Keying the sequence by the light sprite makes IsTweening(s) report the light busy for
		// the whole run, including the delay.
		sequence.SetId(s);
		sequence.OnComplete(() => DestroyObject(go));
		sequence.AppendInterval(delay);
		sequence.Append(go.transform.DOLocalPath(path, time, PathType.CatmullRom, PathMode.Ignore, 10).SetEase(Ease.Linear));
		// Two yoyo loops of half the time take the light 0→1→0 over the full path; the dot below
		// goes 0→0.5→0 alongside it.
		sequence.Join(DOTween.ToAlpha(() => s.color, x => s.color = x, 1, time * 0.50f).SetLoops(2, LoopType.Yoyo).SetEase(Ease.Linear));
		sequence.Join(DOTween.ToAlpha(() => dot.color, x => dot.color = x, 0.5f, time * 0.50f).SetLoops(2, LoopType.Yoyo).SetEase(Ease.Linear));
		sequence.Play();
	}

	private void DestroyObject(GameObject obj)
	{
		Destroy(obj);
		SpawnDot();
	}
}
