/*
 * Pulses forever toward a random scale between 0.75 and 1.25 and back, each leg lasting 2, 3 or 4
 * seconds.
 */
using UnityEngine;
using DG.Tweening;

public class PinkiePie_Mist : MonoBehaviour 
{
    void Start()
    {
        transform.DOScale(Vector3.one * Random.Range(0.75f, 1.25f), Random.Range(2, 5)).SetEase(Ease.Linear).SetLoops(-1, LoopType.Yoyo);
    }
}
