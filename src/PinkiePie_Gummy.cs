/*
 * Toggles a gummy between hidden and revealed on each tap, moves a rock animator along with it and
 * plays a matching sound.
 */
using UnityEngine;

public class PinkiePie_Gummy : LandingFateInteraction 
{
    public FateAnimator rock;

    protected override void Setup()
    {
        FateAnimator fate = GetComponent<FateAnimator>();
        // Both animators start on GummyHide, so the first tap reveals the gummy.
        fate.Play("GummyHide", fate.sequencesByName["GummyHide"].duration);
        rock.Play("GummyHide", rock.sequencesByName["GummyHide"].duration);

        base.Setup();
    }

    protected override void Animate()
    {
        if (!Animating)
        {
            FateAnimator fate = GetComponent<FateAnimator>();

            // The current sequence picks the next one, which is written to animationName before
            // base.Animate runs. Taps while Animating change nothing here.
            if (fate.currentSequence.name == "GummyHide")
            {
                SoundManager.PlaySound("sfx_landing_s2_pinkiepie_03_1", HostPony);
                animationName = "GummyReveal";
                rock.Play("GummyReveal");
            }
            else
            {
                SoundManager.PlaySound("sfx_landing_s2_pinkiepie_03_2", HostPony);
                animationName = "GummyHide";
                rock.Play("GummyHide");
            }
        }

        base.Animate();
    }
}
