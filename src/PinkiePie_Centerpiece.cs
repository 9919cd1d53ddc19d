/*
 * Spawns bubbles at random points on a randomised interval and briefly lights the mask that
 * matches each point. Each click speeds up spawning for two seconds. Bubbles are kept in a list
 * capped at MaxBubbles, and the three sound effects play in turn.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;

public class PinkiePie_Centerpiece : Centerpiece
{
    public GameObject Bubble;
    public Transform[] BubblePoints;
    public GameObject[] Masks;

    float BubbleTimer;
    int MaxBubbles = 50;
    float SpeedModifier = 1;
    List<GameObject> Bubbles = new List<GameObject>();
    string[] SFXName = new string[3] { "sfx_centertable_pinkiepie_04", "sfx_centertable_pinkiepie_04a", "sfx_centertable_pinkiepie_04b" };
    int currentSound;

    protected override void Start()
    {
        HostPony = MainController.instance.CurrentPlayers[0];
        base.Start();
    }

    protected override void HandleOnClickUIItem(tk2dUIItem clickedItem)
    {
        // Spawn intervals become 0.2 to 0.3 s instead of 2 to 3 s. Restarting EndBurst on every
        // click keeps the burst going until two seconds after the last click.
        SpeedModifier = 0.1f;
        SpawnBubble();

        StopAllCoroutines();
        StartCoroutine(EndBurst());

        base.HandleOnClickUIItem(clickedItem);
    }

    IEnumerator EndBurst()
    {
        yield return new WaitForSeconds(2);
        SpeedModifier = 1;
    }

    void SpawnBubble()
    {
        BubbleTimer = UnityEngine.Random.Range(2f * SpeedModifier, 3f * SpeedModifier);

        // Destroys the oldest bubbles first, so at most 50 remain alive after the Add below.
        while (Bubbles.Count >= MaxBubbles)
        {
            Destroy(Bubbles[0]);
            Bubbles.RemoveAt(0);
        }

        SoundManager.PlaySound(SFXName[currentSound], HostPony, true, true, 0f, 1f, 1f, true);
        currentSound++;
        if (currentSound >= SFXName.Length) currentSound = 0;

        int rand = UnityEngine.Random.Range(0, BubblePoints.Length);
        Vector3 Pos = BubblePoints[rand].position;
        Pos.z = -50;
        GameObject G = Instantiate(Bubble) as GameObject;
        G.name = "Bubble";
        G.transform.parent = transform;
        G.transform.position = Pos;
        G.transform.localScale = Vector3.zero;

        Bubbles.Add(G);
        G.transform.DOScale(Vector3.one * Random.Range(0.5f, 1f), 2f).SetEase(Ease.OutBack);

        // Masks is indexed with the same random index as BubblePoints, so it needs at least as
        // many entries.
        GameObject light = Masks[rand];
        light.SetActive(true);

        float TweenFloat = 0f;
        // The 0-to-0 tween only serves as a 0.25 s timer. Killing by the light's name first
        // restarts that timer, so the light switches off 0.25 s after its latest spawn.
        DOTween.Kill(light.name);
        DOTween.To(() => TweenFloat, x => TweenFloat = x, 0, 0.25f).OnComplete(() => LightComplete(light)).SetId(light.name);
    }

    void LightComplete(GameObject obj)
    {
        obj.SetActive(false);
    }

    void Update()
    {
        // BubbleTimer starts at 0, so a bubble spawns on the first frame.
        BubbleTimer -= Time.deltaTime;
        if (BubbleTimer <= 0)
        {
            SpawnBubble();
        }
    }
}
