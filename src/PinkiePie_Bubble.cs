/*
 * Moves a bubble sideways and vertically each frame, picks new random speeds every 2 to 5 seconds,
 * and destroys the bubble once its renderer is no longer visible.
 */
using UnityEngine;

public class PinkiePie_Bubble : MonoBehaviour
{
    float DirectionTimer;
    Vector3 HorDirection = Vector3.zero;
    Vector3 VerDirection = Vector3.zero;
    float HorSpeed;
    float VerSpeed;
    float HorMin = 0.5f;
    float HorMax = 2f;
    float VerMin = -2;
    float VerMax = 2f;

    void Start ()
    {
        float Random = UnityEngine.Random.value;

        // Values above 0.5 choose right and the rest choose left. The vertical direction is up in
        // every branch, so the sign of VerSpeed (-2 to 2) decides whether the bubble rises or
        // sinks.
        if (Random > 0.75f)
        {
            HorDirection = Vector3.right;
            VerDirection = Vector3.up;
        }
        else if (Random > 0.5f)
        {
            HorDirection = Vector3.right;
            VerDirection = Vector3.up;
        }
        else if (Random > 0.25f)
        {
            HorDirection = Vector3.left;
            VerDirection = Vector3.up;
        }
        else
        {
            HorDirection = Vector3.left;
            VerDirection = Vector3.up;
        }
	}
	
	void Update ()
    {
	    if (!renderer.isVisible)
        {
            Destroy(gameObject);
        }

        transform.position += (HorDirection * HorSpeed) + (VerDirection * VerSpeed);
        DirectionTimer -= Time.deltaTime;

        if (DirectionTimer <= 0)
        {
            // DirectionTimer starts at 0, so the first frame picks speeds, and both speeds are 0
            // until it does. Range(2, 6) uses the int overload, giving 2 to 5 whole seconds.
            DirectionTimer = UnityEngine.Random.Range(2, 6);
            HorSpeed = UnityEngine.Random.Range(HorMin, HorMax);
            VerSpeed = UnityEngine.Random.Range(VerMin, VerMax);
        }
	}
}
