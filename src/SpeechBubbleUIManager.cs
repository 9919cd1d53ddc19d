/*
 * Shows a pop-up speech bubble and plays a voice-over for one of four character slots, then
 * shrinks the bubbles when the voice-over ends. Awake stores the static instance and creates the
 * slot array, and Start collapses every bubble to zero scale. SetupSpeechBubble must fill a slot
 * with a character name and thumbnail before PlayVO uses it. PlayVO returns early on several
 * checks, then pops the bubble in and hooks CloseSpeech to the voice-over finish callback.
 */
using UnityEngine;
using DG.Tweening;


public class SpeechBubbleUIManager : MonoBehaviour 
{
	public Transform[] SpeechBubbles;
	private bool isSpeech;
	
	private static SpeechBubbleUIManager _instance;

	private string[] PonySlots;

	private string lastVO = string.Empty;

	public static SpeechBubbleUIManager instance
	{
		get
		{
			return _instance;
		}
	}


	// Use this for initialization
	void Awake () 
	{
		_instance = this;
		PonySlots = new string[4];
	}

	// Use this for initialization
	void Start () 
	{
		foreach(Transform s in SpeechBubbles)
		{
			s.localScale = Vector3.zero;
			s.gameObject.SetActive(true);
		}
	}
	
	public void SetupSpeechBubble(int slot, string charName) {
		PonySlots[slot] = charName;
		tk2dSpriteFromTexture icon = SpeechBubbles[slot].transform.Find("Icon").GetComponent<tk2dSpriteFromTexture>();
		icon.texture = Resources.Load("Images/Ponies/" + charName + "/Thumbnail") as Texture;
		icon.anchor = tk2dBaseSprite.Anchor.MiddleCenter;
		icon.spriteCollectionSize.pixelsPerMeter = 1f;
		icon.ForceBuild();
	}
	
	// Play VO in Slot
	public void PlayVO(int slot, string vo, int excluded = -1, bool overrideSpeech = false)
	{
		// Random Voice
		if(slot == -1) 
		{
			// A slot of -1 picks a random slot, drawing again until it differs from excluded.
			slot = Random.Range(0, PonySlots.Length);
			while(slot == excluded)
			{
				slot = Random.Range(0, PonySlots.Length);
			}
		}

		string chr = PonySlots[slot];
		// The "13" clip is swapped for "12" on secondary characters before the repeat key is
		// built, so lastVO records "12".
		if(SaveManager.IsSecondaryCharacter(chr) && vo == "13") {
			vo = "12";
		}

		//Abort if a speech is currently playing
		if (isSpeech && !overrideSpeech) 
		{
			return;
		}

		//Abort if the same VO is played in a row
		if (lastVO == slot + "-" + vo) 
		{
			return;
		}

		//Check sound exists
		if(!SoundManager.doesVOExist(chr.ToLower() + "_" + vo, chr))
		{
			return;
		}

		if (TutorialManager.instance.isTutorial) 
		{
			return;
		}

		//Speech is disabled
		if (TableUIManager.instance != null && !TableUIManager.instance.SpeechEnabled) 
		{
			return;
		}

		//Remove previous speech
		if(overrideSpeech)
		{
			CloseSpeech();
		}

		isSpeech = true;
		lastVO = slot + "-" + vo;

		Transform trans = SpeechBubbles[slot];
		// Stops any running shrink tween so the pop-in starts cleanly from zero scale.
		trans.DOKill();
		trans.localScale = Vector3.zero;
		trans.DOScale(Vector3.one, 0.25f).SetEase(Ease.OutBack);
		// Removing before adding keeps CloseSpeech subscribed at most once.
		SoundManager.OnVOFinishCallback -= CloseSpeech;
		SoundManager.PlayVoiceOverChain(new string[] {chr.ToLower() + "_" + vo}, chr, 0f, false);
		SoundManager.OnVOFinishCallback += CloseSpeech;
	}

	// Auto close for speech
	public void CloseSpeech()
	{
		// Unsubscribes so one finished voice-over closes the bubbles once.
		SoundManager.OnVOFinishCallback -= CloseSpeech;
		isSpeech = false;
		CloseAllBubbles();
	}

	/////////////////////////////////////////////
	/// INTERNAL METHODS


	private void CloseAllBubbles()
	{
		foreach(Transform t in SpeechBubbles) 
		{
			t.DOKill();
			t.DOScale(Vector3.zero, 0.25f).SetEase(Ease.InBack);
		}
	}
}
