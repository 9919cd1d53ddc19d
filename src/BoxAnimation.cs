/*
 * Pops a box in from zero scale after a one-second wait plus a per-instance delay, then drops it
 * to a fixed local point while straightening its rotation. Start records the starting pose before
 * the coroutine builds and plays a single DOTween sequence.
 */
using DG.Tweening;
using DG.Tweening.Core;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BoxAnimation : MonoBehaviour
{
    
    public float delay;
    public bool noLoop;
    /// <summary>
    /// Pose captured in Start before any tween moves it. Reset restores it.
    /// </summary>
    Vector3 start;
    Quaternion startrot;
    
    void Start()
    {
        transform.localScale = Vector3.zero;
        start = transform.localPosition;
        startrot = transform.localRotation;

        StartCoroutine(StartBox());
    }

    IEnumerator StartBox()
    {
        yield return new WaitForSeconds(1f);

        Sequence seq = DOTween.Sequence();
        // When noLoop is false, the sequence opens by restoring the stored pose and zero scale.
        if (!noLoop)
            seq.AppendCallback(new TweenCallback(Reset));
        
        seq.AppendInterval(delay);
        seq.Append(transform.DOScale(Vector3.one, 0.5f).SetEase(Ease.OutBack));
        seq.Append(transform.DOLocalMove(new Vector3(0, -150, -3), 1f).SetEase(Ease.InBack));
        // Join runs the rotation alongside the move, both over the same second, rather than after
        // it.
        seq.Join(transform.DOLocalRotate(Vector3.zero, 1f).SetEase(Ease.OutQuad));
        seq.Play();
    }

    void Reset()
    {
        transform.localPosition = start;
        transform.localRotation = startrot;
        transform.localScale = Vector3.zero;
    }

}
