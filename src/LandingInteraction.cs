/*
 * Base for touchable scene props that animate on touch and on a random idle timer. Enabling runs
 * Setup, AddHandlers and StartIdle in that order. Update counts the timer down while the prop is
 * not animating and calls Animate once the timer drops below zero. Animate marks the prop busy,
 * and it stays busy until a subclass calls AnimateComplete, which clears the flag and draws a new
 * idle delay. A touch counts the interaction, listens for release on the touched item and asks any
 * present PonyFateManager and SpikeFateManager instance to react.
 */
using UnityEngine;
using DG.Tweening;

public class LandingInteraction : MonoBehaviour
{
    public bool PlayOnIdle = true;
    /// <summary>
    /// Idle delay range in seconds, inclusive at both ends. The defaults give 8 to 15 s.
    /// </summary>
    public Vector2 IdleRange = new Vector2(8f, 15f);
    [HideInInspector]
    public bool Animating = false;
    private float IdleTimer = 0f;

    protected float animateFloat = 0f;
    protected DG.Tweening.Tweener animateFloatTweener;
    
    protected bool interacting = false;
    protected tk2dUIItem interactionItem;

    protected string HostPony;

    [HideInInspector]
    public int interactions = 0;

    private void OnEnable()
    {
        Setup();
        AddHandlers();
        StartIdle();
    }

    protected virtual void OnDisable()
    {
        RemoveHandlers();
    }

    protected virtual void Setup()
    {
        // HostPony becomes "Common" when the first current player is in the minor list, and that
        // player's name otherwise. With no MainController it stays null.
        if (MainController.instance == null)
        {
            return;
        }

        bool minor = false;

        foreach (string s in SaveManager.MinorAvailableCharacters)
        {
            if (s == MainController.instance.CurrentPlayers[0])
            {
                minor = true;
                break;
            }
        }

        if (minor == true)
        {
            HostPony = "Common";
        }
        else
        {
            HostPony = MainController.instance.CurrentPlayers[0];
        }
    }

    protected virtual void AddHandlers()
    {
        tk2dUIItem item = GetComponent<tk2dUIItem>();
        item.OnDownUIItem += HandleOnDownUIItem;
    }

    protected virtual void RemoveHandlers()
    {
        // Kills the optional float tween so it does not keep running after the object is disabled.
        if (animateFloatTweener != null)
        {
            animateFloatTweener.Kill();
        }

        tk2dUIItem item = GetComponent<tk2dUIItem>();
        item.OnDownUIItem -= HandleOnDownUIItem;
        // Release is unsubscribed here as well, in case the object is disabled between a press and
        // its release.
        item.OnReleaseUIItem -= HandleOnReleaseUIItem;
    }

    protected virtual void Update()
    {
        if (Animating == false)
        {
            IdleTimer -= Time.deltaTime;

            // With PlayOnIdle off, the timer keeps dropping below zero, so turning the flag on
            // later fires Animate on the next frame.
            if (IdleTimer < 0f && PlayOnIdle == true)
            {
                Animate();
            }
        }

        UpdateInteraction();
    }

    protected virtual void UpdateInteraction()
    {
    }

    private void StartIdle()
    {
        IdleTimer = Random.Range(IdleRange.x, IdleRange.y);
    }
        

    protected virtual void HandleOnDownUIItem(tk2dUIItem obj)
    {
        interactions += 1;

        interactionItem = obj;
        StartInteracting();
        // Release is subscribed on the touched item for each press and removed on release, so each
        // press gets exactly one release callback.
        obj.OnReleaseUIItem += HandleOnReleaseUIItem;
        Animate();
        CallPonyAnimation();
    }
    protected virtual void HandleOnReleaseUIItem(tk2dUIItem obj)
    {
        obj.OnReleaseUIItem -= HandleOnReleaseUIItem;
        StopInteracting();
    }

    protected void CallPonyAnimation()
    {
        if (PonyFateManager.instance != null)
        {
            PonyFateManager.instance.CallInteract();
        }

        if (SpikeFateManager.instance != null)
        {
            SpikeFateManager.instance.CallInteract();
        }
    }

    protected virtual void Animate()
    {
        Animating = true;
    }

    protected virtual void AnimateComplete()
    {
        Animating = false;

        StartIdle();
    }

    protected virtual void StartInteracting()
    {
        interacting = true;
    }
    protected virtual void StopInteracting()
    {
        interacting = false;
        interactionItem = null;
    }
}
