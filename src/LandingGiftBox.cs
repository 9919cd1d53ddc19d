/*
 * Gift box that hops, wobbles and lands when touched or idle, then reports completion so the idle
 * countdown restarts.
 */
using UnityEngine;
using DG.Tweening;

public class LandingGiftBox : LandingInteraction
{
    public float minHeight = 10f;
    public float maxHeight = 25f;
    public float shakeAmount = 10f;

    private Vector3 HomePos;

    protected override void Setup()
    {
        // The home height is taken each time the object is enabled, and every hop returns to it.
        HomePos = transform.localPosition;

        base.Setup();
    }

    protected override void Animate()
    {
        if (Animating == true)
        {
            return;
        }

        SoundManager.PlaySound("sfx_landing_giftbox", true, true, 0f, 1f, 0.5f, true);

	    // With the default values the box hops up 10 to 25 units in 0.25 s, then tilts to -shake.
	    // It then swings to +shake and back three times, ending at +shake. Finally it drops home
	    // while levelling out, taking 1.3 s in total.
	    DOTween.Sequence()
			.OnComplete(AnimComplete)
			.Append(transform.DOLocalMoveY(HomePos.y + Random.Range(minHeight, maxHeight), 0.25f).SetEase(Ease.OutBack))
			.Append(transform.DOLocalRotate(new Vector3(0, 0, -shakeAmount), 0.2f).SetEase(Ease.InOutSine))
			.Append(transform.DOLocalRotate(new Vector3(0, 0, shakeAmount), 0.2f).SetEase(Ease.InOutSine).SetLoops(3, LoopType.Yoyo))
			.Append(transform.DOLocalMoveY(HomePos.y, 0.25f).SetEase(Ease.InBack))
			.Join(transform.DOLocalRotate(new Vector3(0, 0, 0), 0.25f).SetEase(Ease.OutCubic))
			.Play();
        
        // Sets Animating, so the guard above blocks a second sequence until AnimComplete clears
        // it.
        base.Animate();
    }

    void AnimComplete()
    {
        AnimateComplete();
    }
}
