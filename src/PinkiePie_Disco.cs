/*
 * Plays a disco landing effect: the ball animates, a sound plays, the scene music is crossfaded,
 * and ray and dot sprites run tweened sequences. FadeMusicIn ends the interaction after three
 * seconds. The static instance property exposes whichever object last ran Setup.
 */
using UnityEngine;
using DG.Tweening;

public class PinkiePie_Disco : LandingInteraction
{
    public Transform Dots;
    public Transform Rays;
    public tk2dSpriteAnimator Ball;

    private static Color clear = new Color(1,1,1,0);
    private static PinkiePie_Disco _instance = null;

    public static PinkiePie_Disco instance { get { return _instance; } }

    protected override void Setup()
    {
        base.Setup();
        _instance = this;
    }
    protected override void OnDisable()
    {
        // Stops the landing sound started in Animate so it is not left playing after the object is
        // disabled.
        SoundManager.StopSound("sfx_landing_pinkiepie_03", HostPony);
        base.OnDisable();
    }

    System.Collections.IEnumerator FadeMusicIn()
    {
        // Three seconds matches the ray sequences (1 s plus 2 s). Animating is cleared only after
        // this wait, so Animate cannot restart before then.
        yield return new WaitForSeconds(3f);

        SoundManager.Instance.StartCoroutine(SoundManager.Instance.xFadeMusic(MainController.instance.GetCurrentSceneMusic(string.Empty), false, -1f));
        Ball.Stop();

        Animating = false;
        AnimateComplete();
    }

    protected override void Animate()
    {
        if (Animating) return;
        Animating = true;

        SoundManager.Instance.StartCoroutine(SoundManager.Instance.xFadeMusic(MainController.instance.GetCurrentSceneMusic(string.Empty), false, 0.175f));
        Ball.Play();
        // Stopping the sound first keeps repeated triggers from layering it.
        SoundManager.StopSound("sfx_landing_pinkiepie_03", HostPony);
        SoundManager.PlaySound("sfx_landing_pinkiepie_03", HostPony, true, true, 0f, 1f, 1f, true);

        StartCoroutine(FadeMusicIn()); 

        foreach (Transform R in Rays)
        {
            tk2dSprite TS = R.GetComponent<tk2dSprite>();
            R.localScale = Vector3.zero;

            Sequence s = DOTween.Sequence();
            s.Append(DOTween.ToAlpha(() => TS.color, x => TS.color = x, 0.5f, 0.5f).SetEase(Ease.OutQuad));
            s.Join(R.DOScale(Vector3.one, 0.5f).SetEase(Ease.OutQuad));
            // This 1 s rotation is joined with the 0.5 s fade and scale, so it sets the length of
            // the first stage. The second stage runs from 1 s to 3 s and ends with the ray faded
            // and shrunk to zero.
            s.Join(R.DOLocalRotate(new Vector3(0, 0, 180), 1f, RotateMode.LocalAxisAdd).SetEase(Ease.InQuad));
            s.Append(R.DOLocalRotate(new Vector3(0, 0, 180), 2f, RotateMode.LocalAxisAdd).SetEase(Ease.OutQuad));
            s.Join(DOTween.ToAlpha(() => TS.color, x => TS.color = x, 0.0f, 2).SetEase(Ease.OutQuad));
            s.Join(R.DOScale(Vector3.zero, 2).SetEase(Ease.OutQuad));
            s.Play();
        }

        float l = 2f;
        {
            // l2 is 0.5 s, so each dot stage has a 0.5 s fade and scale and a 1 s move.
            float l2 = l * .25f;
            {
                foreach (Transform O in Dots)
                {
                    tk2dSprite TS = O.GetComponent<tk2dSprite>();
                    // The int overload of Random.Range gives whole-number positions, with x from
                    // 100 to 1499 and y from -1500 to 1499.
                    TS.transform.localPosition = new Vector2(Random.Range(100, 1500), Random.Range(-1500, 1500));
                    // White with zero alpha, so the dot starts invisible and fades in with a white
                    // tint.
                    TS.color = clear;
                    Vector3 S = Vector3.one * (0.5f + Random.value * 0.5f);
                    TS.scale = S;

                    Sequence s = DOTween.Sequence();
                    s.AppendInterval(Random.Range(0f, 0.5f));
                    s.Append(DOTween.ToAlpha(() => TS.color, x => TS.color = x, 0.8f, l2).SetEase(Ease.InQuad));
                    s.Join(DOTween.To(() => TS.scale, x => TS.scale = x, S * 1.5f, l2).SetEase(Ease.InQuad));
                    s.Join(O.DOLocalMoveX(200, l2 * 2).SetEase(Ease.InQuad).SetRelative());
                    // Appended after the 1 s move, so the fade-out starts at the delay plus 1 s.
                    // The dot finishes 400 units right of its start, back at scale S, at most 2.5
                    // s in.
                    s.Append(DOTween.ToAlpha(() => TS.color, x => TS.color = x, 0f, l2).SetEase(Ease.OutQuad));
                    s.Join(DOTween.To(() => TS.scale, x => TS.scale = x, S, l2).SetEase(Ease.OutQuad));
                    s.Join(O.DOLocalMoveX(200, l2 * 2).SetEase(Ease.OutQuad).SetRelative());
                    s.Play();

                }
            }
        }
    }
}
