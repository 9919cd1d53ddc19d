/*
 * Keeps an ordered array of objects and caches each one's renderer-bounds centre in this
 * transform's local space, forming a path. Every method that reshapes the array ends by calling
 * UpdatePositions, which keeps localPositions index-parallel with objects. The world-space view is
 * recomputed on each read, and the editor draws the path as boxes joined by lines shaded from
 * green to red.
 */
using UnityEngine;

public class Rarity_StitchesPath : MonoBehaviour
{
    public GameObject[] objects;

    [HideInInspector]
    public Vector2[] localPositions;

    [HideInInspector]
    public Vector2[] globalPositions
    {
        // Builds a new array on every read, so code that indexes it repeatedly transforms every
        // point each time.
        get
        {
            int count = localPositions.Length;
            Vector2[] points = new Vector2[count];

            for (int i = 0; i < count; i++)
            {
                points[i] = transform.TransformPoint(localPositions[i]);
            }

            return points;
        }
    }

    public void Clear()
    {
        // Sets an empty array rather than null, so localPositions also becomes empty.
        objects = new GameObject[0];

        UpdatePositions();
    }

    public void Remove(int num)
    {
        // Drops the last num entries. For example, five objects with Remove(2) keep the first
        // three, and a num at or above the length empties the array.
        int count = objects.Length - num;

        if (count < 0)
        {
            count = 0;
        }

        GameObject[] newObjects = new GameObject[count];

        for (int i = 0; i < count; i++)
        {
            newObjects[i] = objects[i];
        }

        objects = newObjects;

        UpdatePositions();
    }

    public void AutoFill(int fillLimit = 9999)
    {
        // Without a usable first entry, the path is seeded with the first child, which requires at
        // least one child to exist.
        if (objects == null || objects.Length == 0 || objects[0] == null)
        {
            objects = new GameObject[1];
            objects[0] = transform.GetChild(0).gameObject;
        }

        var remaining = new System.Collections.Generic.List<GameObject>();

        foreach (Transform child in transform)
        {
            remaining.Add(child.gameObject);
        }

        // Children already in objects are excluded, so they are not appended twice.
        remaining.RemoveAll(o => System.Array.IndexOf(objects, o) >= 0);

        // Seeded entries plus at most the unused children, so objects that are not children cannot
        // leave the fill loop short of room.
        int totalCount = objects.Length + Mathf.Clamp(fillLimit, 0, remaining.Count);
        GameObject[] newObjects = new GameObject[totalCount];
        int initialCount = objects.Length;

        for (int i = 0; i < initialCount; i++)
        {
            newObjects[i] = objects[i];
            remaining.Remove(objects[i]);
        }

        // Builds a greedy nearest-neighbour chain, where each step appends whichever remaining
        // child is closest to the most recently appended one. For example, starting from x=0 with
        // remaining children at 10, 30 and 25, it picks 10, then 25, then 30.
        for (int i = 0; remaining.Count > 0 && i < fillLimit; i++)
        {
            GameObject prevObject = newObjects[initialCount - 1];

            Vector2 prevCenter = prevObject.renderer.bounds.center;

            GameObject closestObject = null;
            Vector2 closestCenter = Vector2.zero;
            float closestDistance = float.MaxValue;

            foreach (GameObject remainingObject in remaining)
            {
                Vector2 remainingCenter = remainingObject.renderer.bounds.center;

                float remainingDistance = Vector2.Distance(prevCenter, remainingCenter);

                // With equal distances, the child found earlier in the list is kept.
                if (closestObject == null || remainingDistance < closestDistance)
                {
                    closestObject = remainingObject;
                    closestCenter = remainingCenter;
                    closestDistance = remainingDistance;
                }
            }

            newObjects[initialCount] = closestObject;

            initialCount++;

            remaining.Remove(closestObject);
        }

        objects = newObjects;

        UpdatePositions();
    }

    public void ReverseOrder()
    {
        int count = objects.Length;
        GameObject[] newObjects = new GameObject[count];

        for (int i = 0; i < count; i++)
        {
            newObjects[i] = objects[(objects.Length - i) - 1];
        }

        objects = newObjects;

        UpdatePositions();
    }

    public void UpdatePositions()
    {
        int count = objects.Length;
        localPositions = new Vector2[objects.Length];

        for (int i = 0; i < count; i++)
        {
            // Every entry must be non-null and have a renderer, because its bounds centre becomes
            // the path point.
            localPositions[i] = transform.InverseTransformPoint(objects[i].renderer.bounds.center);
        }
    }

    void OnDrawGizmos()
    {
        if (objects != null && localPositions != null)
        {
            // Resynchronises when the two arrays differ in length, for example after objects is
            // edited directly.
            if (objects.Length != localPositions.Length)
            {
                UpdatePositions();
            }

            for (int i = 0, count = globalPositions.Length; i < count; i++)
            {
                // Shading runs from green at the first point to red at the last.
                Gizmos.color = Color.Lerp(Color.green, Color.red, (float)i / (count - 1));

                Vector2 pos2 = globalPositions[i];

                Gizmos.DrawWireCube(pos2, Vector3.one * 10f);

                if (i > 0)
                {
                    Gizmos.DrawLine(globalPositions[i - 1], pos2);
                }
            }
        }
    }
}
