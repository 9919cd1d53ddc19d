/*
 * Landing interaction that, on each Animate call, picks a random animal different from the last
 * one played. It moves that animal into a holder under the pressed hole, or under a random hole if
 * none was pressed yet, and plays a sound and its animation. The base class calls Setup, the
 * handler hooks and Animate. Each finished animation reports back through AnimateComplete.
 */
using UnityEngine;
using System;
using DG.Tweening;

public class Fluttershy_TreeHole : LandingInteraction
{
    public tk2dUIItem[] holes;
    public FateAnimator[] animals;

    private bool[] usedHoles;

    private Transform ClickedHole;

    public string animationName = "InAndOut";
	
	private int prev = -1;
	/// <summary>
	/// Rerolls until the index differs from prev. Because prev starts at -1, the first roll is
	/// always accepted.
	/// </summary>
	private int GetRandomIndex()
	{
		int r = prev;
		while (r == prev)
		{
			r = UnityEngine.Random.Range (0, animals.Length);
		}
		return r;
	}
	
    protected override void Setup()
    {
        base.Setup();
        usedHoles = new bool[animals.Length];
    }
	
	protected override void AddHandlers(){
		foreach (tk2dUIItem hole in holes)
		{
			hole.OnDownUIItem += HandleOnDownUIItem;
		}
		foreach (FateAnimator animal in animals)
		{
			animal.AnimationCompleted += HandleAnimationComplete;
			animal.AnimationEventTriggered += HandleAnimationTrigger;
		}
	}
    protected override void RemoveHandlers()
    {
		foreach (tk2dUIItem hole in holes)
		{
			hole.OnDownUIItem -= HandleOnDownUIItem;
		}
		foreach (FateAnimator animal in animals)
		{
			animal.AnimationCompleted -= HandleAnimationComplete;
			animal.AnimationEventTriggered -= HandleAnimationTrigger;
		}
    }

    protected override void HandleOnDownUIItem(tk2dUIItem obj)
    {
        ClickedHole = obj.transform;
        base.HandleOnDownUIItem(obj);
    }

    protected override void Animate()
    {
		var random = GetRandomIndex();
		var animal = animals[random];
        // ClickedHole keeps the last pressed hole, so a random hole is chosen only before the
        // first press.
        if (ClickedHole == null)
            ClickedHole = holes[UnityEngine.Random.Range(0, holes.Length)].transform;


        // Skipping here leaves prev unchanged, so the next call can pick this animal again.
        if (animal != null && animal.IsPlaying())
            return;

        FateAnimator[] animatorsInChild = ClickedHole.GetComponentsInChildren<FateAnimator>();
        foreach (var fa in animatorsInChild)
        {
            if (fa.IsPlaying())
                return;
        }

		// Index 0, 1 and 2 each get their own sound and holder. Any other index keeps the animal's
		// current parent.
		switch (random)
		{
		case 0:
			SoundManager.PlaySound("sfx_landing_fluttershy_03a", HostPony);
			animal.transform.parent = ClickedHole.Find("Animals").Find("BearHolder");
			break;
		case 1:
			SoundManager.PlaySound("sfx_landing_fluttershy_03b", HostPony);
			animal.transform.parent = ClickedHole.Find("Animals").Find("FerretHolder");
			break;
		case 2:
			SoundManager.PlaySound("sfx_landing_fluttershy_03c", HostPony);
			animal.transform.parent = ClickedHole.Find("Animals").Find("AngelHolder");
			break;
		default:
			break;
		}

		// Resets the pose so the animal sits exactly at the holder's origin.
		animal.transform.localPosition = Vector3.zero;
		animal.transform.localRotation =  Quaternion.Euler(0f, 0f, 0f);

		prev = random;
		animal.Play(animationName);
    }

    /// <summary>
    /// Every completed animation, from any animal, is passed straight to AnimateComplete.
    /// </summary>
    protected virtual void HandleAnimationComplete(FateAnimator animator, FateSequenceData sequence)
    {
        AnimateComplete();
    }

    protected virtual void HandleAnimationTrigger(FateAnimator animator, FateSequenceData sequence, FateTriggerData trigger)
    {
    }
}
