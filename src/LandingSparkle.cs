/*
 * Twinkle effect that repeatedly grows, spins, brightens and fades a sprite on a random schedule.
 * Update counts SparkTimer down and calls PlaySparkle. PlaySparkle builds a new two-part DOTween
 * sequence and sets the timer to its length plus a fresh random delay. ResetSparkle hides the
 * sprite between runs, and OnEnable and OnDisable set up and restore that hidden state.
 */
using UnityEngine;
using DG.Tweening;

public class LandingSparkle : MonoBehaviour 
{
    Sequence seq;

    public float minTime = 0.5f;
    public float maxTime = 1.5f;
    public float minDelay = 2f;
    public float maxDelay = 5f;

    public float minScale = 0.5f;
    public float maxScale = 1f;

    public float minRotation = -30f;
    public float maxRotation = 30f;

    public bool loop = true;

    public Vector3 MovementOffset = Vector3.zero;
    private Vector3 OriginalPos;

    private float SparkTimer = 0f;

    private void OnEnable()
    {
        if (MovementOffset != Vector3.zero)
        {
            // The start point is recorded only when movement is used. Every run moves from it, so
            // repeated runs don't drift.
            OriginalPos = transform.localPosition;
        }

        SparkTimer = Random.Range(minDelay, maxDelay);

        ResetSparkle();
    }

    private void OnDisable()
    {
        if (seq != null)
        {
            seq.Kill();
        }

        ResetSparkle();
    }

    private void ResetSparkle()
    {
        tk2dSprite sprite = GetComponent<tk2dSprite>();
        // Fully transparent, zero scale and a random tilt leave the sprite invisible until the
        // next run.
        sprite.color = new Color(1f, 1f, 1f, 0f);
        if (MovementOffset != Vector3.zero)
        {
            transform.localPosition = OriginalPos;
        }
        transform.localScale = Vector3.zero;
        transform.localRotation = Quaternion.Euler(0, 0, UnityEngine.Random.Range(minRotation, maxRotation));
    }

    public void PlaySparkle()
    {
        tk2dSprite sprite = GetComponent<tk2dSprite>();
        ResetSparkle();

        float time = Random.Range(minTime, maxTime);
        float scale = Random.Range(minScale, maxScale);

        // Both targets are computed after the reset, so they are measured from OriginalPos. With
        // an offset of (0, 20, 0), the sparkle rises 10 units in the first half and 10 more in the
        // second.
        Vector3 middle = Vector3.Lerp(transform.localPosition, transform.localPosition + MovementOffset, 0.5f);
        Vector3 final = transform.localPosition + MovementOffset;

        if (seq != null)
        {
            seq.Kill();
        }

        seq = DOTween.Sequence();
        // First half: grows to a random scale, adds 90 degrees of spin and fades up to 0.9 alpha,
        // all over the same time.
        seq
           .Append(transform.DOScale(Vector3.one * scale, time).SetEase(Ease.OutQuad))
           .Join(transform.DOLocalRotate(new Vector3(0, 0, 90f), time, RotateMode.LocalAxisAdd))
           .Join(DOTween.ToAlpha(() => sprite.color, x => sprite.color = x, 0.9f, time));
        if (MovementOffset != Vector3.zero)
        {
            seq.Join(transform.DOLocalMove(middle, time));
        }
        // The second half mirrors the first: it shrinks to zero, spins another 90 degrees and
        // fades out, so one run lasts twice time.
        seq.Append(transform.DOScale(Vector3.zero, time).SetEase(Ease.InQuad))
           .Join(transform.DOLocalRotate(new Vector3(0, 0, 90f), time, RotateMode.LocalAxisAdd))
           .Join(DOTween.ToAlpha(() => sprite.color, x => sprite.color = x, 0f, time));
        if (MovementOffset != Vector3.zero)
        {
            seq.Join(transform.DOLocalMove(final, time));
        }

        seq.Play();

        // Example: a time of 1 s and a delay of 3 s give 2 + 3 = 5, so the next run starts 3 s
        // after this one ends.
        SparkTimer = seq.Duration(true) + Random.Range(minDelay, maxDelay);
    }

    void Update()
    {
        SparkTimer -= Time.deltaTime;

        if (SparkTimer <= 0f)
        {
            PlaySparkle();
        }
    }
}
