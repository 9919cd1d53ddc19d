/*
 * Every one to three seconds, plays a random clip from idleNames from its first frame on this
 * object's tk2dSpriteAnimator.
 */
using UnityEngine;

public class IdleAnim : MonoBehaviour
{
    public string defaultName;
    public string[] idleNames;

    private tk2dSpriteAnimator anim;
    private float animTime;

    private void Start()
    {
        anim = GetComponent<tk2dSpriteAnimator>();
    }

    private void PlayIdle()
    {
        animTime = Random.Range(1f, 3f);
        string clipName = idleNames[Random.Range(0, idleNames.Length)];
        anim.PlayFromFrame(clipName, 0);
    }

    private void Update()
    {
        // animTime starts at zero, so the first idle clip plays on the first Update.
        animTime -= Time.deltaTime;
        if (animTime <= 0f) PlayIdle();
    }
}
