/*
 * Scrolls the main texture sideways. At speed 0.5 the offset runs from 0 to 1 in two seconds, then
 * restarts at 0.
 */
using UnityEngine;

public class Generic_ScrollingBG : MonoBehaviour
{
    public float start;
    public float speed = 0.5f;
    Vector2 offset = new Vector2(0, 0);

    void Update()
    {
        offset.x += Time.deltaTime * speed;

        if (offset.x >= 1)
            offset.x = 0;

        renderer.material.mainTextureOffset = offset;
    }
}
