/*
 * Rocks the object endlessly about its z axis, swinging moveRange degrees toward a randomly chosen
 * side and back over three to five seconds.
 */
using UnityEngine;
using DG.Tweening;

public class Balloon : MonoBehaviour
{

    public float moveRange = 15f;

    void Start()
    {
        var moveDistance = moveRange;

        if (Random.value >= 0.5f)
        {
            moveDistance = -moveRange;
        }

        this.transform.DOLocalRotate(new Vector3(this.transform.localRotation.eulerAngles.x, this.transform.localRotation.eulerAngles.y, this.transform.localRotation.eulerAngles.z + moveDistance), Random.Range(3f, 5f)).SetLoops(-1, LoopType.Yoyo).SetEase(Ease.InOutQuad);
    }
}
