/*
 * Cycles a bobbing cloud through None, Rain, Sun and Snow on each click, wrapping back to None. A
 * click shrinks the cloud; ChangeState then grows it back while swapping the visible effects.
 * Animating blocks further clicks until the grow tween finishes. Each state's looping sound sits
 * at the same index and is stopped before the next one starts. While it rains, Update spawns
 * randomly placed ripples that destroy themselves when their animation ends.
 */
using UnityEngine;
using DG.Tweening;

public class RainbowDash_Centerpiece : Centerpiece {

	string[] CloudStates = new string[]{
		"None"
		,"Rain"
		,"Sun"
		,"Snow"
	};

	/// <summary>
	/// Indexed in step with CloudStates; index 0 is the empty name used for None.
	/// </summary>
	string[] SFXName = new string[] {
		string.Empty
		, "sfx_centertable_rainbowdash_02"
		, "sfx_centertable_rainbowdash_02a"
		, "sfx_centertable_rainbowdash_02b"
	};
	
	public Transform Cloud;
	public GameObject[] Rain;
	public GameObject[] Sun;
	public GameObject[] Snow;
	public GameObject Ripple;
	float rainTimer;
	bool Animating = false;
	int CloudState = 0;	
	
	float animTime = 0.5f;

	protected override void Start()
	{
		HostPony = MainController.instance.CurrentPlayers[0];
		// Bobs the cloud 25 units down and back forever, relative to where it starts.
		Cloud.DOLocalMoveY(-25f, 3).SetEase(Ease.InOutCubic).SetRelative().SetLoops(-1, LoopType.Yoyo);
		base.Start();
	}

	protected override void HandleOnClickUIItem (tk2dUIItem clickedItem)
	{
		if (Animating) return;
		
		Animating = true;
		
		SoundManager.StopSound(SFXName[CloudState], HostPony);
		CloudState++;
		
		if (CloudState >= CloudStates.Length)
			CloudState = 0;
		
		SoundManager.PlaySound(SFXName[CloudState], HostPony);
		
		if (CloudStates[CloudState] == "Rain")
		{
			// The first ripple comes 3 seconds after rain starts; Update then spawns one every 0.1
			// to 0.25 seconds.
			rainTimer = 3f;
		}
		
		Cloud.DOScale(Vector3.one*0.75f , animTime).SetEase(Ease.InBack).OnComplete(ChangeState);
		base.HandleOnClickUIItem(clickedItem);
	}

	void DisableStates()
	{
		Cloud.GetComponent<tk2dSprite>().SetSprite("Cloud-Idle");
		
		foreach(GameObject rain in Rain)
		{
			rain.SetActive(false);
		}
		
		foreach(GameObject sun in Sun)
		{
			// Children of the Rays object shrink to zero width and are deactivated only when their
			// tween ends, so the rays visibly retract; Kill stops any grow tween still running on
			// them.
			if(sun.name == "Rays")
			{
				foreach(Transform point in sun.transform)
				{
					GameObject ray = point.gameObject;
					
					DOTween.Kill(point, false);
					point.DOScaleX(0, animTime).SetEase(Ease.OutCubic)
						.OnComplete(()=> SetActive(ray));
				}
			}
			else
			{
				sun.SetActive(false);
			}
		}
		
		foreach(GameObject snow in Snow)
		{
			snow.SetActive(false);
		}
	}

	/// <summary>
	/// Only deactivates the object; it serves as the completion callback for retracting rays.
	/// </summary>
	void SetActive(GameObject obj)
	{
		obj.SetActive(false);
	}
	
	void EnableState(){
		switch(CloudStates[CloudState])
		{
		case "Rain":
			Cloud.GetComponent<tk2dSprite>().SetSprite("Cloud-Rain");
			foreach(GameObject rain in Rain)
			{
				rain.SetActive(true);
			}
			break;
		case "Sun":
			foreach(GameObject sun in Sun)
			{
				if(sun.name == "Rays")
				{
					foreach(Transform point in sun.transform)
					{
						DOTween.Kill(point, false);
						// Rays start at zero width so the tween can grow them to full width.
						point.localScale = new Vector3(0,1,1);
						point.DOScaleX(1, animTime).SetEase(Ease.OutCubic);
						point.gameObject.SetActive(true);
					}
				}
				sun.SetActive(true);
			}
			break;
		case "Snow":
			Cloud.GetComponent<tk2dSprite>().SetSprite("Cloud-Snow");
			foreach(GameObject snow in Snow)
			{
				snow.SetActive(true);
			}
			break;
		}
	}

	void ChangeState(){
		Cloud.DOScale(Vector3.one, animTime).SetEase(Ease.OutBack).OnComplete(AnimationComplete);
		// Old effects are cleared before the new state's effects are enabled; None enables nothing
		// and keeps the idle sprite.
		DisableStates();
		EnableState();
	}

	void AnimationComplete()
	{
		Animating = false;
	}
	
	void SpawnRipple()
	{
		GameObject g = Instantiate(Ripple) as GameObject;
		g.name = "Ripple";
		g.transform.parent = transform;
		
		// Placed in world space after parenting, at a random x within ±1425 and y within ±768, at
		// depth 100.
		g.transform.position = new Vector3(UnityEngine.Random.Range(-1425, 1425), UnityEngine.Random.Range(-768, 768), 100);
		g.transform.localScale = Vector3.one * UnityEngine.Random.Range(0.5f, 1f);
		g.transform.localRotation = Quaternion.Euler(0,0, UnityEngine.Random.Range(0, 360));
		g.GetComponent<tk2dSpriteAnimator>().Play();
		
		g.GetComponent<tk2dSpriteAnimator>().AnimationCompleted += RippleComplete;
	}
	
	void RippleComplete(tk2dSpriteAnimator anim, tk2dSpriteAnimationClip clip)
	{
		Destroy(anim.gameObject);
	}
	
	void Update () {
		if(CloudStates[CloudState] != "Rain")
			return;
		
		rainTimer -= Time.deltaTime;
		
		if(rainTimer <= 0)
		{			
			rainTimer = UnityEngine.Random.Range(0.1f, 0.25f);
			SpawnRipple();
		}
	}
}
