/*
 * Stores a balloon's resting position, which the game manager records and tweens back to.
 */
using UnityEngine;

public class RainbowDash_Balloon : MonoBehaviour
{
    [HideInInspector]
    public Vector3 HomePos;
}
