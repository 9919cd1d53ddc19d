/*
 * Each trigger spawns a moth from the prefab as a child of this object, with a random scale and
 * tilt. The moth flies a jittered six-point path up and to the left over four seconds and is
 * destroyed when it arrives. Animating blocks new spawns only until a half-second tween completes,
 * so several moths can be in flight at once.
 */
using UnityEngine;
using DG.Tweening;
using System;

public class Rarity_Moth : LandingInteraction
{
    public GameObject mothPrefab;
    private Vector3 prevPosition;

    private float timeBetweenMoths = 0.5f;

    protected override void Animate()
    {
        if (!Animating)
        {
            SoundManager.PlaySound("sfx_landing_rarity_01", HostPony, true, true);
            Animating = true;

            // This half-second tween gates new spawns and is independent of the four-second
            // flight.
            animateFloatTweener = DOTween.To(() => { return animateFloat; }, x => animateFloat = x, 1f, timeBetweenMoths).OnComplete(AnimateComplete);

            GameObject moth = Instantiate(mothPrefab) as GameObject;
            moth.transform.parent = transform;
            moth.transform.localPosition = Vector3.zero;

            moth.transform.localScale = Vector3.one * UnityEngine.Random.Range(0.5f, 1f);
            moth.transform.localRotation = Quaternion.Euler(Vector3.forward * UnityEngine.Random.Range(-20, 20));

            float duration = 4f;

            int pointCount = 6;

            Vector3[] path = new Vector3[pointCount];

            // The end x falls between -2500 and -1500, and the end y is 2000, both in local units.
            Vector3 endPoint = new Vector3(-2000 + UnityEngine.Random.Range(-500, 500), 2000, 0);

            // The points start out evenly spaced on a straight line. An end of (-2000,2000) gives
            // steps of (-400,400) and points at (0,0), (-400,400) and so on up to (-2000,2000).
            float xOffset = endPoint.x / (pointCount - 1);
            float yOffset = endPoint.y / (pointCount - 1);

            float halfRange = xOffset * 0.5f;

            for (int i = 0; i < pointCount; i++)
            {
                path[i] = new Vector3(i * xOffset, i * yOffset, 0);

                // Only the interior points get jitter, of up to half a step's x length (200 units
                // in the example). The first point stays at the origin and the last stays at
                // endPoint.
                if (i > 0 && i < pointCount - 1)
                {
                    path[i].x += UnityEngine.Random.Range(-halfRange, halfRange);
                    path[i].y += UnityEngine.Random.Range(-halfRange, halfRange);
                }

                // DOPath works in world space, so each point is converted out of this object's
                // local space.
                path[i] = transform.TransformPoint(path[i]);
            }

            moth.transform.localPosition = Vector3.zero;

            prevPosition = moth.transform.localPosition;

            moth.transform.DOPath(path, duration, PathType.CatmullRom, PathMode.Ignore, 10).OnComplete(() =>
            {
                Destroy(moth);
            });
        }
    }

    private void DestroyMoth(GameObject moth)
    {
        if (moth != null)
        {
            Destroy(moth);
        }
    }
}
