/*
 * On each enable, displaces the object by Offset, then springs it back after a one-second delay.
 */
using UnityEngine;
using DG.Tweening;

public class AnimateIn : MonoBehaviour
{
    public Vector3 Offset;

    private void OnEnable()
    {
        var newPos = transform.localPosition;

        transform.localPosition += Offset;

        transform.DOLocalMove(newPos, 0.5f, false).SetEase(Ease.OutBack).SetDelay(1f);
    }
}
