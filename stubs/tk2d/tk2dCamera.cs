// Stand-in for the 2D Toolkit camera: it fits the native resolution's height to the screen and sets its Camera's
// orthographic size to match, so one world unit is one native pixel.
using UnityEngine;

public class tk2dCamera : MonoBehaviour
{
    /// <summary>The resolution the scenes are laid out for (the game's comments give 2048x1536).</summary>
    public int nativeResolutionWidth = 2048;
    public int nativeResolutionHeight = 1536;

    /// <summary>The screen's resolution in pixels.</summary>
    public Vector2 TargetResolution
    {
        get { return new Vector2(Screen.width, Screen.height); }
    }

    public Vector2 NativeResolution
    {
        get { return new Vector2(nativeResolutionWidth, nativeResolutionHeight); }
    }

    /// <summary>The visible area in world units about the camera: the screen scaled so its height is the native height.</summary>
    public Rect ScreenExtents
    {
        get
        {
            float units = (float)nativeResolutionHeight / Screen.height;
            float w = Screen.width * units;
            float h = Screen.height * units;
            return new Rect(-w / 2f, -h / 2f, w, h);
        }
    }

    /// <summary>The Camera this one drives (made if the object has none).</summary>
    public new Camera camera
    {
        get
        {
            Camera cam = GetComponent<Camera>() ?? gameObject.AddComponent<Camera>();
            cam.orthographicSize = ScreenExtents.height / 2f;
            return cam;
        }
    }

    void Awake()
    {
        Camera unused = camera;
    }
}
