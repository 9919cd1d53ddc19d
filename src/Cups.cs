/*
 * Tracks a cup's liquid level and mirrors it on the "Fill" child each frame. Each tap lowers the
 * level by a fixed step and plays a sip sound pitched by slot. Fill raises the level half a unit
 * per call. Update eases the child toward the level, and once the child reaches the empty height
 * it is hidden and the color mix is cleared, so the next ChangeColor starts a fresh blend.
 */
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;

public class Cups : MonoBehaviour
{
	public int slot;
	
	private float TutorialIdle;
	

	/// <summary>
	/// fillamount is the target local y of the Fill child, kept between fillMin (empty, -35) and
	/// fillMax (full, 18).
	/// </summary>
	private float fillOffsetX = 10;
	private float fillamount = -35;
	private float fillMin = -35f;
	private float fillMax = 18;
	
	private float drinkAmount = 18;
	private List<Color> MixedColors = new List<Color>();

	void Start()
	{	
		GetComponent<tk2dUIItem>().OnClickUIItem += HandleOnClickUIItem;
		DrawAttention();
	}
	
	void DrawAttention()
	{
		Sequence s = DOTween.Sequence();
		s.Append(transform.DOLocalRotate(new Vector3(0, 0, 5), 0.1f));
		s.Append(transform.DOLocalRotate(new Vector3(0, 0, -5), 0.1f).SetLoops(2, LoopType.Yoyo));
		s.Append(transform.DOLocalRotate(new Vector3(0, 0, 0), 0.1f));
		s.AppendInterval(Random.Range(4f, 8f));
 
		s.SetLoops(-1);
		s.Play();
	}
	
	void HandleOnClickUIItem (tk2dUIItem obj)
    {
		if(fillamount > fillMin)
		{
			if (MainController.instance.loadedScene.IndexOf ("-Table") != -1)
			{
				MainController.instance.TableTrackingData ["Cup Taps"]++;
			}

			// The pitch rises with slot, e.g. slot 2 gives 0.9 + 0.2 = 1.1.
			SoundManager.PlaySound("sfx31_sip", true, true, 0, 0.9f+(slot *.1f), 1, true);
		}
		
		// One tap from full goes 18 → 0. A tap from -20 goes to -38, which is clamped back to -35.
		fillamount -= drinkAmount;
		
		if(fillamount <= fillMin)
		{
			fillamount = fillMin;
		}
	}
	
	void Update()
	{
		// The child moves at most 1 unit per frame, so the 53-unit trip from full to empty takes
		// about 53 frames.
		transform.Find("Fill").localPosition = Vector3.MoveTowards(transform.Find("Fill").localPosition, new Vector3(fillOffsetX, fillamount, -1), 1);
		
		if(transform.Find("Fill").localPosition.y <= fillMin)
		{
			transform.Find("Fill").gameObject.SetActive(false);
			MixedColors = new List<Color>();
		}
		else
		{
			transform.Find("Fill").gameObject.SetActive(true);
		}
		
		TutorialIdle += Time.deltaTime;
		
		// After firing, the timer resets to a random 0–3 s, so the next check comes 12–15 s later.
		// The voice line plays only once the party has started and the cup is empty.
		if(TutorialIdle >= 15.0)
		{
			TutorialIdle = Random.Range (0f, 3f);
			
			if(TableUIManager.instance != null)
				if(TableUIManager.instance.partyStarted)
					if(fillamount <= fillMin)
						SpeechBubbleUIManager.instance.PlayVO(slot, "08");
		}
	}
	
	public bool CheckFull()
	{
		return fillamount >= fillMax;
	}
	
	public void Fill()
	{
		fillamount += 0.5f;
		
		if(fillamount >= fillMax)
		{
			fillamount = fillMax;
		}
	}

	public void ChangeColor(Color c)
	{
		if (!MixedColors.Contains(c))
		{
			MixedColors.Add(c);
		}

		Color finalColor = new Color(0, 0, 0, 0);
		foreach (var color in MixedColors)
		{
			finalColor += color;
		}

		var sprite = transform.Find ("Fill").GetComponent<tk2dSprite> ();
		// This is the plain average of the distinct colors added, e.g. opaque red and opaque blue
		// give (0.5, 0, 0.5, 1).
		sprite.color = finalColor / MixedColors.Count;
	}
}
