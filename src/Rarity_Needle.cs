/*
 * Holds one needle's slot, stitch progress and home position, and shows a highlight hint once the
 * enabled needle has gone IdleTime (2 s) without RemoveIdle being called.
 */
using UnityEngine;

public class Rarity_Needle : MonoBehaviour
{
    public int Slot;
    public int CurrentPath = 0;
    public Vector3 HomePos;
    public bool isEnabled = false;

    private bool isIdle = false;

    private float IdleTimer = 0f;
    private float IdleTime = 2F;

    public void RemoveIdle() {
        isIdle = false;
        IdleTimer = 0f;
        HighlightManager.instance.RemoveHighlight(transform.Find("BG").gameObject);
    }

    private void EnableIdle() {
        isIdle = true;
        HighlightManager.instance.AddHighlight(transform.Find("BG").gameObject, .6f, new Vector2(2,3), 0);
    }

    private void Update()
    {
        if (!isEnabled) {
            return;
        }

        // Once the hint is showing, the timer stops until RemoveIdle clears it and starts the
        // count from 0 again.
        if (isIdle) {
            return;
        }

        IdleTimer += Time.deltaTime;

        if (IdleTimer >= IdleTime) {
            EnableIdle();
        }
    }
}
