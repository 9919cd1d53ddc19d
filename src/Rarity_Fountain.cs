/*
 * Each trigger picks one spray in random order that differs from prevIndex and is not already
 * playing. It plays that spray's Splash animation and a sound chosen by the type string. Fountains
 * of the Chocolate type also start a looping sound in Setup, which OnDisable stops.
 */
using UnityEngine;
using DG.Tweening;
using System.Collections.Generic;

public class Rarity_Fountain : LandingInteraction
{
    public FateAnimator[] sprays;

    public string type;

    private int prevIndex = -1;

    /// <summary>
    /// Indexed by spray index for the Center type, so a Center fountain can use at most six sprays.
    /// </summary>
    private string[] spraySFXNames = new string[]
    {
        "sfx_landing_rarity_04a",
        "sfx_landing_rarity_04b",
        "sfx_landing_rarity_04c",
        "sfx_landing_rarity_04d",
        "sfx_landing_rarity_04e",
        "sfx_landing_rarity_04f"
    };

    protected override void Setup()
    {
        base.Setup();

        if (type == "Chocolate")
        {
            // This sound pairs with the StopSound call in OnDisable, so it runs only while the
            // fountain is enabled.
            SoundManager.PlaySound("sfx_landing_rarity_05", HostPony, false, true, 0f, 1f, 0.1f, true);
        }
    }

    protected override void OnDisable()
    {
        if (type == "Chocolate")
        {
            SoundManager.StopSound("sfx_landing_rarity_05", HostPony);
        }
        
        base.OnDisable();
    }

    protected override void Animate()
    {
        Animating = true;

        animateFloatTweener = DOTween.To(() => { return animateFloat; }, x => animateFloat = x, 1f, 1f).OnComplete(AnimateComplete);

        int index = 0;

        var availSprays = new List<int>();

        for (int i = 0, count = sprays.Length; i < count; i++)
        {
            availSprays.Add(i);
        }

        // Sprays are drawn without replacement, so each is tried at most once in random order. The
        // loop stops at the first eligible spray. If every spray is already playing, nothing
        // splashes, but the one-second tween still runs.
        while (availSprays.Count > 0)
        {
            int randomIndex = UnityEngine.Random.Range(0, availSprays.Count);

            index = availSprays[randomIndex];

            availSprays.RemoveAt(randomIndex);

            FateAnimator spray = sprays[index];

            if (index != prevIndex && !spray.IsPlaying())
            {
                spray.Play("Splash");

                // A type value not matched here plays the splash with no sound.
                switch (type)
                {
                    case "Unicorn":
                        SoundManager.PlaySound("sfx_landing_rarity_02", HostPony, true, true, 0f, 1f, 0.5f, true);
                        break;
                    case "Chocolate":
                        SoundManager.PlaySound("sfx_landing_rarity_05a", HostPony, true, true);
                        break;
                    case "Center":
                        print(index);
                        SoundManager.PlaySound(spraySFXNames[index], HostPony, true, true);
                        break;
                }

                break;
            }
        }
    }
}
