/*
 * Spins the object about z at speed degrees per second, negative by default and positive when left
 * is set.
 */
using UnityEngine;

public class ConstantRotation : MonoBehaviour
{
    public bool left;
    public float speed = 500f;

    private void Update()
    {
        if (!left)
            transform.Rotate(0f, 0f, -speed * Time.deltaTime);
        else
            transform.Rotate(0f, 0f, speed * Time.deltaTime);
    }
}
