/*
 * When this object's tk2dUIItem is clicked, plays the particle system on each direct child named
 * "Confetti", unless this component is disabled.
 */
using UnityEngine;

public class ConfettiButton : MonoBehaviour
{
    private void Start()
    {
        GetComponent<tk2dUIItem>().OnClick += HandleOnClick;
    }

    private void HandleOnClick()
    {
        if (!enabled) return;
        foreach (Transform item in transform)
        {
            if (item.name == "Confetti")
            {
                item.GetComponent<ParticleSystem>().Play();
            }
        }
    }
}
