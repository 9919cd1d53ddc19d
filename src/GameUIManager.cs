/*
 * Runs the shared minigame flow on top of UIManager. PlayGame fills four player slots and plays
 * the host's intro voice-over. When that voice-over finishes the tutorial is hidden; when the
 * tutorial finishes a three-second countdown runs, and one second after it the gameStarted flag is
 * set. While started and not paused, Update ticks each AI slot's timer into the overridable
 * ActionGameAI, counts down gameTimer once timers are enabled, and calls EndGame at zero.
 * GoToEnding shows the winner's portrait and text, and opens the pullout menu after the winner's
 * voice-over.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Prime31;
using DG.Tweening;

public class GameUIManager : UIManager
{
	public GameObject Paused;
	protected float AIActionSpeedMin = 3f;
	protected float AIActionSpeedMax = 6f;
	public Camera cam;

	protected bool gamePaused = false;
	protected string HostPony;
	/// <summary>
	/// Highest countdown number already announced; StartCountdown resets it to 4 so the first tick,
	/// showing 3, triggers a line.
	/// </summary>
	int timerVO = 3;
	protected Vector3 TallyPosition = new Vector3(2850f, -125f, -10f);

	[HideInInspector]
	public string[] PonySlots;
	protected GameAIData[] AISlots;

	[HideInInspector]
	public bool gameStarted = false;
	float countTimer;
	protected float gameTimer;
	bool lowTimeWarning = false;
	bool timerEnabled = false;
	public Transform Ending;
	public tk2dTextMesh[] Timers;
	tk2dTextMesh Countdown;
	public GameObject CountdownPrefab;
	public GameObject EndingTextPrefab;

	static GameUIManager _instance;
	public static GameUIManager instance
	{
		get { return GameUIManager._instance; }
	}

	protected override void Awake()
	{
		// The static accessor returns whichever instance ran Awake last.
		_instance = this;

		base.Awake();
	}

	protected override void Start()
	{
		// The first current player is taken as host, so the player list must not be empty here.
		HostPony = MainController.instance.CurrentPlayers[ 0 ];

		// This creates the Countdown text, so it must run before Countdown is touched on the next
		// line.
		SetupLocalization();
		Countdown.gameObject.SetActive(false);

		UseMultitouch();

		base.Start();

		// The pullout menu stays hidden until tutorial spike_19 has been seen; GoToEnding applies
		// the same check before offering restart.
		if ( !SaveManager.GetTutorialSeen("spike_19") )
		{
			PulloutMenu.instance.HideMenu();
		}
	}

	/// <summary>
	/// Clones the countdown and ending text prefabs under their parents. Each clone keeps the
	/// prefab's name, since GoToEnding later finds the ending text by name under Ending.
	/// </summary>
	void SetupLocalization()
	{
		GameObject g = Instantiate(CountdownPrefab) as GameObject;
		g.name = CountdownPrefab.name;
		// The parent is assigned before the local transform is copied, so the prefab's authored
		// offsets apply relative to the new parent.
		g.transform.parent = transform.Find("tk2dCamera").Find("Anchor (MiddleCenter)");
		g.transform.localPosition = CountdownPrefab.transform.localPosition;
		g.transform.localRotation = CountdownPrefab.transform.localRotation;
		g.transform.localScale = CountdownPrefab.transform.localScale;
		Countdown = g.GetComponent<tk2dTextMesh>();
		
		g = Instantiate(EndingTextPrefab) as GameObject;
		g.name = EndingTextPrefab.name;
		g.transform.parent = Ending;
		g.transform.localPosition = EndingTextPrefab.transform.localPosition;
		g.transform.localRotation = EndingTextPrefab.transform.localRotation;
		g.transform.localScale = EndingTextPrefab.transform.localScale;
	}

	protected override void OnDisable()
	{
		// Kills the countdown tween by its id so its update and completion callbacks cannot fire
		// after the manager is disabled.
		DOTween.Kill("GameCountdown");

		base.OnDisable();
	}

	/// <summary>
	/// Hosts listed among minor characters reload the saved generic game scene; any other host
	/// loads the scene named host plus "-Game".
	/// </summary>
	public void RestartGame()
	{
		List<string> MinorCharacters = new List<string>(SaveManager.MinorAvailableCharacters);
		
		if ( MinorCharacters.Contains(HostPony) )
		{
			string game = SaveManager.GetCurrentGenericGame();
			MainController.instance.FadeOutToSceneParty(game, 0f, false);
		}
		else
		{
			MainController.instance.FadeOutToSceneParty(HostPony + "-Game", 0f, false);
		}
	}

	public virtual void PauseGame()
	{
		gamePaused = true;
	}

	public virtual void ResumeGame()
	{
		gamePaused = false;
	}

	/// <summary>
	/// slots and aiSlots must each have at least four entries. With HostPony "Host" in scene
	/// Generic-Game_Season3, the voice-over key becomes "host_14-s3g1".
	/// </summary>
	public void PlayGame( string[] slots, bool[] aiSlots )
	{
		AssignSlots(slots, aiSlots);
		StartVO();

		string VO = HostPony.ToLower() + "_14";
		if ( MainController.instance.loadedScene == "Generic-Game_Season3" )
		{
			VO = HostPony.ToLower() + "_14-s3g1";
		}
		if ( MainController.instance.loadedScene == "Generic-Game2_Season3" )
		{
			VO = HostPony.ToLower() + "_14-s3g2";
		}
		SoundManager.PlayVoiceOverChain(new string[] { VO }, HostPony, 0f, false);
		// HideTutorial unsubscribes itself, so this chain fires once per PlayGame.
		SoundManager.OnVOFinishCallback += HideTutorial;

		// Localytics
		int numPlayers = 0;
		// Counts human slots, e.g. aiSlots {false, true, true, false} gives 2 players.
		foreach (bool isAI in aiSlots)
		{
			if (!isAI) numPlayers ++;
		}
		Dictionary<string, string> attrs = new Dictionary<string, string>();
		attrs.Add("Pony Party", HostPony);
		attrs.Add("Players", numPlayers.ToString());
		Localytics.tagEventWithAttributes("Started Game", attrs);
	}

	/// <summary>
	/// Always fills exactly four slots. AI slots get difficulty 1 and an action interval drawn
	/// between 3 and 6 seconds; human slots get disabled AI data.
	/// </summary>
	void AssignSlots( string[] slots, bool[] aiSlots )
	{
		PonySlots = new string[4];
		AISlots = new GameAIData[4];

		for ( int i = 0; i < PonySlots.Length; i++ )
		{
			PonySlots[i] = slots[i];

			if ( aiSlots[i] )
			{
				AISlots[i] = new GameAIData( true, 1, Random.Range(AIActionSpeedMin, AIActionSpeedMax), 0f );
			}
			else
			{
				AISlots[i] = new GameAIData( false, 0, 0f, 0f );
			}

			SpeechBubbleUIManager.instance.SetupSpeechBubble(i, PonySlots[i]);
		}
	}

	protected virtual void StartVO()
	{
		SoundManager.StopMusic();
		TutorialUIManager.instance.ShowTutorial();
	}

	void HideTutorial()
	{
		SoundManager.OnVOFinishCallback -= HideTutorial;
		TutorialUIManager.instance.HideTutorial();

		// Next step of the chain: the countdown starts once the tutorial reports it has finished.
		TutorialUIManager.OnTutorialFinishCallback += StartCountdown;
	}

	protected virtual void StartCountdown()
	{
		TutorialUIManager.OnTutorialFinishCallback -= StartCountdown;

		Countdown.gameObject.SetActive(true);

		timerVO = 4;
		countTimer = 3f;
		// Tweens countTimer from 3 to 0 over three seconds. The id lets OnDisable kill the tween,
		// and on completion StartGameDelay runs.
		DOTween.To( () => countTimer, x => countTimer = x, 0f, 3f ).SetId("GameCountdown").OnUpdate(UpdateCountdown).OnComplete(StartGameDelay);
	}

	/// <summary>
	/// Shows the ceiling of countTimer and plays one line each time that ceiling drops. At 2.4 it
	/// shows 3 and plays _15; at 1.9 it plays _16; at 0.5 it plays _17; a tick at exactly 0 plays
	/// _18.
	/// </summary>
	void UpdateCountdown()
	{
		Countdown.text = Mathf.Ceil(countTimer).ToString();

		if ( Mathf.Ceil(countTimer) < timerVO )
		{
			timerVO = Mathf.CeilToInt(countTimer);

			if ( timerVO == 3 )
			{
				SoundManager.PlayVoiceOverChain(new string[] { HostPony.ToLower() + "_15" }, HostPony, 0f, false);
			}
			else if ( timerVO == 2 )
			{
				SoundManager.PlayVoiceOverChain(new string[] { HostPony.ToLower() + "_16" }, HostPony, 0f, false);
			}
			else if ( timerVO == 1 )
			{
				SoundManager.PlayVoiceOverChain(new string[] { HostPony.ToLower() + "_17" }, HostPony, 0f, false);
			}
			else
			{
				SoundManager.PlayVoiceOverChain(new string[] { HostPony.ToLower() + "_18" }, HostPony, 0f, false);
			}
		}
	}

	/// <summary>
	/// The tally sound plays only when the shown number changes, so calling this every frame with
	/// the same value stays silent.
	/// </summary>
	protected void UpdateText( tk2dTextMesh txt, int num )
	{
		if ( txt.text != "+" + num.ToString() )
		{
			SoundManager.PlaySound("sfx44_score_tally", true, true, 0f, 1f, 0.25f, true);

			txt.text = "+" + num.ToString();
		}
	}

	protected void StartGameDelay()
	{
		StartCoroutine(StartGameDelayed());
	}

	IEnumerator StartGameDelayed()
	{
		// The countdown digits are replaced by a localized string for one second before play
		// begins.
		SaveManager.SetLocalizedString("data", "gamesetup_02", Countdown);

		yield return new WaitForSeconds( 1f );

		StartGame();
	}

	protected virtual void StartGame()
	{
		Countdown.gameObject.SetActive(false);
		gameStarted = true;
	}

	/// <summary>
	/// Stops the countdown and deactivates the timer objects. HideTimers, in contrast, only hides
	/// renderers and leaves gameTimer running.
	/// </summary>
	protected void RemoveTimers()
	{
		timerEnabled = false;
		foreach ( tk2dTextMesh txt in Timers )
		{
			txt.gameObject.SetActive(false);
		}
	}

	protected void HideTimers()
	{
		foreach ( tk2dTextMesh txt in Timers )
		{
			txt.renderer.enabled = false;
		}
	}

	/// <summary>
	/// Sets timerEnabled, which makes Update start decrementing gameTimer. Every timer shows the
	/// time rounded up to whole units.
	/// </summary>
	protected void UpdateTimers()
	{
		timerEnabled = true;
		foreach ( tk2dTextMesh txt in Timers )
		{
			txt.text = Mathf.Ceil(gameTimer).ToString("0:00");
			txt.gameObject.SetActive(true);
		}
	}

	protected virtual void EndGame()
	{
		// The guard makes this run once, since it clears gameStarted and Update then returns
		// early.
		if ( !gameStarted )
		{
			return;
		}

		GameSetupUIManager.instance.EndGame();
		SetupEndIcons();
		gameStarted = false;
		SoundManager.StopLoopingSounds();

		// Localytics
		Dictionary<string, string> attrs = new Dictionary<string, string>();
		attrs.Add("Pony Party", HostPony);
		Localytics.tagEventWithAttributes("Ended Game", attrs);
	}

	protected void SetupEndIcons()
	{
		foreach ( Transform y in Ending.Find("Tally") )
		{
			Transform g = y.Find("Icon");
			g.renderer.enabled = false;
		}
	}

	/// <summary>
	/// Each tally child's name must contain one 'y' followed by its slot, e.g. "Tally2" splits to
	/// "2". The icon is moved to that slot's corner, keeping its own depth.
	/// </summary>
	protected void PlaceEndIcons()
	{
		foreach ( Transform y in Ending.Find("Tally") )
		{
			int slot = int.Parse(y.name.Split('y')[1]);

			Transform g = y.Find("Icon");
			g.position = new Vector3(GameSetupUIManager.instance.Corners[slot].transform.position.x, GameSetupUIManager.instance.Corners[slot].transform.position.y, g.position.z);
			g.renderer.enabled = true;
		}
	}

	/// <summary>
	/// Slides the slot's icon to 3 and 4 units offset from its "Empty" bar, with a cubic ease-out
	/// after the given delay.
	/// </summary>
	protected void AnimateEndIcon( int Slot, float animTime, float delay )
	{
		Transform g = Ending.Find("Tally").FindChild("Tally" + Slot.ToString()).Find("Icon");
		Transform bar = Ending.Find("Tally").FindChild("Tally" + Slot.ToString()).Find("Empty");
		Vector3 t = new Vector3(bar.localPosition.x + 3f, bar.localPosition.y + 4f, g.localPosition.z);
		g.DOLocalMove(t, animTime).SetEase(Ease.OutCubic).SetDelay(delay);
	}

	/// <summary>
	/// Winner indexes PonySlots, so it must be 0 to 3.
	/// </summary>
	protected void GoToEnding( int Winner )
	{
		if ( Ending == null )
			return;

		DidVisit = true;

		PulloutMenu.instance.ShowMenu();
		GameSetupUIManager.instance.HideCorners();

		Ending.Find("Tally").DOLocalMoveX(-2850f, 1f).SetEase(Ease.OutQuad);

		for ( int i = 0; i < 4; i++ )
		{
			// Sparkles are switched off only where both the Bar and its Sparkles children exist.
			if ( Ending.Find("Tally").FindChild("Tally"+i).Find("Bar") && Ending.Find("Tally").FindChild("Tally"+i).FindChild("Bar").Find("Sparkles") )
			{
				Ending.Find("Tally").FindChild("Tally"+i).FindChild("Bar").FindChild("Sparkles").gameObject.SetActive(false);
			}
		}

		float delay = 1f;
		tk2dSpriteFromTexture g = Ending.Find("Icon").GetComponent<tk2dSpriteFromTexture>();
		g.texture = Resources.Load("Images/Ponies/" + PonySlots[Winner] + "/Scan") as Texture;
		g.anchor = tk2dBaseSprite.Anchor.MiddleCenter;
		g.spriteCollectionSize.pixelsPerMeter = 1f;
		g.ForceBuild();

		tk2dTextMesh txt = Ending.Find("EndingText").GetComponent<tk2dTextMesh>();
		SaveManager.SetLocalizedString("data", "gamesetup_03", txt);

		SoundManager.PlayVoiceOverChain(new string[] { PonySlots[Winner].ToLower() + "_23" }, PonySlots[Winner], 0f, false);
		// After the winner's voice-over, AutomaticPullout opens the menu and unsubscribes itself.
		SoundManager.OnVOFinishCallback += AutomaticPullout;

		tk2dSprite end = Ending.Find("Icon").GetComponent<tk2dSprite>();
		// The portrait starts at double scale and both it and the text start fully transparent.
		// After a one-second delay both fade in over one second, and stars appear when the
		// portrait fade starts.
		end.scale = Vector3.one * 2;
		end.color = new Color(1f, 1f, 1f, 0f);
		txt.color = new Color(1f, 1f, 1f, 0f);

		DOTween.ToAlpha( () => end.color, x => end.color = x, 1f, 1f ).OnStart( EnableStars ).SetEase(Ease.OutQuad).SetDelay(delay);
		DOTween.ToAlpha( () => txt.color, x => txt.color = x, 1f, 1f ).SetEase(Ease.OutQuad).SetDelay(delay);

		g.gameObject.SetActive(true);
		txt.gameObject.SetActive(true);

		if ( SaveManager.GetTutorialSeen("spike_19") )
			PulloutMenu.instance.ShowRestart();
	}

	void AutomaticPullout()
	{
		SoundManager.OnVOFinishCallback -= AutomaticPullout;
		PulloutMenu.instance.OpenMenu();
	}

	void EnableStars()
	{
		if ( Ending != null )
			Ending.Find("Stars").gameObject.SetActive(true);
	}

	protected virtual void ActionGameAI( int slot, GameAIData data )
	{}

	/// <summary>
	/// Array elements are indexed directly, so timer changes persist in the struct array.
	/// ActionGameAI receives a copy, so changes it makes to data do not persist.
	/// </summary>
	void RunGameAI()
	{
		for ( int i = 0; i < AISlots.Length; i++ )
		{
			if ( AISlots[i].Enabled )
			{
				AISlots[i].Timer += Time.deltaTime;

				if ( AISlots[i].Timer >= AISlots[i].ActionTime )
				{
					AISlots[i].Timer = 0f;
					ActionGameAI( i, AISlots[i] );
				}
			}
		}
	}

	protected virtual void Update()
	{
		if ( !gameStarted )
		{
			return;
		}

		// While paused, the overlay shows and AI, timer and idle lines all stop.
		if ( gamePaused )
		{
			Paused.SetActive(true);
			
			return;
		}
		Paused.SetActive(false);

		RunGameAI();

		if ( timerEnabled )
		{
			gameTimer -= Time.deltaTime;

			// The low-time line plays once, the first frame the timer is at or below 5.
			if ( gameTimer <= 5 && !lowTimeWarning )
			{
				SpeechBubbleUIManager.instance.PlayVO(-1, "25", -1, false);
				lowTimeWarning = true;
			}
			if ( gameTimer <= 0 )
			{
				EndGame();
			}

			UpdateTimers();
		}

		// Every 8 seconds of unpaused play, one of three idle lines is picked at random.
		TutorialIdle += Time.deltaTime;
		if ( TutorialIdle >= 8f )
		{
			TutorialIdle = 0f;

			string[] Lines = new string[] { "22", "24", "26" };
			SpeechBubbleUIManager.instance.PlayVO(-1, Lines[Random.Range(0, Lines.Length)], -1, false);
		}
	}

	float TutorialIdle = 0;
	public bool DidVisit;
}

public struct GameAIData
{
	public bool Enabled;
	public int Difficulty;
	public float Timer;
	public float ActionTime;
	public float BonusTimer;

	/// <summary>
	/// Timer always starts at zero; omitted arguments default to zero.
	/// </summary>
	public GameAIData( bool _Enabled, int _Difficulty = 0, float _ActionTime = 0, float _BonusTimer = 0 )
	{
		Enabled = _Enabled;
		Difficulty = _Difficulty;
		Timer = 0f;
		ActionTime = _ActionTime;
		BonusTimer = _BonusTimer;
	}
}
