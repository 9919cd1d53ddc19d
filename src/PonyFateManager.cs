/*
 * Drives a character's FateAnimator through a loop of idle animations, mostly blinks with an
 * occasional smile separated by short random pauses, and plays numbered Custom animations when the
 * character is tapped. Before each animation starts, both completion handlers are removed and a
 * single one is added, so IdleComplete or InteractComplete decides what plays next. Update counts
 * the pause after an idle animation ends and then starts the next one, while isAnimating blocks
 * both the pause and new taps during an interaction. For PinkiePie in season 1, an Exit animation
 * sometimes replaces a smile, and play resumes with Enter once PinkiePie_Cake raises OnPonyPopped.
 */
using UnityEngine;

public class PonyFateManager : MonoBehaviour {

	/// <summary>
	/// The next Custom animation to play; it cycles from 1 to CustomAnimations.
	/// </summary>
	private int CurrentAnimation = 1;
	
	private FateAnimator fate;
	private bool isAnimating;
	private bool isIdle;
	private float IdleTimer;
	private float IdleTime;
	public int CustomAnimations;
	private int TimesUntilIdle;
	private bool SpecialIdle;
	private int TimesUntilSpecial;

	//singleton
	private static PonyFateManager _instance;
	
	public static PonyFateManager instance {
		get {
			return _instance;
		}
	}

	private int PonySeason;

	protected virtual void Awake () {
		// Each Awake replaces the instance, so the most recently awakened manager is the one
		// returned.
		_instance = this;
	}

	void Start () {

		if (MainController.instance != null) {
			PonySeason = MainController.instance.CalendarSeason;
		}
		this.GetComponent<tk2dUIItem>().OnClickUIItem += HandlePonyClick;
		fate = GetComponent<FateAnimator>();
		CallIdle ();
	}

	private void CheckSpecial() {
		// SpecialIdle makes the subscription happen only once. Random.Range with ints excludes the
		// maximum, so the first special comes after 2 to 4 smile cycles.
		if (fate.jsonText.name == "PinkiePie" && !SpecialIdle && PonySeason == 1) {
			SpecialIdle = true;
			PinkiePie_Cake.instance.OnPonyPopped += PinkieReturns;
			TimesUntilSpecial = UnityEngine.Random.Range (2, 5);
		}
	}

	#region Public Functions
	private void HandlePonyClick(tk2dUIItem clickedItem) {
		if (!isAnimating) {
			SoundManager.PlaySound ("sfx_landing_pony");
		}
		// CallInteract also returns early while animating; the guard above only stops the sound
		// from repeating.
		CallInteract ();
	}
	
	private void OnEnable() {
		// Restores the subscription that OnDisable removes.
		if (SpecialIdle) {
			PinkiePie_Cake.instance.OnPonyPopped += PinkieReturns;
		}
	}

	private void OnDisable() {
		if (fate.jsonText.name == "PinkiePie" && PonySeason == 1) {
			PinkiePie_Cake.instance.OnPonyPopped -= PinkieReturns;
		}
		RemoveHandlers ();
	}
	
	private void RemoveHandlers() {
		fate.AnimationCompleted -= IdleComplete;
		fate.AnimationCompleted -= InteractComplete;
	}
	#endregion
	
	
	#region Private Functions
	private void PinkieLeaves () {
		CallInteractSpecial ("Exit");
	}

	private void PinkieReturns () {
		// The Exit path of InteractComplete leaves isAnimating set; it is cleared here so that
		// Enter can play.
		isAnimating = false;
		CallInteractSpecial ("Enter");
	}

	#endregion
	
	#region IDLE STATE
	/// <summary>
	/// TimesUntilIdle starts at 0, so the first call plays Smile. After that it is reset to between
	/// 4 and 7, which gives 3 to 6 blinks between smiles. TimesUntilSpecial goes down only on smile
	/// cycles.
	/// </summary>
	private void CallIdle() {
		IdleTimer = 0f;
		// Random pause of 0.5 to 1.5 s before the next idle animation.
		IdleTime = UnityEngine.Random.Range (0.5f, 1.5f);
		isIdle = false;
		RemoveHandlers ();
		CheckSpecial ();
		TimesUntilIdle--;
		if (TimesUntilIdle <= 0) {
			TimesUntilSpecial--;
			if (TimesUntilSpecial <= 0 && SpecialIdle) {
				switch (fate.jsonText.name) {
				case "PinkiePie":
					PinkieLeaves ();
					TimesUntilSpecial = UnityEngine.Random.Range (2, 5);
					break;
				}
			} else {
				fate.Play("Smile");
			}
			TimesUntilIdle = UnityEngine.Random.Range (4, 8);
		} else {
			fate.Play("Blink");
		}
		fate.AnimationCompleted += IdleComplete;
	}
	
	/// <summary>
	/// Sets isIdle so Update begins the pause. For these two characters the timer is already full,
	/// so the next Update starts another idle animation with no pause.
	/// </summary>
	private void IdleComplete(FateAnimator anim, FateSequenceData data) {
		isIdle = true;
		if (fate.jsonText.name == "PrincessCelestia") {
			IdleTimer = IdleTime;
		}
		if (fate.jsonText.name == "PrincessLuna") {
			IdleTimer = IdleTime;
		}
	}
	#endregion
	
	#region INTERACT STATE
	/// <summary>
	/// With CustomAnimations = 3, taps play Custom1, Custom2, Custom3 and then Custom1 again.
	/// </summary>
	public void CallInteract() {
		if (isAnimating) {
			return;
		}
		isAnimating = true;
		RemoveHandlers ();
		CheckSpecial ();
		fate.Play("Custom" + CurrentAnimation);
		CurrentAnimation ++;
		if (CurrentAnimation > CustomAnimations) {
			CurrentAnimation = 1;
		}
		fate.AnimationCompleted += InteractComplete;

	}

	private void CallInteractSpecial (string animName) {
		if (isAnimating) {
			return;
		}
		isAnimating = true;
		RemoveHandlers ();
		fate.Play(animName);
		fate.AnimationCompleted += InteractComplete;
	}

	private void InteractComplete(FateAnimator anim, FateSequenceData data) {
		// After PinkiePie's season-1 Exit, control passes to the cake and isAnimating stays set,
		// so idles and taps remain blocked until PinkieReturns runs.
		if (fate.jsonText.name == "PinkiePie" && data.name == "Exit" && PonySeason == 1) {
			PinkiePie_Cake.instance.PonyHidden();
		} else {
			isAnimating = false;
			CallIdle();
		}
	}
	#endregion

	#region Idle Integration
	void Update () {
		// Nothing happens until an idle animation has completed and no interaction is running.
		if (!isIdle) {
			return;
		}
		if (isAnimating) {
			return;
		}
		IdleTimer += Time.deltaTime;
		if (IdleTimer >= IdleTime) {
			CallIdle();
		}
	}
	#endregion
}
