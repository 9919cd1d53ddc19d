/*
 * Manages the cake that hides a pony for a landing interaction, keeping its most recent instance
 * in a static for other code to reach. PonyHidden arms it. While armed and interacting, Animate
 * plays "Pop" once, and the completion handler then clears the flag, calls AnimateComplete and
 * raises OnPonyPopped. Other finished sequences loop the idle, with a random bounce while the pony
 * is inside.
 */
using UnityEngine;

public class PinkiePie_Cake : LandingInteraction
{
	public FateAnimator cake;
	public GameObject sparklers;
	public bool containsPony;

	public System.Action OnPonyPopped;

	private static PinkiePie_Cake _instance;
	public static PinkiePie_Cake instance { get { return _instance; } }

	private void Awake()
	{
		_instance = this;
	}

	public void PonyHidden()
	{
		containsPony = true;
	}

	protected override void AddHandlers()
	{
		base.AddHandlers();

		cake.AnimationCompleted += HandleAnimationComplete;
	}

	protected override void RemoveHandlers()
	{
		base.RemoveHandlers();

		cake.AnimationCompleted -= HandleAnimationComplete;
	}

	void Start()
	{
		cake.Play("Idle");
	}

	protected override void UpdateInteraction()
	{
		base.UpdateInteraction();

		// Sparklers show only while nobody is interacting and no pony is hidden.
		sparklers.gameObject.SetActive(!interacting && !containsPony);
	}

	protected override void Animate()
	{
		// Animating blocks a second "Pop" until the sequence completes.
		if (interacting && containsPony && !Animating && cake != null)
		{
			Animating = true;
			cake.Play("Pop");

			SoundManager.PlaySound("sfx_landing_pinkiepie_05", HostPony);
		}
	}

	protected void HandleAnimationComplete(FateAnimator animator, FateSequenceData sequence)
	{
		if (sequence.name == "Pop")
		{
			containsPony = false;

			cake.Play("Idle");
			AnimateComplete();

			if (OnPonyPopped != null) OnPonyPopped();
		}
		else if (containsPony)
		{
			// If still containing pony, choose between two idle animations
			cake.Play((Random.value < 0.25f) ? "Bounce" : "Idle");
		}
		else
		{
			// Play idle without bounce
			cake.Play("Idle");
		}
	}
}
