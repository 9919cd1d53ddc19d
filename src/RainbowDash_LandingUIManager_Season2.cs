/*
 * Landing screen that exposes itself through a static instance set in Awake, so fireworks can
 * reach its main camera. The most recent Awake wins.
 */
using UnityEngine;

public class RainbowDash_LandingUIManager_Season2 : LandingUIManager 
{
    public Camera mainCam;

    private static RainbowDash_LandingUIManager_Season2 _instance;

    public static RainbowDash_LandingUIManager_Season2 instance { get { return _instance; } }

    protected override void Awake()
    {
        _instance = this;
        base.Awake();
    }
}
