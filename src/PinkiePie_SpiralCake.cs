/*
 * Raises or lowers a spiral cake on each tap, with a separate sound for each direction.
 */
using UnityEngine;

public class PinkiePie_SpiralCake : LandingFateInteraction
{
    protected override void Setup()
    {
        FateAnimator fate = GetComponent<FateAnimator>();
        // The cake starts on CakeDown, so the first tap raises it.
        fate.Play("CakeDown", fate.sequencesByName["CakeDown"].duration);

        base.Setup();
    }

    protected override void Animate()
    {
        if (!Animating)
        {
            FateAnimator fate = GetComponent<FateAnimator>();

            // Any sequence other than CakeUp counts as down. The choice goes to animationName
            // before base.Animate, and taps while Animating leave it unchanged.
            if (fate.currentSequence.name == "CakeUp")
            {
                SoundManager.PlaySound("sfx_landing_s2_pinkiepie_02_2", HostPony);
                animationName = "CakeDown";
            }
            else
            {
                SoundManager.PlaySound("sfx_landing_s2_pinkiepie_02_1", HostPony);
                animationName = "CakeUp";
            }
        }

        base.Animate();
    }
}
