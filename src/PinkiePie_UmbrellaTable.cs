/*
 * Opens or folds a table umbrella on each tap, with a separate sound for each direction.
 */
using UnityEngine;

public class PinkiePie_UmbrellaTable : LandingFateInteraction 
{
    protected override void Setup()
    {
        FateAnimator fate = GetComponent<FateAnimator>();
        // The umbrella starts on BrellaUp, so the first tap lowers it.
        fate.Play("BrellaUp", fate.sequencesByName["BrellaUp"].duration);

        base.Setup();
    }

    protected override void Animate()
    {
        if (!Animating)
        {
            FateAnimator fate = GetComponent<FateAnimator>();

            // Any sequence other than BrellaUp counts as down. The choice goes to animationName
            // before base.Animate, and taps while Animating leave it unchanged.
            if (fate.currentSequence.name == "BrellaUp")
            {
                SoundManager.PlaySound("sfx_landing_s2_pinkiepie_04_2", HostPony);
                animationName = "BrellaDown";
            }
            else
            {
                SoundManager.PlaySound("sfx_landing_s2_pinkiepie_04_1", HostPony);
                animationName = "BrellaUp";
            }
        }

        base.Animate();
    }
}
