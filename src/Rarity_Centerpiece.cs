/*
 * Each click breaks off the next Ice piece, alternating between two sounds. The piece flies
 * outward from the centre, spins and fades out. Once every Ice piece is gone, the next click
 * shatters the FinalIce pieces and blocks further clicks. A coroutine then tweens all pieces back
 * to the home positions recorded in Start and re-enables clicking.
 */
using UnityEngine;
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;

public class Rarity_Centerpiece : Centerpiece
{
    public Transform[] Ice;
    public Transform[] FinalIce;

    /// <summary>
    /// Local positions captured in Start, index-parallel with Ice and FinalIce, and used as tween
    /// targets by RestoreAllIce.
    /// </summary>
    private Vector3[] IceHome;
    private Vector3[] FinalIceHome;

    private Vector3 HomePos;

    /// <summary>
    /// The number of Ice pieces already broken, which is also the index of the next piece to break.
    /// </summary>
    private int IceCount;
    private int currentSound = 0;
    /// <summary>
    /// False from the final break until RestoreIce finishes; clicks in that window do nothing, not
    /// even the base handler.
    /// </summary>
    private bool canBreak = true;

    private string[] SFXName = new string[] { "sfx_centertable_rarity_06", "sfx_centertable_rarity_06a" };

    protected override void Start()
    {
        HostPony = MainController.instance.CurrentPlayers[0];

        IceHome = new Vector3[Ice.Length];
        for (int i = 0; i < Ice.Length; i++)
            IceHome[i] = Ice[i].localPosition;
        FinalIceHome = new Vector3[FinalIce.Length];
        for (int i = 0; i < FinalIce.Length; i++)
            FinalIceHome[i] = FinalIce[i].localPosition;

        // Home positions are recorded before base.Start runs.
        base.Start();
    }

    protected override void HandleOnClickUIItem(tk2dUIItem clickedItem)
    {
        if (!canBreak)
            return;

        // currentSound cycles through indices 0, 1, 0, 1 and so on, so consecutive clicks
        // alternate between the two sounds.
        SoundManager.PlaySound(SFXName[currentSound],HostPony);
        currentSound++;
        if (currentSound >= SFXName.Length)
            currentSound = 0;

        if (IceCount < Ice.Length)
        {
            Transform cur = Ice[IceCount];
            cur.Find("Particle").GetComponent<ParticleSystem>().Play();

            // The piece moves outward from the centrepiece origin. A piece at (30,40) normalises
            // to (0.6,0.8) and moves by (120,160) relative to where it is. A piece sitting exactly
            // at the origin gets a zero direction and stays in place.
            Vector2 dir = (Vector2)cur.localPosition - Vector2.zero;
            dir.Normalize();
            cur.DOLocalMove(dir * 200.0f, 0.5f).SetEase(Ease.OutCubic).SetRelative(true);
            // Spins to a random angle within ±180 degrees of its current rotation.
            cur.DOLocalRotate(new Vector3(0, 0, cur.localRotation.eulerAngles.z + UnityEngine.Random.Range(-180, 180)), 0.5f).SetEase(Ease.OutCubic);
            tk2dSprite piece = cur.GetComponent<tk2dSprite>();
            DOTween.ToAlpha(() => piece.color, x => piece.color = x, 0.0f, 0.5f).SetEase(Ease.OutCubic);

            IceCount++;
        }
        else
        {
            // The click after the last Ice piece breaks triggers the final break instead of
            // breaking another piece.
            canBreak = false;
            FinalBreak();
            SoundManager.PlaySound("sfx_centertable_rarity_06b",HostPony);
        }

        base.HandleOnClickUIItem(clickedItem);
    }

    void FinalBreak()
    {
        transform.Find("Sculpture").Find("FinalParticle").GetComponent<ParticleSystem>().Play();
        foreach (Transform cur in FinalIce)
        {
            Vector2 dir = (Vector2)cur.localPosition - Vector2.zero;
            dir.Normalize();
            cur.DOLocalMove(dir * 200.0f, 0.5f).SetEase(Ease.OutCubic).SetRelative(true);
            cur.DOLocalRotate(new Vector3(0, 0, cur.localRotation.eulerAngles.z + UnityEngine.Random.Range(-180, 180)), 0.5f).SetEase(Ease.OutCubic);
            tk2dSprite piece = cur.GetComponent<tk2dSprite>();
            DOTween.ToAlpha(() => piece.color, x => piece.color = x, 0.0f, 0.5f).SetEase(Ease.OutCubic);
        }
        StartCoroutine(RestoreIce());
    }

    IEnumerator RestoreIce()
    {
        // Pieces stay scattered for three seconds. RestoreAllIce then starts 0.5-second tweens,
        // and the extra 0.1 seconds lets them finish before clicks are allowed again.
        yield return new WaitForSeconds(3.0f);
        RestoreAllIce();
        yield return new WaitForSeconds(0.5f + 0.1f);
        IceCount = 0;
        canBreak = true;
    }

    void RestoreAllIce()
    {
        for (int i = 0; i < Ice.Length; i++)
        {
            Transform cur = Ice[i];
            cur.DOLocalMove(IceHome[i], 0.5f).SetEase(Ease.OutCubic);
            // Rotation returns to zero rather than to each piece's starting rotation.
            cur.DOLocalRotate(new Vector3(0, 0, 0), 0.5f).SetEase(Ease.OutCubic);
            tk2dSprite piece = cur.GetComponent<tk2dSprite>();
            DOTween.ToAlpha(() => piece.color, x => piece.color = x, 1.0f, 0.5f).SetEase(Ease.OutCubic);
        }
        for (int i=0; i < FinalIce.Length;i++)
        {
            Transform cur = FinalIce[i];
            cur.DOLocalMove(FinalIceHome[i], 0.5f).SetEase(Ease.OutCubic);
            cur.DOLocalRotate(new Vector3(0, 0, 0), 0.5f).SetEase(Ease.OutCubic);
            tk2dSprite piece = cur.GetComponent<tk2dSprite>();
            DOTween.ToAlpha(() => piece.color, x => piece.color = x, 1.0f, 0.5f).SetEase(Ease.OutCubic);
        }
    }
}
