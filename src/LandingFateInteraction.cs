/*
 * Interaction that plays a named FateAnimator clip, with an optional sound for the host character,
 * when touched or when the idle timer runs out. The animator's completion event ends the run
 * through AnimateComplete, which restarts the idle countdown. The trigger handler is an empty hook
 * for subclasses.
 */
using UnityEngine;

public class LandingFateInteraction : LandingInteraction
{
    public string animationName;
    public string soundToPlay;

    protected virtual void HandleAnimationComplete(FateAnimator animator, FateSequenceData sequence)
    {
        AnimateComplete();
    }

    protected virtual void HandleAnimationTrigger(FateAnimator animator, FateSequenceData sequence, FateTriggerData trigger)
    {
    }

    protected override void AddHandlers()
    {
        base.AddHandlers();
        FateAnimator fate = GetComponent<FateAnimator>();
        // Without this subscription Animating would never be cleared, and idle playback would stop
        // after the first clip.
        fate.AnimationCompleted += HandleAnimationComplete;
        fate.AnimationEventTriggered += HandleAnimationTrigger;
    }

    protected override void RemoveHandlers()
    {
        base.RemoveHandlers();
        FateAnimator fate = GetComponent<FateAnimator>();
        fate.AnimationCompleted -= HandleAnimationComplete;
        fate.AnimationEventTriggered -= HandleAnimationTrigger;
    }

    protected override void Animate()
    {
        // Refuses to start while an earlier run or any other clip on the animator is still
        // playing. Animating is set directly below rather than through the base method.
        if (Animating)
        {
            return;
        }
        FateAnimator fate = GetComponent<FateAnimator>();
        if (fate == null || fate.IsPlaying())
        {
            return;
        }
        Animating = true;
        if (!string.IsNullOrEmpty(soundToPlay))
        {
            SoundManager.PlaySound(soundToPlay, HostPony, true, true, 0f, 1f, 1f, true);
        }
        fate.Play(animationName);
    }
}
