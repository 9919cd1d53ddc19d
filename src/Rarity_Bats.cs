/*
 * Scatters every child of this object to a random start position and scale when the interaction
 * fires, then flies each one along a curved path up and out to a random side. A two-second tween
 * on animateFloat runs alongside and calls AnimateComplete when it finishes.
 */
using UnityEngine;
using DG.Tweening;
using System;

public class Rarity_Bats : LandingInteraction
{
    protected override void Animate()
    {
        // A trigger that arrives while Animating is still set is ignored.
        if (!Animating)
        {
            Animating = true;
            SoundManager.PlaySound("sfx_landing_rarity_03", HostPony, true, true);

            animateFloatTweener = DOTween.To(() => { return animateFloat; }, x => animateFloat = x, 1f, 2f).OnComplete(AnimateComplete);

            foreach (Transform child in transform)
            {
                child.localPosition = new Vector3(UnityEngine.Random.Range(-300, 300), UnityEngine.Random.Range(-40, 10), 0f);

                child.localScale = Vector3.one * UnityEngine.Random.Range(0.25f, 1f);

                Vector3[] path = new Vector3[2];
                path[1] = new Vector3(UnityEngine.Random.Range(-800, 800), 300, 0);
                // The control point is the midpoint between start and end, plus a random offset.
                // For example, a start of (0,0) and an end of (400,300) give a midpoint of
                // (200,150), which then shifts by up to ±200 in x and up to 200 downward.
                path[0] = child.localPosition + ((path[1] - child.localPosition) * 0.5f + new Vector3(UnityEngine.Random.Range(-200, 200), UnityEngine.Random.Range(-200, 0), 0));

                // DOPath moves the transform in world space, so both points are converted out of
                // this object's local space.
                path[0] = base.transform.TransformPoint(path[0]);
                path[1] = base.transform.TransformPoint(path[1]);

                child.DOPath(path, UnityEngine.Random.Range(0.8f, 1.6f), PathType.CatmullRom, PathMode.Ignore, 10);

                Vector3 scaledLocalEndingPosition = path[1] - path[0];

                // The bat faces from the control point toward the end, less 90 degrees so that its
                // up axis points along the flight. A straight-up direction (0,1) gives atan2 =
                // 90°, which becomes a rotation of 0.
                float angle = Mathf.Atan2(scaledLocalEndingPosition.y, scaledLocalEndingPosition.x) * Mathf.Rad2Deg - 90;

                child.localRotation = Quaternion.Euler(0f, 0f, angle);
            }
        }
    }
}
