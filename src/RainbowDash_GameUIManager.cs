/*
 * Runs a game in which touches push a physics cloud toward hitboxes that hold each player's
 * balloons. Start hides the balloons 500 units below their home positions, StartVO raises and
 * tints them, and StartGame shows the cloud and subscribes to screen touches. Human touches and AI
 * actions both go through TouchPoint, which applies an impulse to the cloud away from the touch
 * point. CheckEnd ends the round once only one hitbox has balloons left. EndGame animates a tally
 * of PlayerItems, and Update freezes rigidbody velocities while paused and nudges the cloud when
 * nobody has touched it for IdleTime.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;

public class RainbowDash_GameUIManager : GameUIManager
{
    public GameObject BalloonParticle;
    public GameObject WindParticle;
    public Transform Cloud;
    public Transform Strike;
    public tk2dUIItem Touches;

    public RainbowDash_Hitbox[] Hitboxes;

    [HideInInspector]
    public int[] PlayerItems = new int[4];

    float IdleTime = 2f;
    float IdleTimer;

    public Rigidbody2D[] PhysicsObjects;
    Dictionary<Rigidbody2D, Vector3> StoredPhysicsObjects;
    List<tk2dUIItem> ClickedItems = new List<tk2dUIItem>();
    string[] SFXGem = new string[3] { "sfx_games_generic_05", "sfx_games_generic_01a", "sfx_games_generic_01b" };

    int currentSFXLightning;
    float MaxPower = 400;

    static RainbowDash_GameUIManager _instance;
    public static RainbowDash_GameUIManager instance { get { return _instance; } }

    protected override void Awake()
    {
        _instance = this;
        base.Awake();
    }

    protected override void Start()
    {
        // Runs before base.Start so the balloons already sit 500 units below home. StartVO later
        // tweens them back up.
        SetupBalloons();

        AIActionSpeedMin = 0.25f;
        AIActionSpeedMax = 1f;

        base.Start();
    }

    protected override void StartVO()
    {
        EnableBalloons();
        SoundManager.PlaySound("sfx_games_rainbowdash_05", HostPony, false, true, 0f, 1f, 0.5f, true);
        
        base.StartVO();
    }

    protected override void StartGame()
    {
        SoundManager.Instance.StartCoroutine(SoundManager.Instance.xFadeMusic(MainController.instance.GetCurrentSceneMusic(string.Empty), false, -1f));
        RemoveTimers();
        EnableCloud();
        EnableTouches();

        base.StartGame();
    }

    void SetupBalloons()
    {
        foreach (RainbowDash_Hitbox H in Hitboxes)
        {
            RainbowDash_Balloon[] Balloons = H.GetComponentsInChildren<RainbowDash_Balloon>();

            foreach (RainbowDash_Balloon B in Balloons)
            {
                B.HomePos = B.transform.position;
                B.transform.position += B.transform.up * -500;
            }
        }
    }

    void EnableBalloons()
    {
        foreach (RainbowDash_Hitbox H in Hitboxes)
        {
            RainbowDash_Balloon[] Balloons = H.GetComponentsInChildren<RainbowDash_Balloon>();

            foreach (RainbowDash_Balloon B in Balloons)
            {
                B.transform.DOMove(B.HomePos, 1f).SetEase(Ease.OutCubic);
                // Each balloon needs a child named Balloon with a tk2dSprite, or this line throws.
                // The tint comes from the pony in the hitbox's slot.
                B.transform.Find("Balloon").GetComponent<tk2dSprite>().color = SaveManager.CharacterBGColors[PonySlots[H.Slot]];
            }
        }
    }

    void DisableBalloons()
    {
        foreach (RainbowDash_Hitbox H in Hitboxes)
        {
            RainbowDash_Balloon[] Balloons = H.GetComponentsInChildren<RainbowDash_Balloon>();

            foreach (RainbowDash_Balloon B in Balloons)
            {
                // Drops the balloons 550 units below home, 50 further than the starting offset.
                B.transform.DOMove(B.HomePos + (B.transform.up * -550), 1f).SetEase(Ease.OutCubic);
            }
        }
    }

    void DisableTouches()
    {
        Touches.OnClickUIItem -= HandleScreenTouch;
    }

    void EnableTouches()
    {
        Touches.OnClickUIItem += HandleScreenTouch;
    }

    void EnableCloud()
    {
        SoundManager.PlaySound("sfx_games_rainbowdash_01", HostPony, false, true, 0f, 1f, 1f, true);
        Cloud.localScale = Vector3.zero;
        Cloud.DOScale(Vector3.one, 0.5f).SetEase(Ease.OutBack);
        Cloud.gameObject.SetActive(true);
    }

    public int CheckEnd()// Check the hitbox objects. If there are fewer than 2 left with balloons, end the game
    {
        int itemCount = 4;
        int Winner = 0;
        // Count starts at 4 and drops once for each emptied hitbox, so it matches the number of
        // survivors only with four hitboxes. Winner ends as the slot of the last hitbox that still
        // has balloons.
        int Count = 4;
        foreach (RainbowDash_Hitbox H in Hitboxes)
        {
            if (H.BalloonsLeft <= 0)
            {
                Count--;
            }
            else
            {
                Winner = H.Slot;
            }
        }

        if (Count == 1)
        {
            // Only the sole survivor is scored here, with 4 * 5 = 20 items. Within this class no
            // other player's entry is written.
            PlayerItems[Winner] = itemCount * 5;

            DisableTouches();
            StartCoroutine(GoToEnding());
        }

        return Count;
    }

    /// <summary>
    /// Delays EndGame by one second after CheckEnd finds a single survivor.
    /// </summary>
    IEnumerator GoToEnding()
    {
        yield return new WaitForSeconds(1f);
        EndGame();
    }

    protected override void EndGame()
    {
        if (!gameStarted) return;
        base.EndGame();

        DisableBalloons();
        SoundManager.Instance.StartCoroutine(SoundManager.Instance.xFadeMusic(MainController.instance.GetCurrentSceneMusic("GameEnding"), false, -1f));
        
        int Winner = 0;
        int BestScore = 0;
        for (int i = 0; i < PlayerItems.Length; i++)
        {
            // Strict greater-than keeps the lowest index on ties. If every score is 0, Winner
            // stays slot 0.
            if (PlayerItems[i] > BestScore)
            {
                BestScore = PlayerItems[i];
                Winner = i;
            }
        }

        Ending.Find("Tally").localPosition = TallyPosition;
        Ending.Find("Tally").DOLocalMoveX(0, 1f).SetEase(Ease.OutQuad).OnComplete(PlaceEndIcons);

        float Pause = 0.5f;
        float Pause2 = 0.5f;
        // Pause2 builds up the stagger: each scoring player adds 2 s (1.5 + 0.5) and each
        // non-scoring player adds 0.5 s. If player 0 scores, AnimateEndIcon gets 1.5, its bar
        // starts after 2 s, and the next player's icon call gets 3.5.
        float STime = 1; // Time it takes to place a icon
        for (int i = 0; i < PlayerItems.Length; i++) // Loop 4x for each player
        {
            tk2dSpriteFromTexture IconTex = Ending.Find("Tally").Find("Tally" + i).Find("Icon").GetComponent<tk2dSpriteFromTexture>();
            IconTex.texture = UnityEngine.Resources.Load("Images/Ponies/" + PonySlots[i] + "/Thumbnail") as Texture;
            IconTex.anchor = tk2dBaseSprite.Anchor.MiddleCenter;
            IconTex.spriteCollectionSize.pixelsPerMeter = 1;
            IconTex.ForceBuild();
            AnimateEndIcon(i, Pause, STime + Pause2);

            tk2dTextMesh txt1 = Ending.Find("Tally").Find("Tally" + i).Find("Text").GetComponent<tk2dTextMesh>();

            if (PlayerItems[i] > 0)
            {
                float YPos = -265;
                float YMax = 325;
                float YLength = Mathf.Abs(YPos) + Mathf.Abs(YMax);
                // PlayerItems[Winner] is the maximum, so it is above 0 whenever this branch runs.
                // Bars rise from -265 across 590 units: the winner reaches 325, and a player with
                // half the winner's items reaches -265 + 295 = 30.
                float ScoreMulti = (float)PlayerItems[i] / PlayerItems[Winner];

                Ending.Find("Tally").Find("Tally" + i).Find("Bar").localPosition = new Vector3(0, -265, 1);

                Ending.Find("Tally").Find("Tally" + i).Find("Bar").DOLocalMoveY(YPos + (YLength * ScoreMulti), 2f).SetEase(Ease.OutQuad).SetDelay(STime + Pause2 + Pause);//Place risen ground bars
                txt1.text = "+0";
                int itemCount = 0;
                // Counts an int from 0 up to the score over 2 s and refreshes the label on each
                // tween update.
                DOTween.To(() => itemCount, x => itemCount = x, PlayerItems[i], 2f).SetEase(Ease.OutQuad).SetDelay(STime + Pause2 + Pause).OnUpdate(() => UpdateText(txt1, itemCount)); //Place text that increments

                Pause2 += (STime * 1.5f);
                Pause2 += Pause;
            }
            else
            {
                Ending.Find("Tally").Find("Tally" + i).Find("Bar").localPosition = new Vector3(0, -265, 1);
                txt1.text = "+0";

                Pause2 += Pause;
            }
        }

        tk2dSlicedSprite fade = Ending.Find("Fade").GetComponent<tk2dSlicedSprite>();
        fade.color = new Color(0, 0, 0, 0);
        DOTween.ToAlpha(() => fade.color, x => fade.color = x, 3f / 4f, 0.5f).SetEase(Ease.OutQuad); //End Screen fade

        Ending.gameObject.SetActive(true); // Activate ending object

        float TweenFloat = 0f;
        // The 0-to-0 tween is only a timer. Pause2 plus 3 seconds after the tally starts, control
        // passes to GoToEnding with the winner's slot.
        DOTween.To(() => TweenFloat, x => TweenFloat = x, 0, (Pause2 + 3)).OnComplete(() => GoToEnding(Winner)); //Timer until menu

    }

    void HandleScreenTouch(tk2dUIItem clickedItem)
    {
        // Converts the touch from screen to world space so its distance to the cloud can be
        // measured.
        Vector2 TouchPos = cam.ScreenToWorldPoint(clickedItem.Touch.position);
        TouchPoint(TouchPos);
    }

    void TouchPoint(Vector2 TouchPos)
    {
        SoundManager.PlaySound("sfx_games_rainbowdash_02", HostPony, true, true, 0f, Random.Range(0.9f, 1.1f), 0.1f, true);

        // Any touch, human or AI, delays the idle drift by IdleTime (2 s).
        IdleTimer = IdleTime;
        GameObject E = Instantiate(WindParticle) as GameObject;
        E.name = "Wind";
        E.transform.position = new Vector3(TouchPos.x, TouchPos.y, -25);

        float Distance = Vector2.Distance(TouchPos, Cloud.position); // Get the distance between the touch point and the object
        // A touch 150 units away gives an impulse of 250, and a touch 400 or more units away gives
        // none. The force points from the touch toward the cloud, pushing the cloud away from the
        // touch.
        float Power = MaxPower - Distance; // The closer the point, the more power
        if (Power <= 0)
        {
            Power = 0;//Cant go below 0
        }

        Debug.DrawLine(TouchPos, Cloud.position, Color.red, 5f);

        Vector2 DiffVector = Cloud.position - (Vector3)TouchPos;
        DiffVector.Normalize();
        Cloud.rigidbody2D.AddForce(DiffVector * Power, ForceMode2D.Impulse);
    }

    public override void ResumeGame()
    {
        ResumePhysics();
        base.ResumeGame();
    }

    void PausePhysics()
    {
        if (!gameStarted) return;

        if (StoredPhysicsObjects == null)
        {
            StoredPhysicsObjects = new Dictionary<Rigidbody2D, Vector3>();

            foreach (Rigidbody2D R in PhysicsObjects)
            {
                // Velocity is stored in x and y and angular velocity in z. Update calls this on
                // every paused frame, so the null check lets only the first paused frame store and
                // zero the velocities.
                StoredPhysicsObjects.Add(R, new Vector3(R.velocity.x, R.velocity.y, R.angularVelocity));
                R.velocity = Vector2.zero;
                R.angularVelocity = 0;
            }
        }
    }

    void ResumePhysics()
    {
        if (!gameStarted) return;

        if (StoredPhysicsObjects != null)
        {
            foreach (KeyValuePair<Rigidbody2D, Vector3> K in StoredPhysicsObjects)
            {
                K.Key.velocity = new Vector2(K.Value.x, K.Value.y);
                K.Key.angularVelocity = K.Value.z;
            }

            // Clearing the store lets the next pause capture fresh velocities.
            StoredPhysicsObjects = null;
        }
    }

    void CloudIdle()
    {
        // Each call adds an impulse of 1 on each axis, toward one of four random diagonals.
        float XAngle = Random.value >= 0.5f ? -1 : 1;
        float YAngle = Random.value >= 0.5f ? -1 : 1;
        Cloud.rigidbody2D.AddForce(new Vector2(XAngle, YAngle) * 1, ForceMode2D.Impulse);
    }

    protected override void ActionGameAI(int slot, GameAIData data)
    {
        int BestTarget = 0;
        // The array index is treated as the slot. Every other slot with balloons becomes the
        // target in turn, and the search stops at each candidate with a 50% chance. If no slot
        // qualifies, the target stays index 0.
        for (int i = 0; i < Hitboxes.Length; i++)
        {
            if (i != slot && Hitboxes[i].BalloonsLeft > 0)
            {
                BestTarget = i;
                if (UnityEngine.Random.value > 0.5f)
                    break;
            }
        }

        Debug.DrawLine(Hitboxes[BestTarget].transform.position, Cloud.position, Color.blue, 1f);
        Vector2 DiffVector = Cloud.position - Hitboxes[BestTarget].transform.position;
        DiffVector.Normalize();

        // The touch lands 200 to 499 units past the cloud, on the side away from the target.
        // TouchPoint then pushes the cloud toward the target with an impulse of 400 minus that
        // distance: 200 at 200 units, falling to 0 at 400 units or more.
        Vector2 TouchPos = (Vector2)Cloud.position + (DiffVector * (UnityEngine.Random.Range(200, 500)));
        TouchPoint(TouchPos);

        base.ActionGameAI(slot, data);
    }
    
    protected override void Update()
    {
        if (!gameStarted) {
            base.Update();
            return;
        }

        if (gamePaused)
        {
            // Every paused frame reaches this call, but PausePhysics acts only on the first one,
            // and ResumeGame restores the stored velocities.
            PausePhysics();
            base.Update();
            return;
        }

        IdleTimer -= Time.deltaTime; 
        // IdleTimer starts at 0 and is clamped there, so the cloud gets a random nudge every frame
        // until a touch resets the timer.
        if (IdleTimer <= 0)
        {
            IdleTimer = 0;
            CloudIdle();
        }
        
        base.Update();
    }
}
