/*
 * Switches a bulb's glow and filament renderers on and off together on each tap, starting with
 * both off.
 */
using UnityEngine;

public class PinkiePie_Light : LandingInteraction 
{
    private Renderer Filament;
    private Renderer Glow;
    private bool isEnabled = false;

    protected override void Setup()
    {
        Glow = GetComponent<Renderer>();
        Filament = transform.Find("Filament").GetComponent<Renderer>();
        Glow.enabled = isEnabled;
        Filament.enabled = isEnabled;
        base.Setup();
    }

    protected override void Animate()
    {
        isEnabled = !isEnabled;
        Glow.enabled = isEnabled;
        Filament.enabled = isEnabled;

        // The toggle is instant, so it finishes the interaction right away without calling
        // base.Animate.
        AnimateComplete();
    }
}
