// Stand-in for the engine's cameras, screen and input. The screen is 1024x768; a camera is orthographic with one world
// unit a pixel, centred on its position. Input holds the touch and keys that the start feeds in from typed commands.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public partial class Camera : Behaviour
    {
        /// <summary>
        /// Unity starts a new camera as perspective with an orthographicSize of 5; this stub starts
        /// it orthographic with half the screen height as its size, so one world unit is one pixel.
        /// </summary>
        public float orthographicSize = Screen.height / 2f;
        public float depth;
        public float fieldOfView = 60f;
        public float nearClipPlane = 0.3f;
        public bool orthographic = true;

        public static Camera main
        {
            get
            {
                Camera[] cams = Object.FindObjectsOfType<Camera>().Where(c => c.enabled).ToArray();
                // Unity gives null when no enabled camera is tagged MainCamera; this stub falls
                // back to the first enabled camera of any tag.
                return cams.FirstOrDefault(c => c.tag == "MainCamera") ?? cams.FirstOrDefault();
            }
        }

        public int pixelWidth { get { return Screen.width; } }
        public int pixelHeight { get { return Screen.height; } }
        public float aspect { get { return (float)Screen.width / Screen.height; } }

        float UnitsPerPixel
        {
            get { return orthographicSize / (Screen.height / 2f); }
        }

        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            Vector3 c = transform.position;
            // The camera's rotation, orthographic flag and fieldOfView are ignored here, unlike
            // Unity, which maps through the camera's real view and projection.
            return new Vector3(c.x + (p.x - Screen.width / 2f) * UnitsPerPixel, c.y + (p.y - Screen.height / 2f) * UnitsPerPixel, c.z + p.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            Vector3 c = transform.position;
            return new Vector3((p.x - c.x) / UnitsPerPixel + Screen.width / 2f, (p.y - c.y) / UnitsPerPixel + Screen.height / 2f, p.z - c.z);
        }

        internal bool Sees(Bounds b)
        {
            Vector3 c = transform.position;
            float h = orthographicSize;
            float w = h * aspect;
            return b.max.x >= c.x - w && b.min.x <= c.x + w && b.max.y >= c.y - h && b.min.y <= c.y + h;
        }

        public Ray ScreenPointToRay(Vector3 p)
        {
            return new Ray(ScreenToWorldPoint(new Vector3(p.x, p.y, 0f)), Vector3.forward);
        }
    }

    public enum ScreenOrientation { Unknown, Portrait, PortraitUpsideDown, LandscapeLeft, LandscapeRight, AutoRotation }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }

    public static class Screen
    {
        public static int width { get { return 1024; } }
        public static int height { get { return 768; } }
        public static ScreenOrientation orientation { get; set; } = ScreenOrientation.LandscapeLeft;
        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
    }

    public enum KeyCode { None, Escape }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public enum DeviceOrientation { Unknown, Portrait, PortraitUpsideDown, LandscapeLeft, LandscapeRight, FaceUp, FaceDown }

    public struct Touch
    {
        public int fingerId;
        public Vector2 position;
        public Vector2 deltaPosition;
        public TouchPhase phase;
    }

    public static class Input
    {
        static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
        static bool held;
        static bool wasHeld;
        static Touch touch;

        public static Vector3 mousePosition { get; private set; }

        public static DeviceOrientation deviceOrientation
        {
            get { return DeviceOrientation.LandscapeLeft; }
        }

        public static Touch[] touches
        {
            get { return held || wasHeld ? new[] { touch } : new Touch[0]; }
        }

        public static bool GetMouseButton(int button)
        {
            // Unity also reports buttons 1 and 2; in this stub they are never down.
            return button == 0 && held;
        }

        public static bool GetMouseButtonDown(int button)
        {
            return button == 0 && held && !wasHeld;
        }

        public static bool GetMouseButtonUp(int button)
        {
            return button == 0 && !held && wasHeld;
        }

        public static bool GetKeyDown(KeyCode key)
        {
            return keysDown.Contains(key);
        }

        /// <summary>The start's finger for the coming frame: where it is and whether it is down.</summary>
        public static void SetTouch(Vector2 position, bool down)
        {
            wasHeld = held;
            held = down;
            Vector2 last = mousePosition;
            mousePosition = position;
            touch = new Touch
            {
                position = position,
                deltaPosition = position - last,
                phase = down && !wasHeld ? TouchPhase.Began : !down ? TouchPhase.Ended : position == last ? TouchPhase.Stationary : TouchPhase.Moved
            };
        }

        /// <summary>The start's key press, held for the coming frame only.</summary>
        public static void PressKey(KeyCode key)
        {
            keysDown.Add(key);
        }

        internal static void EndFrame()
        {
            keysDown.Clear();
            wasHeld = held;
        }
    }
}
