/*
 * Runs a door gag on a landing screen. Each tap opens the door and shows the next character in a
 * fixed rotation. When that character's animation finishes, the door shuts, and when the door's
 * Close finishes, everyone is hidden and the interaction ends. currentAnim carries the rotation
 * from tap to tap, and AnimComplete receives callbacks from the door and from the characters
 * alike.
 */
using UnityEngine;

public class Generic_PartyDoor : LandingInteraction
{
    public FateAnimator Door;
    public FateAnimator BonBon;
    public FateAnimator DragonEye;
    public FateAnimator Spike;
    public FateAnimator Zakora;
    public FateAnimator Flim;
    public FateAnimator Flam;

    /// <summary>
    /// Slot shown on the next tap, cycling 0 to 4. Slot 4 is the Flim and Flam pair.
    /// </summary>
    private int currentAnim;

    protected override void Setup()
    {
        // Flim and Flam are not subscribed here; case 4 in Animate subscribes whichever of them it
        // plays.
        Door.AnimationCompleted += AnimComplete;
        BonBon.AnimationCompleted += AnimComplete;
        DragonEye.AnimationCompleted += AnimComplete;
        Spike.AnimationCompleted += AnimComplete;
        Zakora.AnimationCompleted += AnimComplete;

        base.Setup();
    }

    protected override void Animate()
    {
        // A tap during a running animation skips the door and the rotation and goes straight to
        // base.Animate.
        if (!Animating)
        {
            SoundManager.PlaySound("sfx_landing_s2_generic_01_1", HostPony);

            Door.Play("Open");

            switch(currentAnim)
            {
                case 0:
                    SoundManager.PlaySound("sfx_landing_s2_generic_07_bonbon", HostPony);
                    BonBon.visible = true;
                    BonBon.Play("BonBon");
                    break;
                case 1:
                    SoundManager.PlaySound("sfx_landing_s2_generic_07_dragon", HostPony);
                    DragonEye.visible = true;
                    DragonEye.Play("Eye");
                    break;
                case 2:
                    SoundManager.PlaySound("sfx_landing_s2_generic_07_spike", HostPony);
                    Spike.visible = true;
                    Spike.Play("Spike");
                    break;
                case 3:
                    SoundManager.PlaySound("sfx_landing_s2_generic_07_zakora", HostPony);
                    Zakora.visible = true;
                    Zakora.Play("Zakora");
                    break;
                case 4:
                    // Removing both handlers first keeps them from piling up across cycles. Only
                    // one twin is subscribed below, so Close is requested once even when both
                    // play.
                    Flim.AnimationCompleted -= AnimComplete;
                    Flam.AnimationCompleted -= AnimComplete;

                    if (Random.value >= 0.5f)
                    {
                        SoundManager.PlaySound("sfx_landing_s2_generic_07_flam", HostPony);
                        SoundManager.PlaySound("sfx_landing_s2_generic_07_flim", HostPony);
                        Flim.AnimationCompleted += AnimComplete;
                        Flim.visible = true;
                        Flam.visible = true;
                        Flim.Play("Play");
                        Flam.Play("Play");
                    }
                    else if (Random.value >= 0.5)
                    {
                        SoundManager.PlaySound("sfx_landing_s2_generic_07_flam", HostPony);
                        Flam.AnimationCompleted += AnimComplete;
                        Flam.visible = true;
                        Flam.Play("Play");
                    }
                    else
                    {
                        SoundManager.PlaySound("sfx_landing_s2_generic_07_flim", HostPony);
                        Flim.AnimationCompleted += AnimComplete;
                        Flim.visible = true;
                        Flim.Play("Play");
                    }
                    
                    break;
            }

            // After slot 4 the index wraps to 0, so five taps show every slot once.
            currentAnim++;
            if (currentAnim > 4)
                currentAnim = 0;
        }

        base.Animate();
    }

    private void ResetAnims()
    {
        BonBon.visible = false;
        DragonEye.visible = false;
        Spike.visible = false;
        Zakora.visible = false;
        Flim.visible = false;
        Flam.visible = false;
    }

    private void AnimComplete(FateAnimator fateAnim, FateSequenceData fateData)
    {
        // The door's own Open completion is ignored; only its Close ends the interaction.
        if (fateAnim.name == "Door")
        {
            if (fateData.name == "Close")
            {
                ResetAnims();
                AnimateComplete();
            }
        }
        else
        {
            // Any other animator that gets here is a character whose animation ended, which cues
            // the door to close.
            SoundManager.PlaySound("sfx_landing_s2_generic_01_2", HostPony);
            Door.Play("Close");
        }
    }
}
