/*
 * Wiggles the object at random intervals. Update counts down a timer set to a whole number of
 * seconds from 2 to 19, and when it runs out ShakeItem re-arms the timer and plays a short
 * z-rotation sequence.
 */
using UnityEngine;
using DG.Tweening;

public class TrunkItem: MonoBehaviour
{
    private float ShakeTimer;

    public void ShakeItem()
    {
        ShakeTimer = Random.Range(2, 20);

        // Zeroing the rotation first makes the ±15 targets below relative to upright, so repeated
        // shakes cannot drift.
        transform.localRotation = Quaternion.Euler(0f, 0f, 0f);
        var sequence = DOTween.Sequence();
        sequence.SetId(this.transform);
        sequence.Append(this.transform.DOLocalRotate(new Vector3(0, 0, transform.localRotation.eulerAngles.z - 15f), 0.1f));
        sequence.Append(this.transform.DOLocalRotate(new Vector3(0, 0, transform.localRotation.eulerAngles.z + 15f), 0.1f).SetLoops(3, LoopType.Yoyo));
        sequence.Append(this.transform.DOLocalRotate(new Vector3(0, 0, 0f), 0.1f));
        sequence.Play();
    }

    private void OnEnable()
    {
        ShakeTimer = Random.Range(2, 20);
    }

    void Update()
    {
        ShakeTimer -= Time.deltaTime;

        if (ShakeTimer <= 0)
        {
            ShakeItem();
        }
    }
}
