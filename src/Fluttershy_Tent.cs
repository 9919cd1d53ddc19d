/*
 * Cycles a tent through four events on successive taps, in the order of Events. Each event plays
 * its sound, opens the flaps, and either shows an animator or launches a bat. The flaps close and
 * the interaction is reported complete when the Bear, Eyes or Treehugger animation ends, or when
 * the bat's flight finishes. Events and sfx are paired by position through currEvent.
 */
using UnityEngine;
using System.Linq;
using System;
using System.Xml.Serialization;
using System.Xml.Schema;
using DarkTonic.MasterAudio;
using TouchScript.Gestures;
using DG.Tweening;
using FateGames;
using Random = UnityEngine.Random;

public class Fluttershy_Tent : LandingInteraction
{
	public FateAnimator[] TentFlaps;
	public FateAnimator Bear;
	public FateAnimator Eyes;
	public FateAnimator Treehugger;
	public GameObject Bat;
	private string[] Events = { "Bear", "Eyes", "TreeHugger", "Bat"};
	private string[] sfx = { "sfx_landing_s2_fluttershy_05_bear", "sfx_landing_s2_fluttershy_05_eyes", "sfx_landing_s2_fluttershy_05_pony", "sfx_landing_s2_fluttershy_05_bat"};
	private int currEvent;
	
	protected override void Setup()
	{
		// Only these three animators report back to AnimComplete; the bat finishes through its own
		// tween callback instead.
		Bear.AnimationCompleted += AnimComplete;
		Eyes.AnimationCompleted += AnimComplete;
		Treehugger.AnimationCompleted += AnimComplete;
		
		// These stay hidden until their event turns them on, and AnimComplete hides them again.
		Bear.gameObject.SetActive(false);
		Eyes.gameObject.SetActive(false);
		Treehugger.gameObject.SetActive(false);
		
		base.Setup();
	}
	protected override void Animate()
	{
		if(!Animating)
		{
			SoundManager.PlaySound(sfx[currEvent], HostPony, true, true);
			
			switch(Events[currEvent])
			{
				case "Bear":
					Bear.gameObject.SetActive(true);
					Bear.Play("OutAndIn");
					OpenFlaps();
					break;
				case "Eyes":
					Eyes.gameObject.SetActive(true);
					Eyes.Play("Eyes");
					OpenFlaps();
					break;
				case "TreeHugger":
					Treehugger.gameObject.SetActive(true);
					Treehugger.Play("Treehugger");
					OpenFlaps();
					break;
				case "Bat":
					SpawnBat();
					OpenFlaps();
					break;
			}
			
			// The index wraps from 3 back to 0, so the fifth tap shows the bear again.
			currEvent++;
			if(currEvent >= Events.Length)
			{
				currEvent = 0;
			}
		}
		
		base.Animate();
	}
	
	private void SpawnBat()
	{
		var spawnpoint = transform.Find("BatSpawn");
		var bat = Instantiate(Bat) as GameObject;
		bat.name = "Bat";
		bat.transform.position = spawnpoint.position;
		
		Sequence seq = DOTween.Sequence();
		// OnComplete is set before any tweens are added, but it fires only after the whole
		// sequence ends.
		seq.OnComplete(()=> BatComplete(bat));
		
		// The first leg moves the bat an integer 401 to 600 left and 100 up over one second; Join
		// runs both moves together.
		seq.Append( bat.transform.DOLocalMoveX(Random.Range(-600,-400), 1f).SetEase(Ease.OutCubic).SetRelative() );
		seq.Join( bat.transform.DOLocalMoveY(100,1f).SetEase(Ease.OutCubic).SetRelative() );
		
		
		// The callback runs only when the first leg ends, so Z becomes -9 mid-flight.
		seq.AppendCallback(()=> AdjustLayer(bat));
		// The second leg moves the bat 1250 up and 200 to 999 left over two seconds, so the bat is
		// destroyed after three seconds in all.
		seq.Append( bat.transform.DOLocalMoveY(1250, 2f).SetEase(Ease.OutCubic).SetRelative() );
		seq.Join( bat.transform.DOLocalMoveX(Random.Range(-1000, -200), 2f).SetEase(Ease.OutCubic).SetRelative() );
		
		seq.Play();
	}
	
	private void AdjustLayer(GameObject obj)
	{
		obj.transform.position = new Vector3(obj.transform.position.x, obj.transform.position.y, -9);
	}
	
	private void BatComplete(GameObject obj)
	{
		Destroy(obj);
		CloseFlaps();
		AnimateComplete();
	}
	
	private void OpenFlaps()
	{
		foreach(FateAnimator fate in TentFlaps)
		{
			fate.Play("Open");
		}
	}
	
	private void CloseFlaps()
	{
		foreach(FateAnimator fate in TentFlaps)
		{
			fate.Play("Close");
		}
	}
	
	private void AnimComplete(FateAnimator fateAnim, FateSequenceData fateData)
	{
		// The switch matches on the animator's GameObject name. The object must be named
		// TreeHugger, while its sequence is Treehugger, with a different case.
		switch(fateAnim.name)
		{
		case "Bear":
			switch(fateData.name)
			{
			case "OutAndIn":
				// Any other sequence finishing on these animators is ignored, leaving the flaps
				// open.
				fateAnim.gameObject.SetActive(false);
				CloseFlaps();
				AnimateComplete();
				break;
			}
			break;
		case "Eyes":
			switch(fateData.name)
			{
			case "Eyes":
				fateAnim.gameObject.SetActive(false);
				CloseFlaps();
				AnimateComplete();
				break;
			}
			break;
		case "TreeHugger":
			switch(fateData.name)
			{
			case "Treehugger":
				fateAnim.gameObject.SetActive(false);
				CloseFlaps();
				AnimateComplete();
				break;
			}
			break;
		}
	}
}
