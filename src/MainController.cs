/*
 * Keeps one persistent controller alive across every scene and routes all scene changes through
 * it. A change runs through a full-screen fade or a party overlay, a short "Loading" scene, and
 * then an additive load of the target scene that fades back in. The same object holds cross-scene
 * state that other scenes fill in: current players, party progress per season, scan results, and
 * interaction counters. It also turns those counters into analytics events when a scene is left.
 * It runs the item-unlock popup, which builds item icons from each unlock name, animates them, and
 * calls OnUnlockPopupCallback when it is done or when nothing was unlocked.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using Prime31;

public class MainController : MonoBehaviour
{
	/// <summary>
	/// Seconds taken by each overlay tween in FadeIn and FadeOut.
	/// </summary>
	public float faderTime = 0.75f;
	public float garbageCollectTime = 0.25f;
	/// <summary>
	/// Either empty or "Party". FadeOut clears it and FadeOutParty sets it, so on the next
	/// LoadNextScene exactly one of FadeIn and FadeInParty does any work.
	/// </summary>
	private string fadeType = string.Empty;
	public GameObject PopupUnlock;
	/// <summary>
	/// The unlock popup currently on screen, created by ShowPopup. HandleClick and ClosePopup read
	/// it, and it is destroyed when the close animation ends.
	/// </summary>
	private GameObject Popup;
	
	#region Public Variables
	
	/// <summary>
	/// Element 0 is read as the pony name by FadeOutParty and CheckParty, so the list must not be
	/// empty when a party transition starts.
	/// </summary>
	public List<string> CurrentPlayers;
	
	// Parties
	public int CalendarSeason = 0;
	public string CalendarHost;
	public List<string> PartyLocationsVisited;
	/// <summary>
	/// Only ever raised to PartyLocationsVisited.Count in CheckParty, never lowered. Reaching 4
	/// marks the season 1 party as complete.
	/// </summary>
	public int CurrentHatsCompletion = 0;
	public bool DidCompleteParty = false;
	public bool DidEarnXP = false;
	public bool DidUnlockItems = false;
	
	// Parties Season 2
	public List<string> PartyLocationsVisited_Season2;
	/// <summary>
	/// Season 2 counterpart of CurrentHatsCompletion, kept in the same way from
	/// PartyLocationsVisited_Season2.
	/// </summary>
	public int CurrentHatsCompletion_Season2 = 0;
	public bool DidCompleteParty_Season2 = false;
	public bool DidEarnXP_Season2 = false;
	public bool DidUnlockItems_Season2 = false;
	
	// Invite
	public bool CanReceiveInvite;
	public bool DidSeeIntro = false;
	
	// Interactions List
	public List<LandingInteraction> Interactables;
	
	// Table Data
	public Dictionary<string, int> TableTrackingData;
	//"Food Eatten"
	//"Food Refills"
	//"Drink Taps"
	//"Cup Taps"
	//"Centerpiece Taps"
	//"Favor Taps"
	
	// Scanning
	public int scanCamera;
	/// <summary>
	/// Picks the "Pony Scanned" or "No Pony Scanned" status that LoadNextScene reports when a pony
	/// scene is left.
	/// </summary>
	public bool DidScanPony = false;
	public bool DidScanHost = false;
	/// <summary>
	/// CheckParty saves the party only in Join mode.
	/// </summary>
	public ScanMode scanMode;
	public enum ScanMode {
		Host,
		Join
	}
	
	/// <summary>
	/// Caller-supplied continuation for UnlockItems and UnlockScan. It fires once a popup closes,
	/// or at once when no popup is needed.
	/// </summary>
	public delegate void UnlockPopupCallback();
	public UnlockPopupCallback OnUnlockPopupCallback { get; set; }
	
	public delegate void FadeInCallback();
	/// <summary>
	/// Invoked at the end of either fade-in, just before isLoading is cleared.
	/// </summary>
	public FadeInCallback OnFadeInCallback { get; set; }
	
	public delegate void FadeOutCallback();
	/// <summary>
	/// Invoked when the screen is fully covered. FadeOutToScene and FadeOutToSceneParty add
	/// CleanScene here, and CleanScene removes itself after it runs.
	/// </summary>
	public FadeOutCallback OnFadeOutCallback { get; set; }
	
	// Debug Stuff
	public tk2dUIItem DebugBtn;
	/// <summary>
	/// Shown only in debug mode, together with FPS, through SetDebug.
	/// </summary>
	public GameObject Watermark;
	public GameObject FPS;
	public tk2dCamera cam;
	
	/// <summary>
	/// Active only while the primary mouse button or touch is held. Update turns it to face left or
	/// right of the WindCamera centre.
	/// </summary>
	public GameObject Windzone;
	public Camera WindCamera;
	
	/// <summary>
	/// Every system here is played on each scene transition.
	/// </summary>
	public ParticleSystem[] ConfettiBlast;
	
	public tk2dTextMesh partyText;
	
	public GameObject Party;
	public GameObject PartyBalloon;
	public GameObject PartyBalloon2;
	public GameObject PartyLogo;
	
	/// <summary>
	/// Dummy value for DOTween timers. Tweening it to 0 with OnComplete acts as a delayed call.
	/// </summary>
	private float TweenFloat;
	
	public tk2dTextMesh punText;
	
	/// <summary>
	/// Root of the full-screen fade overlay. Its sliced sprite and the sprites and text meshes of
	/// its direct children are faded together.
	/// </summary>
	public Transform fader;
	/// <summary>
	/// Target scene stored by the FadeOut entry points and consumed by LoadNextScene after the
	/// "Loading" scene is shown.
	/// </summary>
	private string nextSceneName;
	
	#endregion
	
	#region Private Variables
	
	/// <summary>
	/// Seconds spent in loadedScene, added up in Update. LoadNextScene buckets it for the "Left
	/// Scene" event and then resets it.
	/// </summary>
	private float SceneTimeElapsed = 0f;
	/// <summary>
	/// True from the start of a fade-out until a fade-in completes. CheckAndroidBack ignores the
	/// back key while it is set.
	/// </summary>
	private bool isLoading = false;
	
	// Singleton Thingies
	private static MainController _instance;
	/// <summary>
	/// Set in Awake, so the most recently awakened instance wins.
	/// </summary>
	public static MainController instance
	{
		get { return _instance; }
	}
	
	[HideInInspector]
	public bool didVisitHome = false;
	
	[HideInInspector]
	public bool didVisitCalendar = false;
	
	[HideInInspector]
	public string previousScene = string.Empty;
	
	[HideInInspector]
	public string loadedScene = string.Empty;
	
	#endregion
	
	protected virtual void Awake ()
	{
		_instance = this;
	}
	
	// Use this for initialization
	protected virtual void Start ()
	{
		// Keeps this object alive through Application.LoadLevel calls, which replace every other
		// object in the scene, including the loads of "Title" and "Loading".
		DontDestroyOnLoad(this);
		
		SetDebug();
		DebugBtn.OnClickUIItem += HandleDebugClick;
		
		SetupFader();
		
		SoundManager.Instance.StartCoroutine(SoundManager.Instance.xFadeMusic(GetCurrentSceneMusic("Title")));
		// Non-additive load, so this controller's own scene is unloaded and only this object
		// carries over.
		Application.LoadLevel("Title");
	}
	
	
	/// <summary>
	/// Flips SaveManager.DebugBuild and then reapplies visibility through SetDebug.
	/// </summary>
	private void HandleDebugClick(tk2dUIItem obj) 
	{
		if( SaveManager.DebugBuild ) 
		{
			SaveManager.DebugBuild = false;
		}
		else 
		{
			SaveManager.DebugBuild = true;
		}
		SetDebug();
	}
	
	/// <summary>
	/// Called at start and after each toggle. It reads both build flags from SaveManager each time,
	/// so it is safe to call repeatedly.
	/// </summary>
	private void SetDebug()
	{
		// Show the Debug Button outside release builds, but only render it in Debug mode
		DebugBtn.gameObject.SetActive( !SaveManager.ReleaseBuild );
		DebugBtn.renderer.enabled = SaveManager.DebugBuild;
		DebugBtn.transform.Find("BG").renderer.enabled = SaveManager.DebugBuild;
		
		// If in Debug mode, show the fps/watermark
		FPS.SetActive( SaveManager.DebugBuild );
		Watermark.SetActive( SaveManager.DebugBuild );
	}
	
	private void ChangePun()
	{
		// Fills punText with a random entry from the "loadingpuns" localized set, so each
		// transition can show a different line.
		SaveManager.SetLocalizedStringRandom("loadingpuns", punText);
	}
	
	private void ChangePartyTip()
	{
	}
	
	public void BlastConfetti()
	{
		foreach( ParticleSystem confetti in ConfettiBlast )
		{
			confetti.Play();
		}
	}
	
	/// <summary>
	/// Removes each delegate in a snapshot of the invocation list, which leaves the callback null.
	/// Iterating the snapshot avoids changing the list being walked.
	/// </summary>
	public void CleanAllUnlockCallbacks()
	{
		if( OnUnlockPopupCallback != null && OnUnlockPopupCallback.GetInvocationList() != null )
		{
			foreach( UnlockPopupCallback callback in OnUnlockPopupCallback.GetInvocationList() )
			{
				OnUnlockPopupCallback -= callback;
			}
		}
	}
	
	/// <summary>
	/// Same approach as CleanAllUnlockCallbacks, applied to OnFadeInCallback.
	/// </summary>
	public void CleanAllFadeInCallbacks()
	{
		if( OnFadeInCallback != null && OnFadeInCallback.GetInvocationList() != null )
		{
			foreach( FadeInCallback callback in OnFadeInCallback.GetInvocationList() )
			{
				OnFadeInCallback -= callback;
			}
		}
	}
	
	// Update is called once per frame
	private void Update ()
	{
		// Unity reports the Android back button as KeyCode.Escape.
		if( Input.GetKeyDown(KeyCode.Escape) ) 
		{
			CheckAndroidBack();
		}
		
		if (Input.GetMouseButtonDown(0))
		{
			Windzone.SetActive( true );
		}
		
		if( Input.GetMouseButton(0) )
		{
			// Pointer x greater than 0 in world space means the right half relative to the camera
			// origin, which gives a 90° yaw. Otherwise the yaw is 270°.
			if( WindCamera.ScreenToWorldPoint(Input.mousePosition).x > 0 ) 
			{
				Windzone.transform.rotation = Quaternion.Euler(0, 90, 0);
			}
			else 
			{
				Windzone.transform.rotation = Quaternion.Euler(0, 270, 0);
			}
		}
		
		if( Input.GetMouseButtonUp(0) )
		{
			Windzone.SetActive( false );
		}
		
		// Time is counted only after the first additive scene has been loaded.
		if( !string.IsNullOrEmpty(loadedScene) ) 
		{
			SceneTimeElapsed += Time.deltaTime;
		}
	}
	
	/// <summary>
	/// Leaves the overlay hidden and fully transparent, so the first FadeOut starts from alpha 0.
	/// Only direct children are touched, because foreach over a Transform does not recurse.
	/// </summary>
	private void SetupFader()
	{
		fader.gameObject.SetActive(false);
		
		tk2dSlicedSprite fade = fader.GetComponent<tk2dSlicedSprite>();
		fade.color = new Color(fade.color.r, fade.color.g, fade.color.b, 0);
		
		foreach( Transform child in fader )
		{
			if( child.GetComponent<tk2dSprite>() )
			{
				tk2dSprite sprite = child.GetComponent<tk2dSprite>();
				sprite.color = new Color(sprite.color.r, sprite.color.g, sprite.color.b, 0f);
			}
			
			if( child.GetComponent<tk2dSlicedSprite>() )
			{
				tk2dSlicedSprite sprite = child.GetComponent<tk2dSlicedSprite>();
				sprite.color = new Color(sprite.color.r, sprite.color.g, sprite.color.b, 0f);
			}
			
			if( child.GetComponent<tk2dTextMesh>() )
			{
				tk2dTextMesh sprite = child.GetComponent<tk2dTextMesh>();
				sprite.color = new Color(sprite.color.r, sprite.color.g, sprite.color.b, 0f);
			}
		}
	}

	protected virtual void OnApplicationQuit() 
	{
		print("Quit App");
	}
	
	protected virtual void OnApplicationPause(bool pauseStatus) 
	{
		print("Paused App: " + pauseStatus);

		// Runs on resume only (pauseStatus false). It clears the per-session visit flags, and if
		// either invite cleanup reports true, the game is sent to Home.
		if( !pauseStatus ) 
		{
			didVisitHome = false;
			didVisitCalendar = false;
			
			bool invite = SaveManager.CleanAllInvites();
			bool invite2 = SaveManager.CleanAllInvites_Season2();
			
			if( invite || invite2 ) 
			{
				instance.FadeOutToScene("Home");
			}
		}
	}
	
	/// <summary>
	/// Snaps the overlay to opaque and tweens it to transparent over faderTime. It does nothing
	/// after a party fade-out, because fadeType is still "Party" and FadeInParty handles that case.
	/// </summary>
	protected virtual void FadeIn()
	{		
		if( !string.IsNullOrEmpty(fadeType) ) 
		{
			return;
		}
		
		fader.gameObject.SetActive(true);
		
		tk2dSlicedSprite fade = fader.GetComponent<tk2dSlicedSprite>();
		fade.color = new Color(fade.color.r, fade.color.g, fade.color.b, 1);
		// Each tween is tagged with its sprite as id, so killing by that id stops an earlier fade
		// on the same sprite before the new one starts.
		DOTween.Kill(fade);
		// Only the root tween carries OnComplete. The child tweens use the same duration, so
		// FadeInComplete runs when all of them finish.
		DOTween.To ( () => fade.color, x => fade.color = x, new Color(fade.color.r, fade.color.g, fade.color.b, 0f),
				   faderTime ).SetEase(Ease.InOutQuad).OnComplete(FadeInComplete).SetId(fade);
		
		foreach( Transform child in fader )
		{
			if( child.GetComponent<tk2dSprite>() )
			{
				tk2dSprite sprite = child.GetComponent<tk2dSprite>();
				sprite.color = new Color(sprite.color.r, sprite.color.g, sprite.color.b, 1);
				DOTween.Kill(sprite);
				DOTween.To ( () => sprite.color, x => sprite.color = x, new Color(sprite.color.r, sprite.color.g, sprite.color.b, 0f),
				           faderTime ).SetEase(Ease.InOutQuad).SetId(sprite);
			}
			
			if( child.GetComponent<tk2dSlicedSprite>() )
			{
				tk2dSlicedSprite sprite = child.GetComponent<tk2dSlicedSprite>();
				sprite.color = new Color(sprite.color.r, sprite.color.g, sprite.color.b, 1);
				DOTween.Kill(sprite);
				DOTween.To ( () => sprite.color, x => sprite.color = x, new Color(sprite.color.r, sprite.color.g, sprite.color.b, 0f),
				           faderTime ).SetEase(Ease.InOutQuad).SetId(sprite);
			}
			
			if( child.GetComponent<tk2dTextMesh>() )
			{
				tk2dTextMesh sprite = child.GetComponent<tk2dTextMesh>();
				sprite.color = new Color(sprite.color.r, sprite.color.g, sprite.color.b, 1);
				DOTween.Kill(sprite);
				DOTween.To ( () => sprite.color, x => sprite.color = x, new Color(sprite.color.r, sprite.color.g, sprite.color.b, 0f),
				           faderTime ).SetEase(Ease.InOutQuad).SetId(sprite);
			}
		}
	}
	
	/// <summary>
	/// Hides the overlay, resumes the caller through OnFadeInCallback, and re-enables the back key.
	/// </summary>
	protected virtual void FadeInComplete()
	{	
		fader.gameObject.SetActive(false);
		
		if( OnFadeInCallback != null )
		{
			OnFadeInCallback();
		}
		
		isLoading = false;
	}
	
	/// <summary>
	/// Mirror of FadeIn, taking the overlay from alpha 0 to 1. Clearing fadeType here lets the next
	/// LoadNextScene use the plain FadeIn.
	/// </summary>
	protected virtual void FadeOut()
	{
		fadeType = string.Empty;
		
		fader.gameObject.SetActive(true);
		
		tk2dSlicedSprite fade = fader.GetComponent<tk2dSlicedSprite>();
		fade.color = new Color(fade.color.r, fade.color.g, fade.color.b, 0);
		DOTween.Kill(fade);
		DOTween.To ( () => fade.color, x => fade.color = x, new Color(fade.color.r, fade.color.g, fade.color.b, 1f),
				   faderTime ).SetEase(Ease.InOutQuad).OnComplete(FadeOutComplete).SetId(fade);
		
		foreach( Transform child in fader )
		{
			if( child.GetComponent<tk2dSprite>() )
			{
				tk2dSprite sprite = child.GetComponent<tk2dSprite>();
				sprite.color = new Color(sprite.color.r, sprite.color.g, sprite.color.b, 0f);
				DOTween.Kill(sprite);
				DOTween.To ( () => sprite.color, x => sprite.color = x, new Color(sprite.color.r, sprite.color.g, sprite.color.b, 1f),
					        faderTime ).SetEase(Ease.InOutQuad).SetId(sprite);
			}
			
			if( child.GetComponent<tk2dSlicedSprite>() )
			{
				tk2dSlicedSprite sprite = child.GetComponent<tk2dSlicedSprite>();
				sprite.color = new Color(sprite.color.r, sprite.color.g, sprite.color.b, 0f);
				DOTween.Kill(sprite);
				DOTween.To ( () => sprite.color, x => sprite.color = x, new Color(sprite.color.r, sprite.color.g, sprite.color.b, 1f),
					        faderTime ).SetEase(Ease.InOutQuad).SetId(sprite);
			}
			
			if( child.GetComponent<tk2dTextMesh>() )
			{
				tk2dTextMesh sprite = child.GetComponent<tk2dTextMesh>();
				sprite.color = new Color(sprite.color.r, sprite.color.g, sprite.color.b, 0f);
				DOTween.Kill(sprite);
				DOTween.To ( () => sprite.color, x => sprite.color = x, new Color(sprite.color.r, sprite.color.g, sprite.color.b, 1f),
					        faderTime ).SetEase(Ease.InOutQuad).SetId(sprite);
			}
		}
	}
	
	/// <summary>
	/// Runs once the screen is covered. Sounds are stopped before OnFadeOutCallback, which normally
	/// holds CleanScene, moves on to the "Loading" scene.
	/// </summary>
	protected virtual void FadeOutComplete()
	{
		SoundManager.StopAllSounds();
		
		if( OnFadeOutCallback != null )
		{
			OnFadeOutCallback();
		}
	}
	
	private void PlayMovie( string movieGame, string movieName )
	{
		if( !string.IsNullOrEmpty(movieGame) && !string.IsNullOrEmpty(movieName) )
		{
			// Plays "Videos/<movieGame>/<movieName>.mov" letterboxed on black, and any touch
			// cancels it. The call is skipped when either part is empty.
			Handheld.PlayFullScreenMovie ("Videos/" + movieGame + "/" + movieName + ".mov", Color.black, FullScreenMovieControlMode.CancelOnInput, FullScreenMovieScalingMode.AspectFit);
		}
	}
	
	/// <summary>
	/// First half of a normal scene change. Order: flag loading, remove the debug button, clear
	/// tutorial, highlight and sound callbacks, pick a pun, fire confetti, store the target, hook
	/// CleanScene, and start the fade-out.
	/// </summary>
	public virtual void FadeOutToScene(string sceneName, float delay = 0f)
	{
		isLoading = true;
		
		if( DebugBtn != null ) 
		{
			// Once destroyed, the button compares equal to null, so later calls skip this step.
			Destroy(DebugBtn.gameObject);
		}
		
		if( TutorialUIManager.instance != null ) 
		{
			TutorialUIManager.instance.CleanAllCallbacks();
		}
		HighlightManager.instance.CleanAllHighlights();
		SoundManager.CleanAllCallbacks();
		
		ChangePun();
		BlastConfetti();
		
		// Fade tweens and the WaitForSeconds in GoToLoading run on scaled time, so a paused
		// timeScale would stall the whole transition.
		Time.timeScale = 1f;
		
		nextSceneName = sceneName;
		
		OnFadeOutCallback += CleanScene;
		FadeOut();
	}
	
	/// <summary>
	/// Second half of a scene change, with no fade-out. It records the target and goes straight to
	/// LoadNextScene, which loads it additively and fades in.
	/// </summary>
	public virtual void FadeInToScene(string sceneName, float delay = 0f)
	{
		Time.timeScale = 1f;
		
		nextSceneName = sceneName;
		LoadNextScene();
	}
	
	/// PARTIES ////
	protected virtual void FadeInParty()
	{		
		// Reveals the scene after a party transition: the party backdrop and its children fade out
		// over 0.5s, the balloons slide off to ±800, and the logo fades.
		if( fadeType != "Party" ) 
		{
			return;
		}
		
		// Party BG
		tk2dSlicedSprite PartyBG = Party.GetComponent<tk2dSlicedSprite>();
		DOTween.ToAlpha( () => PartyBG.color, x => PartyBG.color = x, 0f, 0.5f).SetEase(Ease.OutQuad);
		
		// Children
		foreach( Transform child in Party.transform )
		{
			if( child.GetComponent<tk2dSprite>() )
			{
				tk2dSprite sprite = child.GetComponent<tk2dSprite>();
				DOTween.Kill(sprite);
				sprite.color = new Color(sprite.color.r, sprite.color.g, sprite.color.b, 1);
				DOTween.To ( () => sprite.color, x => sprite.color = x, new Color(sprite.color.r, sprite.color.g, sprite.color.b, 0f),
					        0.5f ).SetEase(Ease.InOutQuad).SetId(sprite);
			}
			
			if( child.GetComponent<tk2dTextMesh>() )
			{
				tk2dTextMesh sprite = child.GetComponent<tk2dTextMesh>();
				DOTween.Kill(sprite);
				sprite.color = new Color(sprite.color.r, sprite.color.g, sprite.color.b, 1);
				DOTween.To ( () => sprite.color, x => sprite.color = x, new Color(sprite.color.r, sprite.color.g, sprite.color.b, 0f),
					        0.5f ).SetEase(Ease.InOutQuad).SetId(sprite);
			}
		}
		
		// Balloons
		PartyBalloon.transform.DOLocalMoveX( -800f, 0.5f ).SetEase(Ease.OutBack);
		PartyBalloon2.transform.DOLocalMoveX( 800f, 0.5f ).SetEase(Ease.OutBack);
		
		// Logo
		tk2dSprite logoSprite = PartyLogo.GetComponent<tk2dSprite>();
		DOTween.Kill(logoSprite);
		logoSprite.color = new Color(logoSprite.color.r, logoSprite.color.g, logoSprite.color.b, 1);
		DOTween.To ( () => logoSprite.color, x => logoSprite.color = x, new Color(logoSprite.color.r, logoSprite.color.g, logoSprite.color.b, 0f),
				    0.5f ).SetEase(Ease.InOutQuad).SetId(logoSprite);
		
		// A 0.5s timer that matches the fades above, after which the party objects are switched
		// off.
		DOTween.To( () => TweenFloat, x => TweenFloat = x, 0.0f, 0.5f ).OnComplete( FadeInCompleteParty );
	}
	
	/// <summary>
	/// Deactivates every party overlay object and then does the same follow-up as FadeInComplete.
	/// </summary>
	protected virtual void FadeInCompleteParty()
	{	
		Party.gameObject.SetActive(false);
		PartyBalloon.SetActive(false);
		PartyBalloon2.SetActive(false);
		PartyLogo.SetActive(false);
		
		if( OnFadeInCallback != null )
		{
			OnFadeInCallback();
		}
		
		isLoading = false;
	}
	
	/// <summary>
	/// Party counterpart of FadeOutComplete. CheckParty calls it after its bookkeeping, not a tween
	/// callback.
	/// </summary>
	protected virtual void FadeOutCompleteParty()
	{
		SoundManager.StopAllSounds();
		
		if( OnFadeOutCallback != null )
		{
			OnFadeOutCallback();
		}
	}
	
	/// <summary>
	/// Party version of FadeOutToScene. It keeps the debug button and shows the party overlay
	/// instead of the plain fader. firstLoad selects the scan-icon and text layout over the pony
	/// icon and loader.
	/// </summary>
	public virtual void FadeOutToSceneParty(string sceneName, float delay = 0f, bool firstLoad = false)
	{
		isLoading = true;
		
		if( TutorialUIManager.instance != null ) 
		{
			TutorialUIManager.instance.CleanAllCallbacks();
		}
		HighlightManager.instance.CleanAllHighlights();
		SoundManager.CleanAllCallbacks();
		
		ChangePartyTip();
		BlastConfetti();
		
		Time.timeScale = 1f;
		
		nextSceneName = sceneName;
		
		OnFadeOutCallback += CleanScene;
		FadeOutParty(firstLoad);
	}
	
	protected virtual void FadeOutParty(bool firstLoad = false)
	{	
		fadeType = "Party";
		
		// These child names must exist under Party, because the Transform.Find results are used
		// without a null check.
		Transform loader = Party.transform.Find("Loader");
		Transform icon = Party.transform.Find("Icon");
		Transform scanIcon = Party.transform.Find("ScanIcon");
		
		if( firstLoad ) 
		{
			scanIcon.gameObject.SetActive(true);
			partyText.gameObject.SetActive(true);
			
			icon.gameObject.SetActive(false);
			loader.gameObject.SetActive(false);
			
			PartyLogo.SetActive(true);
		}
		else 
		{
			scanIcon.gameObject.SetActive(false);
			partyText.gameObject.SetActive(false);
			
			icon.gameObject.SetActive(true);
			loader.gameObject.SetActive(true);
			
			PartyLogo.SetActive(false);
		}
		
		Party.gameObject.SetActive(true);
		PartyBalloon.gameObject.SetActive(true);
		PartyBalloon2.gameObject.SetActive(true);
		
		PartyLogo.transform.localScale = Vector3.zero;
		PartyLogo.GetComponent<tk2dSprite>().color = new Color(1f, 1f, 1f, 1f);
		
		// Every direct child starts at zero scale and full alpha, ready for the pop-in tweens
		// below.
		foreach( Transform child in Party.transform )
		{
			child.localScale = Vector3.zero;
			
			if( child.GetComponent<tk2dSprite>() )
			{
				tk2dSprite sprite = child.GetComponent<tk2dSprite>();
				DOTween.Kill(sprite);
				sprite.color = new Color(sprite.color.r, sprite.color.g, sprite.color.b, 1);
			}
			
			if( child.GetComponent<tk2dTextMesh>() )
			{
				tk2dTextMesh sprite = child.GetComponent<tk2dTextMesh>();
				DOTween.Kill(sprite);
				sprite.color = new Color(sprite.color.r, sprite.color.g, sprite.color.b, 1);
			}
		}
		
		// The pony shown in the overlay comes from CurrentPlayers[0]. Its
		// "Images/Ponies/<name>/Scan" texture is rebuilt into the icon sprite at 1 pixel per unit
		// and shown at double scale.
		string name = instance.CurrentPlayers[0];
		// The dictionary indexer throws when the player's name is not a key, so every playable
		// name needs an entry in CharacterBGColors.
		Color col = SaveManager.CharacterBGColors[name];
		tk2dSpriteFromTexture icSpriteFromTexture = icon.GetComponent<tk2dSpriteFromTexture>();
		icSpriteFromTexture.texture = Resources.Load("Images/Ponies/" + name + "/Scan") as Texture;
		icSpriteFromTexture.anchor = tk2dBaseSprite.Anchor.MiddleCenter;
		icSpriteFromTexture.spriteCollectionSize.pixelsPerMeter = 1f;
		icSpriteFromTexture.ForceBuild();
		icon.GetComponent<tk2dSprite>().scale = Vector3.one * 2f;
		
		
		// Party BG
		tk2dSlicedSprite PartyBG = Party.GetComponent<tk2dSlicedSprite>();
		PartyBG.color = new Color(PartyBG.color.r, PartyBG.color.g, PartyBG.color.b, 0f);
		
		DOTween.ToAlpha( () => PartyBG.color, x => PartyBG.color = x, 1f, 0.5f).SetEase(Ease.OutQuad);
		
		// Staggered pop-in: icon and scan icon at 0s, loader and text at 0.25s, logo at 0.5s, each
		// taking 0.5s with an OutBack overshoot.
		icon.DOScale( Vector3.one, 0.5f ).SetEase(Ease.OutBack);
		loader.DOScale( Vector3.one, 0.5f ).SetEase(Ease.OutBack).SetDelay(0.25f);
		
		scanIcon.DOScale( Vector3.one, 0.5f ).SetEase(Ease.OutBack);
		partyText.transform.DOScale( Vector3.one, 0.5f ).SetEase(Ease.OutBack).SetDelay(0.25f);
		
		PartyLogo.transform.DOScale( Vector3.one, 0.5f ).SetEase(Ease.OutBack).SetDelay(0.5f);
		
		
		// Balloons
		PartyBalloon.transform.localPosition = new Vector3(-800f, PartyBalloon.transform.position.y, PartyBalloon.transform.position.z);
		PartyBalloon2.transform.localPosition = new Vector3(800f, PartyBalloon2.transform.position.y, PartyBalloon2.transform.position.z);
		PartyBalloon.transform.DOLocalMoveX( -250f, 0.5f ).SetEase(Ease.OutBack).SetDelay(0.5f);
		PartyBalloon2.transform.DOLocalMoveX( 250f, 0.5f ).SetEase(Ease.OutBack).SetDelay(0.5f);
		
		// Holds the overlay for 1.75s, long enough for the last 0.5s-delayed, 0.5s-long tweens to
		// finish, before CheckParty runs.
		DOTween.To( () => TweenFloat, x => TweenFloat = x, 0.0f, 1.75f ).OnComplete( CheckParty );
	}
	
	/// <summary>
	/// Updates the current season's progress, tags a one-time completion event, saves the party
	/// when joining on any day but Sunday, and then completes the fade-out. A CalendarSeason other
	/// than 1 or 2 skips straight to the fade-out.
	/// </summary>
	protected virtual void CheckParty()
	{
		print ("Checking Party...");
		string name = instance.CurrentPlayers[0];
		
		if( instance.CalendarSeason == 1 ) 
		{
			// Counts
			if( CurrentHatsCompletion < PartyLocationsVisited.Count ) 
			{
				CurrentHatsCompletion = PartyLocationsVisited.Count;
			}
			
			// DidCompleteParty makes sure the "Completed Party" event is tagged only once, even
			// though the count stays at 4 or more.
			if( CurrentHatsCompletion >= 4 && !instance.DidCompleteParty ) 
			{
				Dictionary<string, string> attributes = new Dictionary<string, string>();
				attributes.Add("Pony", name);
				Localytics.tagEventWithAttributes("Completed Party", attributes);
				
				instance.DidCompleteParty = true;
			}
		}
		else if( instance.CalendarSeason == 2 ) 
		{
			// Counts
			if( CurrentHatsCompletion_Season2 < PartyLocationsVisited_Season2.Count ) 
			{
				CurrentHatsCompletion_Season2 = PartyLocationsVisited_Season2.Count;
			}
			
			if( CurrentHatsCompletion_Season2 >= 4 && !instance.DidCompleteParty_Season2 ) 
			{
				Dictionary<string, string> attributes = new Dictionary<string, string>();
				attributes.Add("Pony", name);
				Localytics.tagEventWithAttributes("Completed Party Season 2", attributes);
				
				instance.DidCompleteParty_Season2 = true;
			}
		}
		
		
		// Day Pulse
		string day = DateTime.Now.DayOfWeek.ToString().ToUpper();
		
		if( instance.CalendarSeason == 1 ) 
		{
			if( instance.scanMode == ScanMode.Join && day != "SUNDAY" ) 
			{
				SaveManager.SaveParty();
			}
		}
		else if( instance.CalendarSeason == 2 ) 
		{
			if( instance.scanMode == ScanMode.Join && day != "SUNDAY" ) 
			{
				SaveManager.SaveParty_Season2();
			}
		}
		
		FadeOutCompleteParty();
	}
	
	/// <summary>
	/// One-shot handler. It unsubscribes itself first, so a later fade-out does not load "Loading"
	/// twice, then waits 0.2s and replaces the scene with "Loading".
	/// </summary>
	protected virtual void CleanScene()
	{
		OnFadeOutCallback -= CleanScene;
		
		StartCoroutine( GoToLoading() );
	}
	IEnumerator GoToLoading()
	{
		yield return new WaitForSeconds(0.2f);
		Application.LoadLevel("Loading");
	}
	
	/// <summary>
	/// Reports analytics for the scene being left, loads nextSceneName additively, chooses music
	/// and the sleep policy for the new scene, then starts whichever fade-in matches fadeType.
	/// Nothing is reported on the first load, when loadedScene is still empty.
	/// </summary>
	public virtual void LoadNextScene()
	{
		if( !string.IsNullOrEmpty(loadedScene) ) 
		{
			Localytics.tagScreen(loadedScene);
			
			bool hasPony = false;
			// Pony scenes are recognised by their "-Landing", "-Game", "-Table" or "-Photo"
			// suffix. Only these report the pony scan status.
			if( loadedScene.IndexOf("-Landing") != -1 || loadedScene.IndexOf("-Game") != -1 ||
			   loadedScene.IndexOf("-Table") != -1 || loadedScene.IndexOf("-Photo") != -1 ) {
				hasPony = true;
			}
			
			bool landingEvent = false;
			string landingPercentage = string.Empty;
			string landingOverall = string.Empty;
			
			if( loadedScene.IndexOf("-Landing") != -1 ) 
			{
				landingEvent = true;
				
				float totalCount = 0;
				float totalMax = 0;
				int totalOverall = 0;
				
				// totalCount counts interactables touched at least once and totalMax counts them
				// all. For example, 3 of 10 touched gives 0.3, which is passed with the thresholds
				// to GetBucketString. totalOverall adds up all interactions.
				foreach( LandingInteraction interactable in Interactables ) 
				{
					if( interactable.interactions > 0 ) 
					{
						totalCount++;
					}
					
					totalMax++;
					
					totalOverall += interactable.interactions;
				}
				
				float percentage = (totalCount / totalMax);
				landingPercentage = SaveManager.GetBucketString(percentage, new float[] { 0.05f, 0.10f, 0.15f, 0.25f, 0.5f, 0.75f, 1f }, 
					new string[] { "0-5%", "6-10%", "11-15%", "16-25%", "26-50%", "51-75%", "76-100%" });
				
				landingOverall = SaveManager.GetBucketString(totalOverall, new float[] { 5f, 10f, 15f, 25f, 50f }, 
					new string[] { "0-5 Interactions", "6-10 Interactions", "11-15 Interactions", "16-25 Interactions", 
					"26-50 Interactions", ">50 Interactions" });
			}
			
			bool tableEvent = false;
			string tableFoodEatenCount = string.Empty;
			string tableFoodRefillCount = string.Empty;
			string tableDrinkTapCount = string.Empty;
			string tableCupTapCount = string.Empty;
			string tableCenterpieceCount = string.Empty;
			string tableFavorCount = string.Empty;
			
			if( loadedScene.IndexOf("-Table") != -1 ) 
			{
				tableEvent = true;
				
				// All six TableTrackingData keys must be present, since the indexer throws on a
				// missing key. Each count is turned into a label from the same 5/10/15/25/50
				// thresholds.
				tableFoodEatenCount = SaveManager.GetBucketString(TableTrackingData["Food Eatten"], new float[] { 5f, 10f, 15f, 25f, 50f }, 
					new string[] { "0-5 Eatten", "6-10 Eatten", "11-15 Eatten", "16-25 Eatten", "26-50 Eatten", ">50 Eatten" });
				tableFoodRefillCount = SaveManager.GetBucketString(TableTrackingData["Food Refills"], new float[] { 5f, 10f, 15f, 25f, 50f }, 
					new string[] { "0-5 Refills", "6-10 Refills", "11-15 Refills", "16-25 Refills", "26-50 Refills", ">50 Refills" });
				tableDrinkTapCount = SaveManager.GetBucketString(TableTrackingData["Drink Taps"], new float[] { 5f, 10f, 15f, 25f, 50f }, 
					new string[] { "0-5 Taps", "6-10 Taps", "11-15 Taps", "16-25 Taps", "26-50 Taps", ">50 Taps" });
				tableCupTapCount = SaveManager.GetBucketString(TableTrackingData["Cup Taps"], new float[] { 5f, 10f, 15f, 25f, 50f }, 
					new string[] { "0-5 Taps", "6-10 Taps", "11-15 Taps", "16-25 Taps", "26-50 Taps", ">50 Taps" });
				tableCenterpieceCount = SaveManager.GetBucketString(TableTrackingData["Centerpiece Taps"], new float[] { 5f, 10f, 15f, 25f, 50f }, 
					new string[] { "0-5 Taps", "6-10 Taps", "11-15 Taps", "16-25 Taps", "26-50 Taps", ">50 Taps" });
				tableFavorCount = SaveManager.GetBucketString(TableTrackingData["Favor Taps"], new float[] { 5f, 10f, 15f, 25f, 50f }, 
					new string[] { "0-5 Taps", "6-10 Taps", "11-15 Taps", "16-25 Taps", "26-50 Taps", ">50 Taps" });
			}
			
			string interstitalPonyEvent = string.Empty;
			if( DidScanPony ) 
			{
				interstitalPonyEvent = "Pony Scanned";
			}
			else 
			{
				interstitalPonyEvent = "No Pony Scanned";
			}
			
			// Thresholds are in seconds: 60*5 is 300 for five minutes, up to 60*60 for one hour.
			// Nine labels are given for eight thresholds.
			string timeInScene = SaveManager.GetBucketString(SceneTimeElapsed, new float[] { 15, 30, 60, 60*5, 60*10, 60*15, 60*30, 60*60 }, 
				new string[] { "0-15 Seconds", "16-30 Seconds", "31-60 Seconds", "1 - 5 Minutes", "6-10 Minutes", "11-15 Minutes", "16-30 Minutes", 
					"31-60 Minutes", ">1 Hour" });
			
			Dictionary<string, string> leftAttributes = new Dictionary<string, string>();
			leftAttributes.Add("Scene", loadedScene);
			leftAttributes.Add("Time In Scene", timeInScene);
			Localytics.tagEventWithAttributes("Left Scene", leftAttributes);
			
			if( hasPony ) 
			{
				leftAttributes = new Dictionary<string, string>();
				leftAttributes.Add("Status", interstitalPonyEvent);
				Localytics.tagEventWithAttributes("Pony Scanned on Parties", leftAttributes);
			}
			
			if( landingEvent )
			{
				leftAttributes = new Dictionary<string, string>();
				leftAttributes.Add("Percentage of Unique Interactions", landingPercentage);
				leftAttributes.Add("Total Interactions", landingOverall);
				Localytics.tagEventWithAttributes("Landing Interactions", leftAttributes);
			}
			
			if( tableEvent ) 
			{
				leftAttributes = new Dictionary<string, string>();
				leftAttributes.Add("Food Eatten", tableFoodEatenCount);
				leftAttributes.Add("Food Refilled", tableFoodRefillCount);
				leftAttributes.Add("Drink Taps", tableDrinkTapCount);
				leftAttributes.Add("Cup Taps", tableCupTapCount);
				leftAttributes.Add("Centerpiece Taps", tableCenterpieceCount);
				leftAttributes.Add("Favor Taps", tableFavorCount);
				Localytics.tagEventWithAttributes("Table Interactions", leftAttributes);
			}
			
			SceneTimeElapsed = 0f;
		}
		
		// Load Game Level
		if( nextSceneName != null ) 
		{
			// Additive, so the loaded scene is added to the "Loading" scene that is already open.
			// previousScene and loadedScene shift only when a target was set.
			Application.LoadLevelAdditive( nextSceneName );
			previousScene = loadedScene;
			loadedScene = nextSceneName;
		}
		
		// Game scenes start on the "GameSetup" track (mu_scan) rather than their own game loop.
		// Table scenes pass extra crossfade arguments.
		if( loadedScene.IndexOf("-Game") != -1 ) 
		{
			SoundManager.Instance.StartCoroutine( SoundManager.Instance.xFadeMusic(GetCurrentSceneMusic("GameSetup")) );
		}
		else if( loadedScene.IndexOf("-Table") != -1 ) 
		{
			SoundManager.Instance.StartCoroutine( SoundManager.Instance.xFadeMusic(GetCurrentSceneMusic(), false, 0.175f) );
		}
		else 
		{
			SoundManager.Instance.StartCoroutine( SoundManager.Instance.xFadeMusic(GetCurrentSceneMusic()) );
		}
		
		// Screen sleep returns to the system setting on every load and is disabled only for Scan,
		// photo scenes and PonyZappar.
		Screen.sleepTimeout = SleepTimeout.SystemSetting;
		if( loadedScene == "Scan" || loadedScene.IndexOf("-Photo") != -1 || loadedScene == "PonyZappar" ) 
		{
			Screen.sleepTimeout = SleepTimeout.NeverSleep;
		}
		
		// Both are called, and fadeType makes one of them return at once.
		FadeIn();
		FadeInParty();
	}
	
	/// <summary>
	/// Maps a scene name to a music clip name, using loadedScene when no type is given. Only the
	/// text before the first '_' is matched, so "Home_2" and "Home" both give "mu2_stable". Unknown
	/// names give an empty string.
	/// </summary>
	public string GetCurrentSceneMusic(string type = "")
	{
		if( string.IsNullOrEmpty(type) ) 
		{
			type = loadedScene;
		}
		
		string music = string.Empty;
		
		// "_"[0] is the char '_', which is what Split takes here.
		string[] t = type.Split("_"[0]);
		
		string main = t[0];
		switch( main )
		{
		case "Init":
			music = "mu1_title";
			break;
		case "Title":
			music = "mu1_title";
			break;
		case "Home":
			music = "mu2_stable";
			break;
		case "Calendar":
			music = "mu2_stable";
			break;
		case "Goodies":
			music = "mu2_stable";
			break;
		case "Photo":
			music = "mu2_stable";
			break;
		case "Scan":
			music = "mu2_stable";
			break;
		case "Credits":
			music = "mu2_stable";
			break;
		case "PonyZappar":
			music = "mu2_stable";
			break;
		case "Scanning":
			music = "mu_scan";
			break;
		case "GameSetup":
			music = "mu_scan";
			break;
		case "GameEnding":
			music = "mu5_aj_game_score";
			break;
			
		// APPLEJACK
		case "AppleJack-Landing":
			music = "mu3_aj_party_loop";
			break;
		case "AppleJack-Photo":
			music = "mu3_aj_party_loop";
			break;
		case "AppleJack-Table":
			music = "mu3_aj_party_loop";
			break;
		case "AppleJack-Game":
			music = "mu4_aj_game_loop";
			break;
			
		// FLUTTERSHY
		case "Fluttershy-Landing":
			music = "mu_fluttershy_landing";
			break;
		case "Fluttershy-Photo":
			music = "mu_fluttershy_landing";
			break;
		case "Fluttershy-Table":
			music = "mu_fluttershy_landing";
			break;
		case "Fluttershy-Game":
			music = "mu_game_2";
			break;
			
		// PINKIE PIE
		case "PinkiePie-Landing":
			music = "mu_pinkiepie_landing";
			break;
		case "PinkiePie-Photo":
			music = "mu_pinkiepie_landing";
			break;
		case "PinkiePie-Table":
			music = "mu_pinkiepie_landing";
			break;
		case "PinkiePie-Game":
			music = "mu_game_3";
			break;
			
		// PRINCESS CELESTIA
		case "PrincessCelestia-Landing":
			music = "mu_princesscelestia_landing";
			break;
		case "PrincessCelestia-Photo":
			music = "mu_princesscelestia_landing";
			break;
		case "PrincessCelestia-Table":
			music = "mu_princesscelestia_landing";
			break;
		case "PrincessCelestia-Game":
			music = "mu_game_4";
			break;
			
		// RAINBOW DASH
		case "RainbowDash-Landing":
			music = "mu_rainbowdash_landing";
			break;
		case "RainbowDash-Photo":
			music = "mu_rainbowdash_landing";
			break;
		case "RainbowDash-Table":
			music = "mu_rainbowdash_landing";
			break;
		case "RainbowDash-Game":
			music = "mu_game_3";
			break;
			
		// RARITY
		case "Rarity-Landing":
			music = "mu_rarity_landing";
			break;
		case "Rarity-Photo":
			music = "mu_rarity_landing";
			break;
		case "Rarity-Table":
			music = "mu_rarity_landing";
			break;
		case "Rarity-Game":
			music = "mu_game_2";
			break;
			
		// TWILIGHT SPARKLE
		case "TwilightSparkle-Landing":
			music = "mu_twilightsparkle_landing";
			break;
		case "TwilightSparkle-Photo":
			music = "mu_twilightsparkle_landing";
			break;
		case "TwilightSparkle-Table":
			music = "mu_twilightsparkle_landing";
			break;
		case "TwilightSparkle-Game":
			music = "mu_game_4";
			break;
			
		// GENERICS
		case "Generic-Landing":
			music = "mu_secondary_landing";
			break;
		case "Generic-Photo":
			music = "mu_secondary_landing";
			break;
		case "Generic-Table":
			music = "mu_secondary_landing";
			break;
		case "Generic-Game":
			music = "mu_game_3";
			break;
		case "Generic-Game2":
			music = "mu_game_3";
			break;
				
		default:
			music = string.Empty;
			break;
		}
		
		return music;
	}
	
	/**
	 * Android Back
	 */
	private void CheckAndroidBack() 
	{
		// The back key is ignored during a transition, during a tutorial step that forces a
		// specific tap, and while the pullout menu is animating.
		if( isLoading ) 
		{
			return;
		}
		
		if( TutorialManager.instance.isTutorial && TutorialManager.instance.ForcedClick ) 
		{
			return;
		}
		
		if( PulloutMenu.instance != null && PulloutMenu.instance.Animating ) 
		{
			return;
		}
		
		// Check Scene
		string prevScene = string.Empty;
		
		// Main menu scenes go back to Home, and PonyZappar goes back to the scene it was opened
		// from. Any other scene leaves prevScene empty.
		switch( loadedScene )
		{
			// MAIN SCENES
			case "Calendar":
				prevScene = "Home";
				break;
			case "Goodies":
				prevScene = "Home";
				break;
			case "Photo":
				prevScene = "Home";
				break;
			case "Scan":
				prevScene = "Home";
				break;
			case "Credits":
				prevScene = "Home";
				break;
			// AR
			case "PonyZappar":
				prevScene = previousScene;
				break;
		}
		
		// Load Scene or Open Pullout
		if( !string.IsNullOrEmpty(prevScene) ) 
		{
			FadeOutToScene(prevScene);
		}
		else if( loadedScene.IndexOf("-Game") != -1 || loadedScene.IndexOf("-Table") != -1 || 
			    loadedScene.IndexOf("-Photo") != -1 || loadedScene.IndexOf("-Landing") != -1 ) 
		{
			// Pony scenes have no fixed back target, so the key opens the pullout menu instead.
			// Scenes such as Home or Title do nothing.
			if( PulloutMenu.instance != null ) 
			{
				PulloutMenu.instance.AndroidMenu();
			}
		}
	}
	#region Unlock Systems
	/// <summary>
	/// Unlocks the items tied to the pony's current level, keeps only those that were not unlocked
	/// before, and shows the popup for them. Otherwise it resumes the caller straight away.
	/// </summary>
	public void UnlockItems(string pony)
	{
		int level = SaveManager.GetPonyLevel( pony );
		
		print ("Unlocking Items: " + pony + " Level " + level);
		
		List<string> unlocks = SaveManager.GetUnlockedItems( pony, level );
		
		if( unlocks.Count > 0 ) 
		{
			// Count Unlocks
			int ReferenceCount = 0;
			// Already-unlocked entries are removed in place. The i-- makes the loop visit the
			// element that moved into slot i. For ["A","B","C"] with B already unlocked, the list
			// becomes ["A","C"] and C is still checked.
			for( int i = 0; i < unlocks.Count; i++) 
			{
				if( !SaveManager.GetItemUnlocked( unlocks[i] ) ) 
				{
					// Game Is Unlocked
					SaveManager.SetItemUnlocked( unlocks[i] );
					ReferenceCount++;
				}
				else 
				{
					// Is already unlocked
					unlocks.RemoveAt (i);
					i--;
				}
			}
			
			// Show Unlock
			if( ReferenceCount > 0) 
			{
				ShowPopup( pony, unlocks );
				return;
			}
		}
		
		// As in UnlockScan, the callback fires on every path where no popup is shown, so the
		// caller is always resumed. With a popup, ClosePopup fires it instead.
		if( OnUnlockPopupCallback != null )
		{
			OnUnlockPopupCallback();
		}
	}
	
	/**
	 * Unlock Scans
	 */
	public void UnlockScan( string pony, long zapCode )
	{
		// Same filtering as UnlockItems, but the item list comes from the scanned code and the
		// popup opens in scan mode.
		print ("Unlocking Scans: " + pony + " ZapCode " + zapCode);
		
		List<string> unlocks = SaveManager.GetScannedItems( pony, zapCode.ToString() );
		
		if( unlocks.Count > 0 ) 
		{
			// Count Unlocks
			int ReferenceCount = 0;
			for( int i = 0; i < unlocks.Count; i++) 
			{
				if( !SaveManager.GetItemUnlocked( unlocks[i] ) ) 
				{
					// Game Is Unlocked
					SaveManager.SetItemUnlocked( unlocks[i] );
					ReferenceCount++;
				}
				else 
				{
					// Is already unlocked
					unlocks.RemoveAt (i);
					i--;
				}
			}
			
			// Show Unlock
			if( ReferenceCount > 0 ) 
			{
				ShowPopup( pony, unlocks, true );
			}
			else
			{
				if( OnUnlockPopupCallback != null )
				{
					OnUnlockPopupCallback();
				}
			}
		}
		else
		{
			if( OnUnlockPopupCallback != null )
			{
				OnUnlockPopupCallback();
			}
		}
	}
	#endregion
	
	/// <summary>
	/// Destroys the object and then asks Unity to unload assets that are no longer referenced. This
	/// frees the item collections and textures loaded for the popup.
	/// </summary>
	private void DestroyObject( GameObject obj )
	{
		Destroy( obj );
		Resources.UnloadUnusedAssets();
	}
	
	private void EnableObject( Transform t )
	{
		t.gameObject.SetActive( true );
	}
	
	/// <summary>
	/// Wires the popup's press, release and click handlers. HandleClick unwires a button as soon as
	/// it fires, so each button acts once.
	/// </summary>
	private void AddButton( tk2dUIItem item )
	{
		item.OnClickUIItem += HandleClick;
		item.OnDownUIItem += HandleDown;
		item.OnUpUIItem += HandleUp;
	}
	
	private void RemoveButton( tk2dUIItem item )
	{
		item.OnClickUIItem -= HandleClick;
		item.OnDownUIItem -= HandleDown;
		item.OnUpUIItem -= HandleUp;
	}

	/// <summary>
	/// Drives the two popup steps. ConfirmLevelButton swaps the level message for the item slots.
	/// ConfirmItemButton drops the items into a chest, moves it away, and closes the popup.
	/// </summary>
	private void HandleClick(tk2dUIItem clickedItem)
	{
		RemoveButton( clickedItem );
		
		// Children are looked up again by name. Slots destroyed in ShowPopup are not found and
		// come back null, which the null checks below skip.
		Transform pop = Popup.transform.Find("BG").Find("Body");
		Transform Chest = Popup.transform.Find("BG").Find("Chest");
		Transform Sign1 = Popup.transform.Find("BG").Find("Sign1");
		Transform Sign2 = Popup.transform.Find("BG").Find("Sign2");
		
		Transform Item1 = Popup.transform.Find("BG").Find("Item1");
		Transform Item2 = Popup.transform.Find("BG").Find("Item2");
		Transform Item3 = Popup.transform.Find("BG").Find("Item3");
		
		Transform[] reset = { Item1, Sign1, Item2, Sign2, Item3 };
		Sequence s = DOTween.Sequence();
		
		switch( clickedItem.name )
		{	
			case "ConfirmLevelButton":
				SoundManager.PlaySound("sfx9_general_tap");
				
				s = DOTween.Sequence();
				s.Append(pop.DOScale(Vector3.zero, 0.5f).SetEase(Ease.InBack));
				s.Join(Popup.transform.Find("BG").Find("ConfirmLevelButton").DOScale(Vector3.zero, 0.5f).SetEase(Ease.InBack));
				foreach( Transform t in reset ) 
				{
					if( t != null ) 
					{
						t.gameObject.SetActive(true);
						// From() plays each slot from zero scale up to its current scale.
						// Appending makes the slots appear one after another.
						s.Append(t.DOScale(Vector3.zero, 0.5f).SetEase(Ease.OutBack).From());
					}
				}
				s.Append(Popup.transform.Find("BG").Find("ConfirmItemButton").DOScale(Vector3.one, 0.5f).SetEase(Ease.OutBack));
				s.Play();
				break;
			case "ConfirmItemButton":
				SoundManager.PlaySound("sfx1_interface_button");
				
				s = DOTween.Sequence();
				
				s.Append(pop.DOScale(Vector3.zero, 0.5f).SetEase(Ease.InBack));
				s.Join(Popup.transform.Find("BG").Find("ConfirmItemButton").DOScale(Vector3.zero, 0.5f).SetEase(Ease.InBack));
				// The chest starts hidden and 1000 units below its authored place (see ShowPopup).
				// It is switched on inside the sequence just before it rises to y = -575.
				s.AppendCallback( () => { EnableObject(Chest); } );
				s.Append(Chest.DOLocalMoveY( -575f, 0.5f ).SetEase(Ease.OutCubic));
				foreach( Transform t in reset )
				{
					if( t != null && t.Find("Item") ) 
					{
						Transform childItem = t.Find("Item");
						
						// Reparenting happens inside the sequence, when it plays, so the following
						// move to (0, -250, -1) is measured in the chest's local space and the
						// item drops into the chest.
						s.AppendCallback( () => { SetNewParent( childItem, Chest ); } );
						// Item Pulse
						s.AppendInterval(0.1f);
						s.Append( childItem.DOLocalMove(new Vector3(0f, -250f, -1f), 0.5f).SetEase(Ease.OutCubic) );
					}
				}
				// The chest, now holding the items, slides down out of view before the popup
				// closes.
				s.Append(Chest.DOLocalMoveY( -1575f, 0.5f ).SetEase(Ease.OutCubic));
				s.AppendCallback( ClosePopup );
				
				s.Play();
				break;
		}
	}
	
	private void HandleDown(tk2dUIItem clickedItem)
	{
		// DOScale tweens are targeted at the transform, so killing by transform stops a running
		// press or release tween before the next one starts.
		DOTween.Kill(clickedItem.transform);
		clickedItem.transform.DOScale( Vector3.one * 0.9f, 0.1f );
	}
	
	private void HandleUp(tk2dUIItem clickedItem)
	{
		DOTween.Kill(clickedItem.transform);
		// Springs back to full size with a strong OutBack overshoot (amplitude 10) for tap
		// feedback.
		clickedItem.transform.DOScale( Vector3.one, 0.25f ).SetEase(Ease.OutBack, 10f);
	}
	
	private void SetNewParent( Transform child, Transform newParent )
	{
		child.parent = newParent;
	}
	
	/// <summary>
	/// Fades the backdrop, shrinks the popup and destroys it when the shrink ends. The unlock
	/// callback fires at once, without waiting for the 0.5s close animation.
	/// </summary>
	private void ClosePopup()
	{	
		Transform Chest = Popup.transform.Find("BG").Find("Chest");
		Chest.gameObject.SetActive( false );
		
		// Close Popup
		tk2dSlicedSprite fade = Popup.GetComponent<tk2dSlicedSprite>();
		
		DOTween.ToAlpha( () => fade.color,
		                        x => fade.color = x, 0f, 0.5f ).SetEase(Ease.OutQuad);
		
		Popup.transform.Find("BG").DOScale( Vector3.zero, 0.5f ).SetEase(Ease.InBack).OnComplete( () => { DestroyObject(Popup); } );
		
		if( OnUnlockPopupCallback != null )
		{
			OnUnlockPopupCallback();
		}
	}
	
	/// <summary>
	/// Builds the unlock popup from the prefab: pony icon, up to three item icons laid out with "+"
	/// signs, and a level or scan flow. The list must hold 1 to 3 names in the form
	/// "&lt;set&gt;_&lt;type&gt;-…", because items[i] and uLockSplit[1] are indexed directly.
	/// </summary>
	private void ShowPopup( string pony, List<string> unlocks, bool scan = false )
	{	
		Popup = Instantiate(PopupUnlock) as GameObject;
		Popup.name = "Popup";
		
		Popup.transform.parent = this.transform;
		// z = -10 puts the popup in front of scene content at the same position.
		Popup.transform.localPosition = new Vector3(0f, 0f, -10f);
		
		Popup.transform.Find("BG").localScale = Vector3.zero;
		
		if( scan ) 
		{
			// The tutorial line shown differs between the scan flow and the level-up flow.
			TutorialManager.instance.CallTutorial("spike_18", true, false, false);
		}
		else 
		{
			TutorialManager.instance.CallTutorial("spike_35", true, false, false);
		}
		
		tk2dSpriteFromTexture icSpriteFromTexture = Popup.transform.Find("BG").Find("Icon").GetComponent<tk2dSpriteFromTexture>();
		icSpriteFromTexture.texture = Resources.Load("Images/Ponies/" + pony + "/Scan") as Texture;
		icSpriteFromTexture.anchor = tk2dBaseSprite.Anchor.MiddleCenter;
		icSpriteFromTexture.spriteCollectionSize.pixelsPerMeter = 1f;
		icSpriteFromTexture.ForceBuild();
		icSpriteFromTexture.GetComponent<tk2dSprite>().scale = Vector3.one * 1.25f;
		
		Transform body = Popup.transform.Find("BG").Find("Body");
		Transform Chest = Popup.transform.Find("BG").Find("Chest");
		Transform Sign1 = Popup.transform.Find("BG").Find("Sign1");
		Transform Sign2 = Popup.transform.Find("BG").Find("Sign2");
		
		Transform Item1 = Popup.transform.Find("BG").Find("Item1");
		Transform Item2 = Popup.transform.Find("BG").Find("Item2");
		Transform Item3 = Popup.transform.Find("BG").Find("Item3");
		
		Transform[] items = { Item1, Item2, Item3 };
		Transform[] reset = { Item1, Sign1, Item2, Sign2, Item3 };
		
		/**
		 * Item Code
		 */
		GameObject icon = null;
		tk2dSprite icSprite = null;
		tk2dSpriteCollectionData sprite = null;
		
		Bounds bounds = new Bounds();
		float scale = 0f;
		
		float targetHeight = 200f;
		
		int i = 0;
		foreach( string word in unlocks )
		{
			string[] uLockSplit = word.Split("_"[0]);
			// For example, "Common_Food-Cake" splits into ["Common", "Food-Cake"], which gives
			// type "Food" and the shared food collection. Any other set prefix loads
			// "<set>-FoodDrinkCollection".
			string uLockType = uLockSplit[1].Split("-"[0])[0];
			
			switch( uLockType )
			{
				case "Food":
					if( uLockSplit[0] == "Common" )
					{
						sprite = Resources.Load<tk2dSpriteCollectionData>( "Items/Collections/Food/Shared-FoodCollection" );
					}
					else
					{
						sprite = Resources.Load<tk2dSpriteCollectionData>( "Items/Collections/FoodDrinks/" + uLockSplit[0] + "-FoodDrinkCollection" );
					}
				
					// Create Icon
					icon = new GameObject("Item");
					icon.transform.parent = items[i];
					icon.transform.localPosition = new Vector3(0,0,-1);
					// A new GameObject has no children, so this only puts the icon itself on the
					// controller's layer, like the rest of the popup.
					foreach(Transform trans in icon.GetComponentsInChildren<Transform>(true)) 
					{
						trans.gameObject.layer = this.gameObject.layer;
					}
					icon.transform.localScale = new Vector3(0f, 0f, 0f);
				
					icSprite = icon.AddComponent<tk2dSprite>();
				
					// Food icons start from the "<word>_1" sprite. GetSpriteIdByName returning
					// non-zero for "<word>_4_2" is treated as "found", and the "_4" sprite is used
					// instead.
					icSprite.SetSprite (sprite, word + "_1");
				
					float offsetY = 0f;
					if( icSprite.GetSpriteIdByName(word + "_4_2") != 0 ) 
					{
						icSprite.SetSprite(word + "_4");
						offsetY = 40f;
					}
					
					bounds = icSprite.GetBounds();
					// Scales the icon so that its height fills the target height. For example, a
					// 100-unit sprite gets scale 2, or 1.6 when the 40-unit offset applies and the
					// target becomes 160.
					scale = (targetHeight - offsetY) / bounds.size.y;
					icon.transform.localScale = Vector3.one * scale;
					
					break;
				case "Drinks":
					if( uLockSplit[0] == "Common" )
					{
						sprite = Resources.Load<tk2dSpriteCollectionData>( "Items/Collections/Drinks/Shared-DrinkCollection" );
					}
					else
					{
						sprite = Resources.Load<tk2dSpriteCollectionData>( "Items/Collections/FoodDrinks/" + uLockSplit[0] + "-FoodDrinkCollection" );
					}
				
					// Create Icon
					icon = new GameObject("Item");
					icon.transform.parent = items[i];
					icon.transform.localPosition = new Vector3(0,0,-1);
					foreach(Transform trans in icon.GetComponentsInChildren<Transform>(true)) 
					{
						trans.gameObject.layer = this.gameObject.layer;
					}
					icon.transform.localScale = new Vector3(0f, 0f, 0f);
				
					icSprite = icon.AddComponent<tk2dSprite>();
				
					icSprite.SetSprite (sprite, word );
				
					bounds = icSprite.GetBounds();
					scale = targetHeight / bounds.size.y;
					icon.transform.localScale = Vector3.one * scale;
					break;
				case "Favors":
					// Create Icon
					icon = new GameObject("Item");
					icon.transform.parent = items[i];
					icon.transform.localPosition = new Vector3(0,0,-1);
					foreach(Transform trans in icon.GetComponentsInChildren<Transform>(true)) 
					{
						trans.gameObject.layer = this.gameObject.layer;
					}
					icon.transform.localScale = new Vector3(0f, 0f, 0f);
				
					// Favors use a generic gift image. Special items get the special gift image
					// plus a child badge from "Images/Gifts/Icon-<set>" placed just in front of it
					// (z -0.1).
					string type = "Mystery-Gift";
					if( SaveManager.CheckSpecialItem( word )) 
					{
						type = "Special-Gift";
					
						GameObject specialIcon = new GameObject("Icon");
						specialIcon.transform.parent = icon.transform;
						specialIcon.transform.localPosition = new Vector3(0f, 0f, -0.1f);
						foreach(Transform trans in specialIcon.GetComponentsInChildren<Transform>(true)) 
						{
							trans.gameObject.layer = this.gameObject.layer;
						}
						specialIcon.transform.localScale = Vector3.one;
					
						tk2dSpriteFromTexture spSprite = specialIcon.AddComponent<tk2dSpriteFromTexture>();
						spSprite.texture = Resources.Load("Images/Gifts/Icon-" + SaveManager.GetSpecialItemSet(word)) as Texture;
						spSprite.anchor = tk2dBaseSprite.Anchor.MiddleCenter;
						spSprite.spriteCollectionSize.pixelsPerMeter = 1f;
						spSprite.ForceBuild();
					}
				
					tk2dSpriteFromTexture icSpriteFromTexture2 = icon.AddComponent<tk2dSpriteFromTexture>();
					icSpriteFromTexture2.texture = Resources.Load("Images/Gifts/" + type) as Texture;
					icSpriteFromTexture2.anchor = tk2dBaseSprite.Anchor.MiddleCenter;
					icSpriteFromTexture2.spriteCollectionSize.pixelsPerMeter = 1f;
					icSpriteFromTexture2.ForceBuild();
				
					// The tk2dSprite read here comes from the tk2dSpriteFromTexture built above,
					// so ForceBuild must run before the bounds are measured.
					icSprite = icon.GetComponent<tk2dSprite>();
					bounds = icSprite.GetBounds();
					scale = targetHeight / bounds.size.y;
					icon.transform.localScale = Vector3.one * scale;
					break;
			}
			
			i++;
		}
		
		// Reset Item Locations
		Item1.gameObject.SetActive(false);
		Sign1.gameObject.SetActive(false);
		Item2.gameObject.SetActive(false);
		Sign2.gameObject.SetActive(false);
		Item3.gameObject.SetActive(false);
		
		if( unlocks.Count == 3 ) 
		{
			// 3 items, xPos: -400, -200, 0, 200, 400
			Item1.localPosition = new Vector3(-400f, Item1.localPosition.y, Item1.localPosition.z);
			Sign1.localPosition = new Vector3(-200f, Sign1.localPosition.y, Sign1.localPosition.z);
			Item2.localPosition = new Vector3(0f, Item2.localPosition.y, Item2.localPosition.z);
			Sign2.localPosition = new Vector3(200f, Sign2.localPosition.y, Sign2.localPosition.z);
			Item3.localPosition = new Vector3(400f, Item3.localPosition.y, Item3.localPosition.z);
		}
		else if( unlocks.Count == 2 ) 
		{
			// 2 items, xPos: -200, 0, 200
			Item1.localPosition = new Vector3(-200f, Item1.localPosition.y, Item1.localPosition.z);
			Sign1.localPosition = new Vector3(0f, Sign1.localPosition.y, Sign1.localPosition.z);
			Item2.localPosition = new Vector3(200f, Item2.localPosition.y, Item2.localPosition.z);
			
			// DestroyImmediate removes the unused slots now, so the Transform.Find calls in
			// HandleClick no longer return them.
			GameObject.DestroyImmediate(Sign2.gameObject);
			GameObject.DestroyImmediate(Item3.gameObject);
		}
		else
		{
			// 1 item, xPos: 0
			Item1.localPosition = new Vector3(0f, Item1.localPosition.y, Item1.localPosition.z);
			
			GameObject.DestroyImmediate(Sign1.gameObject);
			GameObject.DestroyImmediate(Sign2.gameObject);
			GameObject.DestroyImmediate(Item2.gameObject);
			GameObject.DestroyImmediate(Item3.gameObject);
		}
		
		// Level flow: the body text and ConfirmLevelButton are shown first, and the items appear
		// only after that button is tapped. Scan flow: the level button is hidden and the items
		// pop in on their own after 0.75s.
		if( !scan ) 
		{
			body.gameObject.SetActive( true );
			Chest.gameObject.SetActive( false );
			// Moving the chest 1000 units down keeps it below view. HandleClick tweens it back up
			// to y = -575 when it is needed.
			Chest.localPosition += Vector3.down * 1000;
			Popup.transform.Find("BG").Find("ConfirmItemButton").localScale = Vector3.zero;
			
			AddButton(Popup.transform.Find("BG").Find("ConfirmLevelButton").GetComponent<tk2dUIItem>());
			AddButton(Popup.transform.Find("BG").Find("ConfirmItemButton").GetComponent<tk2dUIItem>());
		}
		else 
		{
			body.gameObject.SetActive( false );
			Chest.gameObject.SetActive( false );
			Chest.localPosition += Vector3.down * 1000;
			Popup.transform.Find("BG").Find("ConfirmItemButton").localScale = Vector3.zero;
			
			Popup.transform.Find("BG").Find("ConfirmLevelButton").gameObject.SetActive( false );
			AddButton(Popup.transform.Find("BG").Find("ConfirmItemButton").GetComponent<tk2dUIItem>());
			
			// Items Stuff
			Sequence s = DOTween.Sequence();
			
			s.AppendInterval(0.75f);
			foreach( Transform t in reset )
			{
				if( t != null ) 
				{
					t.gameObject.SetActive(true);
					s.Append(t.DOScale(Vector3.zero, 0.5f).SetEase(Ease.OutBack).From());
				}
			}
			s.Append(Popup.transform.Find("BG").Find("ConfirmItemButton").DOScale(Vector3.one, 0.5f).SetEase(Ease.OutBack));
			s.Play();
		}
		
		tk2dSlicedSprite fade = Popup.GetComponent<tk2dSlicedSprite>();
		
		// The backdrop fades to 0.75 alpha while the popup body scales up from zero, which it was
		// set to on creation.
		DOTween.ToAlpha ( () => fade.color, x => fade.color = x, 0.75f,
		                 0.5f ).SetEase(Ease.OutQuad);
		
		Popup.transform.Find("BG").DOScale( Vector3.one, 0.5f ).SetEase(Ease.OutBack);
	}
	
	private void LogCallback( string value )
	{
		print (value);
	}
}
