/*
 * Shows radial progress with two child masks. Setting percent clamps it to 0–1, then rotates Mask1
 * over the first half turn and Mask2 over the rest.
 */
using UnityEngine;

public class CircleProgress : MonoBehaviour
{
    private float _percent;

    [HideInInspector]
    public float percent
    {
        get
        {
            return _percent;
        }
        set
        {
            _percent = value;
            UpdateBar();
        }
    }

	private void UpdateBar()
	{
        // Assigning the property re-enters UpdateBar through the setter with the clamped value,
        // and this call then carries on with that value.
        if (percent < 0f) percent = 0f;
        if (percent > 1f) percent = 1f;
        GameObject mask1 = transform.Find("Mask1").gameObject;
        GameObject mask2 = transform.Find("Mask2").gameObject;
        if (percent >= 0f && percent <= 0.5f)
        {
            // For example, 0.25 turns Mask1 by -90 degrees. Past 0.5, Mask1 holds at 180 and 0.75
            // turns Mask2 by -90.
            mask1.transform.localRotation = Quaternion.Euler(0f, 0f, 360f * -percent);
            mask2.transform.localRotation = Quaternion.Euler(0f, 0f, 0f);
        }
        else
        {
            mask1.transform.localRotation = Quaternion.Euler(0f, 0f, 180f);
            mask2.transform.localRotation = Quaternion.Euler(0f, 0f, 360f * -(percent - 0.5f));
        }
	}
}
