using UnityEngine;

/// <summary>
/// Toggles a lamp between on and off each time it is activated.
/// </summary>
public class PinkiePie_Lamp : LandingInteraction
{
    public string soundToPlay;
    private bool isOn;
    private Transform onState;
    private Transform offState;

    protected override void Setup()
    {
        base.Setup();

        onState = transform.Find("On");
        offState = transform.Find("Off");

        UpdateAppearance();
    }

    protected override void Animate()
    {
        // Plays on every toggle, whichever way the lamp switches.
        SoundManager.PlaySound(soundToPlay, HostPony, true, true, 0f, 1f, 0.25f, true);

        isOn = !isOn;
        UpdateAppearance();

        AnimateComplete();
    }

    void UpdateAppearance()
    {
        // Each child is switched only if present; a lamp with neither still plays its sound and
        // flips isOn.
        if (onState != null)
        {
            onState.gameObject.SetActive(isOn);
        }
        if (offState != null)
        {
            offState.gameObject.SetActive(!isOn);
        }
    }
}
