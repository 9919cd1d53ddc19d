/*
 * Shows and hides a tutorial overlay. ShowTutorial pops the accents and items up from zero scale,
 * staggering the items, and sets the fade sprite to 80% black. HideTutorial shrinks them and fades
 * the overlay out. Only the animated hide invokes the static finish callback, once the fade tween
 * tagged "GameTutorialFader" completes. Start hides everything instantly, so no callback fires
 * then.
 */
using UnityEngine;
using DG.Tweening;

public class TutorialUIManager : MonoBehaviour
{
	public Transform[] Accents;
	public tk2dSlicedSprite Fade;
	public Transform[] TutorialItems;

	public delegate void TutorialFinishCallback();
	/// <summary>
	/// Static, so subscribers persist across instances until CleanAllCallbacks removes them.
	/// </summary>
	public static TutorialFinishCallback OnTutorialFinishCallback { get; set; }

	private static TutorialUIManager _instance;
    public static TutorialUIManager instance
    {
        get
        {
            return TutorialUIManager._instance;
        }
    }
	void Awake()
    {
        // The last instance to wake becomes the one returned by instance.
        _instance = this;
	}

	// Use this for initialization
	void Start()
	{
		HideTutorial(true);
	}

	public void ShowTutorial()
	{
		foreach (Transform accent in Accents)
        {
            accent.DOKill();
			accent.localScale = Vector3.zero;
			accent.DOScale(Vector3.one, .5f).SetEase(Ease.OutBack);
		}

		for(int i = 0; i < TutorialItems.Length; i++)
		{
			Transform t = TutorialItems[i];
            t.DOKill();
			t.localScale = Vector3.zero;
			// Each item waits 0.2 s longer than the one before, e.g. item 0 starts at 0.2 s and
			// item 2 at 0.6 s.
			t.DOScale(Vector3.one, 0.5f).SetDelay((i + 1) * 0.2f).SetEase(Ease.OutBack);
		}

        // Kills a running hide fade so it cannot finish after the overlay is shown and fire the
        // finish callback.
        DOTween.Kill("GameTutorialFader");
		Fade.color = new Color(0f, 0f, 0f, 0.8f);
	}

	public void HideTutorial(bool instant=false)
	{
		foreach (Transform accent in Accents)
		{
            accent.DOKill();
			if (instant) accent.localScale = Vector3.zero;
			else accent.DOScale(Vector3.zero, .25f).SetEase(Ease.InBack);
		}

		for (int i = 0; i < TutorialItems.Length; i++)
		{
			Transform t = TutorialItems[i];
            t.DOKill();
			if (instant) t.localScale = Vector3.zero;
			else t.DOScale(Vector3.zero, 0.25f).SetEase(Ease.InBack);
		}

        DOTween.Kill("GameTutorialFader");
		if (instant)
			Fade.color = new Color(0f, 0f, 0f, 0f);
		else
            DOTween.ToAlpha(() => Fade.color, x => Fade.color = x, 0f, .5f).SetEase(Ease.OutCubic).OnComplete(TutorialHidden).SetId("GameTutorialFader");
	}

	void TutorialHidden()
	{
		if(OnTutorialFinishCallback != null)
			OnTutorialFinishCallback();
	}

	public void CleanAllCallbacks()
	{
		if(OnTutorialFinishCallback != null && OnTutorialFinishCallback.GetInvocationList() != null)
		{
			// Removes each delegate of the invocation list in turn, leaving the callback null.
			foreach(var del in OnTutorialFinishCallback.GetInvocationList())
			{
				var fun = (TutorialFinishCallback)del;
				OnTutorialFinishCallback -= fun;
			}
		}
	}
}
