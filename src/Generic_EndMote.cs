/*
 * Makes the attached tk2d sprite start transparent, then loop forever: fade in while rising, then
 * fade out while rising again. Each half lasts the same randomly chosen time, and the rise is
 * applied relative to the current local height.
 */
using UnityEngine;
using DG.Tweening;

public class Generic_EndMote : MonoBehaviour
{

    void Start()
    {
        float fadeTime = Random.Range(1.0f, 2.0f);
        // Integer arguments pick the int overload, so the rise is a whole number from 5 to 9.
        float floatAmount = Random.Range(5, 10);

        tk2dSprite sprite = GetComponent<tk2dSprite>();

        sprite.color = new Color(sprite.color.r, sprite.color.g, sprite.color.b, 0f);

        Sequence seq = DOTween.Sequence();
        seq.SetLoops(-1);
        seq.Append(DOTween.ToAlpha(() => sprite.color, x => sprite.color = x, 1.0f, fadeTime).SetEase(Ease.InOutCubic));
        seq.Join(transform.DOLocalMoveY(floatAmount, fadeTime, false).SetEase(Ease.Linear).SetRelative());
        seq.Append(DOTween.ToAlpha(() => sprite.color, x => sprite.color = x, 0f, fadeTime).SetEase(Ease.InOutCubic));
        seq.Join(transform.DOLocalMoveY(floatAmount, fadeTime, false).SetEase(Ease.Linear).SetRelative());
        seq.Play();
    }
}
