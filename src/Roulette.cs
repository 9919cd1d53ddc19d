/*
 * Runs a slot-style spin that picks one new character. StartSpin chooses five distinct characters
 * not already playing. It builds one paused sequence per character that moves that character's
 * mark from below into the centre and out above, then starts the first after a delay. At each
 * sequence's midpoint, StopSeqs either starts the next sequence in the cycle or, once SlowDown has
 * set DoStop, stops everything, adds the centred character to CurrentPlayers, pops in its portrait
 * and calls OnSpinFinishCallback. Every completed pass lowers that sequence's timeScale, so the
 * reel slows before stopping.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;
using System.Collections.Generic;

public class Roulette : MonoBehaviour {
	public GameObject Mark;
	public delegate void SpinFinishCallback();
	public SpinFinishCallback OnSpinFinishCallback { get; set; }
	private float spinSpeed;

	private List<Sequence> seqs;
    /// <summary>
    /// Removes each delegate in the invocation list one by one, leaving the callback null.
    /// </summary>
    public void CleanAllCallbacks()
    {
        if (OnSpinFinishCallback != null && OnSpinFinishCallback.GetInvocationList() != null)
        {
            foreach (SpinFinishCallback c in OnSpinFinishCallback.GetInvocationList())
            {
                OnSpinFinishCallback -= c;
            }
        }
    }
	/// <summary>
	/// Set by SlowDown once a sequence has slowed to its floor; checked each time a mark reaches
	/// the centre.
	/// </summary>
	bool DoStop;
	/// <summary>
	/// Index of the sequence now running; it holds -1 after the last one so the next increment
	/// wraps to 0.
	/// </summary>
	int cyclingTweens = 0;
	Transform Spinner;
	/// <summary>
	/// Destroys every mark under Spinner and kills all sequences from the previous spin.
	/// </summary>
	void CleanupSpin(){
		foreach (Transform t in Spinner) {
			Destroy(t.gameObject);
		}
		if (seqs != null) {
			foreach (Sequence s in seqs) {
				s.Kill();
			}
		}

	}
	private int slotSfx=1;
	public void StartSpin(float delay=0){
		transform.Find ("TopMasks").gameObject.SetActive(false);
		transform.Find ("BottomMasks").gameObject.SetActive(false);


		Spinner = transform.Find("Spinner");
		CleanupSpin ();
		transform.Find ("Icon").gameObject.SetActive (false);
		seqs = new List<Sequence> ();
		DoStop = false;
		spinSpeed = 0.3f;

		var things = new List<string>();
		// About two thirds of spins take three major and two minor characters; the rest take three
		// minor and two major. Duplicates and current players are rejected.
		if (UnityEngine.Random.value <= 0.66f) {
			while (things.Count < 3) {
                var n = SaveManager.MajorAvailableCharacters[UnityEngine.Random.Range(0, SaveManager.MajorAvailableCharacters.Length)];
		        if(!things.Contains(n) && !MainController.instance.CurrentPlayers.Contains(n))
		            things.Add(n);
			}
			while (things.Count < 5) {
                var n = SaveManager.MinorAvailableCharacters[UnityEngine.Random.Range(0, SaveManager.MinorAvailableCharacters.Length)];
		        if(!things.Contains(n) && !MainController.instance.CurrentPlayers.Contains(n))
		            things.Add(n);
			}
		} else {
			while (things.Count < 3) {
                var n = SaveManager.MinorAvailableCharacters[UnityEngine.Random.Range(0, SaveManager.MinorAvailableCharacters.Length)];
		        if(!things.Contains(n) && !MainController.instance.CurrentPlayers.Contains(n))
		            things.Add(n);
			}
			while (things.Count < 5) {
                var n = SaveManager.MajorAvailableCharacters[UnityEngine.Random.Range(0, SaveManager.MajorAvailableCharacters.Length)];
		        if(!things.Contains(n) && !MainController.instance.CurrentPlayers.Contains(n))
		            things.Add(n);
			}
		}

		SoundManager.PlaySound("sfx13_cutie_scroller_03", true, true, 0f, 1f, .25f);
		// Order in this list becomes the order in which the marks cycle.
		for(int i=0;i<things.Count;i++)
		{
			StartSpinning(things[i], i);
		}
		transform.Find ("TopMasks").gameObject.SetActive(true);
		transform.Find ("BottomMasks").gameObject.SetActive(true);

		cyclingTweens = 0;
        StartCoroutine(DelayedSpin(delay));
	}
    private IEnumerator DelayedSpin(float delay)
    {
         yield return new WaitForSeconds(delay);

         // Restart(true) also replays any delay set on the sequence.
         seqs[cyclingTweens].Restart(true);
    }

	/// <summary>
	/// The mark starts at y -350 squashed to 0.75 by 0.5, grows to full size at the centre in 0.1s,
	/// fires StopSeqs, then shrinks on its way out to y 350. Auto-kill is off so the same sequence
	/// can be restarted on every cycle.
	/// </summary>
	private void StartSpinning(string character, int i)
	{
		GameObject mark = Instantiate (Mark) as GameObject;
		mark.name="Mark";
		mark.transform.parent = Spinner;
		mark.transform.localPosition = new Vector3 (0, -350f, 0f);
		mark.transform.localScale = new Vector3 (0.75f, 0.5f, 1f);

		tk2dSpriteFromTexture sprite = mark.GetComponent<tk2dSpriteFromTexture>();
		sprite.texture = Resources.Load("Images/Ponies/"+character+"/CutieMark-Thumb") as Texture;
		sprite.anchor = tk2dBaseSprite.Anchor.MiddleCenter;
		sprite.spriteCollectionSize.pixelsPerMeter = 1f;
		sprite.ForceBuild ();

		float speed = 0.1f;

		Sequence seq = DOTween.Sequence ();
		seq.SetAutoKill (false);

		// Fires after each full pass, so each pass of this mark runs slower than the last.
		seq.OnStepComplete (delegate() {
			SlowDown(seq); 
		} );

		seq.Append (mark.transform.DOScale (new Vector3 (1f, 1f, 1f), speed).SetEase (Ease.InSine));
		seq.Join (mark.transform.DOLocalMove (Vector3.zero, speed).SetEase (Ease.InSine));

		seq.AppendCallback (delegate() { //inject this character into the stopseq check
			StopSeqs(character);  
		} );
		seq.Append (mark.transform.DOScale (new Vector3 (0.75f, 0.5f, 1f), speed).SetEase (Ease.OutSine));
		seq.Join (mark.transform.DOLocalMove (new Vector3 (0f, 350f, 0f), speed).SetEase (Ease.OutSine));

		seq.Pause ();

		seqs.Add (seq);
	}

	/// <summary>
	/// The CurrentPlayers check stops a character already playing from being chosen. Otherwise the
	/// next sequence starts. For example, with five sequences, index 3 becomes 4 and seqs[4]
	/// restarts; 4 ≥ 4 sets -1, so the next call restarts seqs[0].
	/// </summary>
	private void StopSeqs(string character)
	{
		if (DoStop && !MainController.instance.CurrentPlayers.Contains(character)) {
			foreach (Sequence seq in seqs) {
				seq.Kill ();
			}
            MainController.instance.CurrentPlayers.Add(character);
            MonoBehaviour.print("Slot "+MainController.instance.CurrentPlayers.Count+ " Added: " + character);
            // The new player's zero-based position is passed as the pony slot.
            ScanUIManager.instance.CreatePony(MainController.instance.CurrentPlayers.Count - 1, character);

			Transform Icon = transform.Find ("Icon");
			Icon.localScale = Vector3.zero;
			SoundManager.PlaySound("sfx12_icon_pop", true, true);

			tk2dSpriteFromTexture sprite = Icon.GetComponent<tk2dSpriteFromTexture>();
			sprite.texture = Resources.Load("Images/Ponies/"+character+"/Scan") as Texture;
			sprite.anchor = tk2dBaseSprite.Anchor.MiddleCenter;
			sprite.spriteCollectionSize.pixelsPerMeter = 1f;
			sprite.ForceBuild ();

			// Cleanup and the finish callback wait until the portrait pop-in completes.
			Icon.DOScale (Vector3.one, .5f).SetDelay(.25f).SetEase (Ease.OutBack).OnComplete(delegate () 
			{
				FinishedSpin();
			});
			Icon.gameObject.SetActive (true);
		} else {
			cyclingTweens++;
			seqs[cyclingTweens].Restart(true);
			if (cyclingTweens >= seqs.Count - 1) {
				cyclingTweens = -1;
			}
		}
	}	
	private void OnlyPortrait()
	{
		renderer.enabled=false;
		transform.Find ("BG").renderer.enabled = false;
	}

	private void FinishedSpin()
	{
		OnlyPortrait();
		CleanupSpin ();
		transform.Find ("TopMasks").gameObject.SetActive(false);
		transform.Find ("BottomMasks").gameObject.SetActive(false);
		if (OnSpinFinishCallback != null) 
		{
			OnSpinFinishCallback ();
		}
	}
	/// <summary>
	/// Each pass takes 0.3 off this sequence's timeScale. The first time it drops below 0.1, it is
	/// held at 0.1 and DoStop is set, so the next mark to reach the centre ends the spin.
	/// </summary>
	private void SlowDown(Sequence seq)
	{
		seq.timeScale -= spinSpeed;
		if (seq.timeScale < 0.1f) {
			DoStop = true;
			seq.timeScale = 0.1f;
		}
	}
}
