// Stand-in for the 2D Toolkit UI: buttons (tk2dUIItem) raising down/up/click/release from the start's finger,
// the manager that dispatches that finger in the frame loop, and the scrollable area.
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>A finger on an item, in screen pixels.</summary>
public struct tk2dUITouch
{
    public Vector2 position;
}

/// <summary>A button: a press on it raises OnDown; the release raises OnUp, OnClick when the finger ends over it, OnRelease.</summary>
public class tk2dUIItem : MonoBehaviour
{
    public event Action OnDown;
    public event Action OnUp;
    public event Action OnClick;
    public event Action OnRelease;
    public event Action<tk2dUIItem> OnDownUIItem;
    public event Action<tk2dUIItem> OnUpUIItem;
    public event Action<tk2dUIItem> OnClickUIItem;
    public event Action<tk2dUIItem> OnReleaseUIItem;

    tk2dUIItem parentUIItem;
    tk2dUITouch touch;

    public tk2dUITouch Touch
    {
        get { return touch; }
    }

    /// <summary>Presses on this item are passed on to the parent too (a scroll area under its buttons).</summary>
    public void ManuallySetParent(tk2dUIItem parent)
    {
        parentUIItem = parent;
    }

    internal IEnumerable<tk2dUIItem> Chain()
    {
        for (tk2dUIItem i = this; i != null; i = i.parentUIItem)
        {
            yield return i;
        }
    }

    internal void Press(tk2dUITouch t)
    {
        touch = t;
        OnDown?.Invoke();
        OnDownUIItem?.Invoke(this);
    }

    internal void Move(tk2dUITouch t)
    {
        touch = t;
    }

    /// <summary>A whole tap at once, as a computer player makes: down, up, click, release.</summary>
    public void SimulateClick()
    {
        if (enabled)
        {
            Press(touch);
            Release(touch, true);
        }
    }

    internal void Release(tk2dUITouch t, bool over)
    {
        touch = t;
        OnUp?.Invoke();
        OnUpUIItem?.Invoke(this);
        if (over)
        {
            OnClick?.Invoke();
            OnClickUIItem?.Invoke(this);
        }
        OnRelease?.Invoke();
        OnReleaseUIItem?.Invoke(this);
    }

    /// <summary>Whether a screen point is inside the collider's box as any camera sees it; with no collider
    /// (or a blank, unsized one) every point counts.</summary>
    internal bool IsOver(Vector2 screen)
    {
        Collider c = OwnCollider;
        if (c == null || (c.size == Vector3.one && c.center == Vector3.zero))
        {
            return true;
        }
        Bounds b = c.bounds;
        foreach (Camera cam in FindObjectsOfType<Camera>())
        {
            Vector3 p = cam.ScreenToWorldPoint(screen);
            if (p.x >= b.min.x && p.x <= b.max.x && p.y >= b.min.y && p.y <= b.max.y)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>The collider the scene gave the item, without making a blank one.</summary>
    Collider OwnCollider
    {
        get
        {
            Collider[] cs = gameObject.GetComponents<Collider>();
            return cs.Length > 0 ? cs[0] : null;
        }
    }

    /// <summary>A finger reaches the item only while it is active and its collider (if any) is on.</summary>
    internal bool Touchable
    {
        get { return isActiveAndEnabled && (OwnCollider == null || OwnCollider.enabled); }
    }
}

/// <summary>Dispatches the start's finger to the items, in the frame loop.</summary>
public class tk2dUIManager : MonoBehaviour
{
    static bool useMultiTouch;
    static Driver driver;
    static readonly Queue<Action> pending = new Queue<Action>();
    static List<tk2dUIItem> pressedItems = new List<tk2dUIItem>();
    static tk2dUITouch finger;

    static tk2dUIManager()
    {
        EngineHost.Resetting += () =>
        {
            useMultiTouch = false;
            driver = null;
            pending.Clear();
            pressedItems = new List<tk2dUIItem>();
            finger = default(tk2dUITouch);
        };
    }

    /// <summary>An instance property, as the caller's comment expects (no manager in the scene: it throws); one value for all.</summary>
    public bool UseMultiTouch
    {
        get { return useMultiTouch; }
        set { useMultiTouch = value; }
    }

    /// <summary>A finger goes down on the item at a screen point; the item hears it in the next frame.</summary>
    public static void PressItem(tk2dUIItem item, Vector2 screenPosition)
    {
        Input.SetTouch(screenPosition, true);
        finger = new tk2dUITouch { position = screenPosition };
        tk2dUITouch t = finger;
        Queue(() =>
        {
            pressedItems.Clear();
            if (item != null && item.Touchable)
            {
                pressedItems.AddRange(item.Chain());
                foreach (tk2dUIItem i in pressedItems.ToArray())
                {
                    i.Press(t);
                }
            }
        });
    }

    /// <summary>The finger moves; the pressed items' Touch follows at once.</summary>
    public static void MoveTouch(Vector2 screenPosition)
    {
        Input.SetTouch(screenPosition, true);
        finger = new tk2dUITouch { position = screenPosition };
        tk2dUITouch t = finger;
        foreach (tk2dUIItem i in pressedItems)
        {
            if (i != null)
            {
                i.Move(t);
            }
        }
    }

    /// <summary>The finger lifts; the pressed items hear it in the next frame.</summary>
    public static void ReleaseTouch()
    {
        Input.SetTouch(finger.position, false);
        tk2dUITouch t = finger;
        Queue(() =>
        {
            tk2dUIItem[] items = pressedItems.ToArray();
            pressedItems.Clear();
            foreach (tk2dUIItem i in items)
            {
                if (i != null)
                {
                    i.Release(t, i.IsOver(t.position));
                }
            }
        });
    }

    static void Queue(Action a)
    {
        if (driver == null)
        {
            GameObject go = new GameObject("tk2dUIManagerDriver");
            DontDestroyOnLoad(go);
            driver = go.AddComponent<Driver>();
        }
        pending.Enqueue(a);
    }

    sealed class Driver : MonoBehaviour
    {
        void Update()
        {
            while (pending.Count > 0)
            {
                pending.Dequeue()();
            }
        }
    }
}

/// <summary>A scrolled area: content measured along one axis, Value 0..1 places the content.</summary>
public class tk2dUIScrollableArea : MonoBehaviour
{
    public enum Axes { XAxis, YAxis }

    public GameObject contentContainer;
    public Axes scrollAxes = Axes.YAxis;
    public float VisibleAreaLength = 100f;
    float contentLength;
    float value;

    public float ContentLength
    {
        get { return contentLength; }
        set
        {
            contentLength = value;
            Place();
        }
    }

    public float Value
    {
        get { return value; }
        set
        {
            this.value = Mathf.Clamp01(value);
            Place();
        }
    }

    int Axis
    {
        get { return scrollAxes == Axes.XAxis ? 0 : 1; }
    }

    /// <summary>The extent along the axis of the renderers under the content.</summary>
    public float MeasureContentLength()
    {
        Transform content = contentContainer != null ? contentContainer.transform : transform;
        float min = float.MaxValue;
        float max = float.MinValue;
        foreach (Renderer r in content.GetComponentsInChildren<Renderer>())
        {
            Bounds b = r.bounds;
            Vector3 lo = content.InverseTransformPoint(b.min);
            Vector3 hi = content.InverseTransformPoint(b.max);
            min = Mathf.Min(min, Mathf.Min(lo[Axis], hi[Axis]));
            max = Mathf.Max(max, Mathf.Max(lo[Axis], hi[Axis]));
        }
        return max < min ? 0f : max - min;
    }

    void Place()
    {
        if (contentContainer == null)
        {
            return;
        }
        Vector3 p = contentContainer.transform.localPosition;
        float offset = value * Mathf.Max(0f, contentLength - VisibleAreaLength);
        contentContainer.transform.localPosition = Axis == 0 ? new Vector3(-offset, p.y, p.z) : new Vector3(p.x, offset, p.z);
    }
}
