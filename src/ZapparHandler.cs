/*
 * Runs a camera scanning screen. A full-screen cover sprite fades in, the Zappar camera starts,
 * and each code the camera reports is checked against SaveManager before it is stored for Update.
 * Update plays the found sequence once, hides the buttons and reminder, and keeps the heart
 * overlay following the tracked code's position, scale and rotation. Closing or finishing a scan
 * fades the cover in and raises OnFadeComplete while the screen is covered, then fades the cover
 * out and raises OnComplete. Setup must run before scanning so the screen factors and button
 * handlers are in place, and Cleanup tears it all down.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using DG.Tweening;

using Zappar;

public class ZapparHandler : MonoBehaviour {
	public tk2dUIItem[] Btns;
	public Transform Reminder;
	/// <summary>
	/// Local Y that the reminder is snapped to before it slides to 0, and that it returns to on
	/// close or when a code is found.
	/// </summary>
	float ReminderHomeY = -600;
	public HeartScan heartScan;

	public tk2dCamera cam;
	public Camera zapCam;

	public ZapparTexture zappar;

	public delegate void OnCompleteCallback();
	public OnCompleteCallback OnComplete;

	public delegate void OnFadeCompleteCallback();
	public OnFadeCompleteCallback OnFadeComplete;

	public tk2dBaseSprite coverAll;
	public Transform whiteBetween;

	/// <summary>
	/// Code of the accepted character, written by Update when the scan first locks on.
	/// </summary>
	[HideInInspector] public long foundPonyCode = 0;

	public GameObject graphics;
	public GameObject video;

	private bool GUIScan = false;

	/// <summary>
	/// Last accepted info from zapparReceiver. Update acts on it every frame while it holds a
	/// nonzero code, so tracking follows the latest accepted report.
	/// </summary>
	private ZapparInfo savedInfo;

	/// <summary>
	/// Uniform cursor scale while no code is tracked.
	/// </summary>
	float cursorSize = .5f;
	float logTimer = .5f;

	float screenScaleFactor = 1;
	float aspectRatioFactor = 1;

	#region Init
	public void Setup() {
		// Converts tracked positions into tk2d units and corrects horizontal scale for the aspect
		// ratio. For example, a native 1024x768 with a 2048x1536 target gives a screen factor of
		// 0.5 and an aspect factor of 1, while a 1920x1080 target gives 768/1080 ≈ 0.711 and
		// 1.778/1.333 ≈ 1.333.
		screenScaleFactor = cam.NativeResolution.y / cam.TargetResolution.y;
		aspectRatioFactor = (cam.TargetResolution.x/cam.TargetResolution.y) / (cam.NativeResolution.x/cam.NativeResolution.y);

		didClose = false;

		// Handlers are removed again on close and when a code is found, so Setup must run before
		// each session for the buttons to respond.
		foreach(tk2dUIItem btn in Btns) {
			btn.OnClickUIItem += HandleClick;
			btn.OnDownUIItem += HandleDown;
			btn.OnUpUIItem += HandleUp;
		}

		coverAll.gameObject.SetActive(false);

		StopScanning();
	}
	#endregion

	/// <summary>
	/// Set only by HandleClose, which a close button or an unavailable camera triggers. It
	/// separates those cases from a found code, since both exits end through ScanComplete.
	/// </summary>
	[HideInInspector] public bool didClose = false;
	private void HandleClose() {
		// Each button is unsubscribed and disabled before it shrinks, so no click arrives while
		// the exit fades run.
		foreach(tk2dUIItem btn in Btns) {
			btn.OnClickUIItem -= HandleClick;
			btn.OnDownUIItem -= HandleDown;
			btn.OnUpUIItem -= HandleUp;

			btn.enabled = false;
			btn.transform.DOScale(Vector3.zero, .5f).SetEase(Ease.InBack);
		}

		Reminder.DOKill();
		Reminder.DOLocalMoveY(ReminderHomeY, .5f).SetEase(Ease.OutCubic);

		didClose = true;
		ScanComplete();
	}

	#region Btns
	private void HandleClick(tk2dUIItem clickedItem) {
		// Buttons are told apart by GameObject name, and any other name is ignored.
		switch(clickedItem.name)
		{
			case "CloseButton":
			{
				HandleClose();
				break;
			}
			case "QuestionButton":
			{
				print("Tutorial Movie!");
				StopCoroutine(TutorialMovie());
				StartCoroutine(TutorialMovie());
				break;
			}
		}
	}

	IEnumerator TutorialMovie() {
		// The camera is stopped for the movie and restarted afterwards, with a 0.1 s wait on each
		// side of playback.
		zappar.StopCamera();
		yield return new WaitForSeconds(.1f);
		Handheld.PlayFullScreenMovie("Videos/ZapparTutorial.mp4", Color.black, FullScreenMovieControlMode.CancelOnInput, FullScreenMovieScalingMode.AspectFit);
		yield return new WaitForSeconds(.1f);
		zappar.StartCamera();
	}

	private void HandleDown(tk2dUIItem clickedItem) {
		// DOKill first, so that a press during the release tween (or the reverse) does not leave
		// two scale tweens running on one transform.
		clickedItem.transform.DOKill ();
		clickedItem.transform.DOScale (Vector3.one * 0.9f, 0.1f);
	}

	private void HandleUp(tk2dUIItem clickedItem) {
		clickedItem.transform.DOKill ();
		clickedItem.transform.DOScale (Vector3.one, 0.25f).SetEase (Ease.OutBack, 10);
	}
	#endregion

	#region Transitions
	public void TransitionToScanning() {
		// The cover starts transparent and fades to opaque over 1 s. Scanning begins only once the
		// screen is fully covered.
		coverAll.gameObject.SetActive(true);
		coverAll.color = new Color(1,1,1,0);
		DOTween.ToAlpha(() => coverAll.color, x => coverAll.color = x, 1, 1).SetEase(Ease.InOutQuad).OnComplete(()=>{
			StartScanning();
		});
	}

	private void StartScanning() {
		graphics.SetActive(true);
		video.SetActive(true);

		foreach(tk2dUIItem btn in Btns) {
			// Buttons pop up from zero scale. The reminder snaps to its home Y and slides to 0
			// after a 1 s delay.
			btn.transform.localScale = Vector3.zero;
			btn.transform.DOScale(Vector3.one, .5f).SetEase(Ease.OutBack);
		}
		Reminder.DOKill();
		Reminder.localPosition = new Vector3(Reminder.localPosition.x, ReminderHomeY, Reminder.localPosition.z);
		Reminder.DOLocalMoveY(0, .5f).SetEase(Ease.OutCubic).SetDelay(1);

		heartScan.heartBlack.gameObject.SetActive(true);
		zappar.deviceCamera = MainController.instance.scanCamera;
		// From here on, code reports reach zapparReceiver. Cleanup removes this subscription.
		zappar.zapparDelegate += zapparReceiver;
		// Started by name so that Cleanup can stop it with StopCoroutine(string).
		StartCoroutine("ZapparStart");
	}

	bool onlyOnce = false;
	private bool uniqueCharactersOnly = false;

	IEnumerator ZapparStart() {
		zappar.Setup();
		while(!zappar.SetupIsDone()) {
			yield return new WaitForSeconds(.1f);
		}

		if(zappar.IsZapparAvailable("You need camera and storage permissions to use this app.")) {
			// Initialize runs at most once per component, even if scanning starts again. The
			// camera starts every time.
			if(!onlyOnce) {
				zappar.Initialize();
			}
			onlyOnce = true;

			zappar.StartCamera();

			// Reveals the camera view by fading the cover back to transparent after a 0.5 s delay.
			DOTween.ToAlpha(() => coverAll.color, x => coverAll.color = x, 0, .5f).SetEase(Ease.InOutQuad).SetDelay(.5f);
		}
		else {
			// Without camera access, the screen closes just as it does from the close button.
			HandleClose();
		}
	}

	private void StopScanning() {
		graphics.SetActive(false);
		video.SetActive(false);
	}

	private void ScanComplete() {
		// Fades from the cover's current alpha to opaque, and FadeOutComplete then continues the
		// exit.
		coverAll.gameObject.SetActive(true);
		DOTween.ToAlpha(() => coverAll.color, x => coverAll.color = x, 1, .5f).SetEase(Ease.InOutQuad).OnComplete(()=>{
			FadeOutComplete();
		});
	}

	private void FadeOutComplete() {
		// Graphics are hidden and OnFadeComplete is raised while the cover is opaque. The cover
		// clears after a 1 s delay, and then OnComplete follows.
		StopScanning();
		if(OnFadeComplete != null) {
			OnFadeComplete.Invoke();
		}
		DOTween.ToAlpha(() => coverAll.color, x => coverAll.color = x, 0, .5f).SetEase(Ease.InOutQuad).SetDelay(1f).OnComplete(()=>{
			TransitionOutComplete();
		});
	}

	private void TransitionOutComplete() {
		if(OnComplete != null) {
			OnComplete.Invoke();
		}
	}
	#endregion

	#region Cleanup
	/// <summary>
	/// Stops startup, unhooks every handler, and destroys the ZapparTexture object. After this,
	/// zappar is null, so the handler is disabled (Update and OnGUI read it) and OnApplicationPause
	/// must not run.
	/// </summary>
	public void Cleanup() {
		StopCoroutine("ZapparStart");
		enabled = false;

		StopScanning();

		// Remove button listeners and callbacks
		foreach(tk2dUIItem btn in Btns) {
			btn.OnClickUIItem -= HandleClick;
			btn.OnDownUIItem -= HandleDown;
			btn.OnUpUIItem -= HandleUp;
		}

		heartScan.OnComplete -= ScanComplete;
		zappar.zapparDelegate -= zapparReceiver;
		zappar.StopCamera();
		zappar.CleanUp();
		Destroy(zappar.gameObject);
		zappar = null;
		Resources.UnloadUnusedAssets();
	}
	#endregion

	/// <summary>
	/// Debug log keyed by code, so each code adds one line however often it is reported.
	/// </summary>
	Dictionary<long, string> GUILog = new Dictionary<long, string>();

	bool IsUniqueCharacter(string character) {
		return !MainController.instance.CurrentPlayers.Contains(character);
	}

	#region Zappar
	/// <summary>
	/// Ignores code 0 and looks the code up in SaveManager. Info is stored only for a known code
	/// that passes the duplicate-character check. Rejected codes are logged once in GUILog but
	/// printed on every report.
	/// </summary>
	public void zapparReceiver(ZapparInfo info) {
		if(info.codeValue == 0) {
			return;
		}
		string pony = SaveManager.GetCode(info.codeValue);
		if(string.IsNullOrEmpty(pony)) {
			if(!GUILog.ContainsKey(info.codeValue)) {
				GUILog.Add(info.codeValue, "Code does not exist: " + info.codeValue);
			}
			print("Code does not exist: " + info.codeValue);
			return;
		}
		// Characters already in CurrentPlayers are rejected only when uniqueCharactersOnly is set.
		if(!IsUniqueCharacter(pony) && uniqueCharactersOnly) {
			if(!GUILog.ContainsKey(info.codeValue)) {
				GUILog.Add(info.codeValue, pony + " (" + info.codeValue + ") is already at the party!");
			}
			print(pony + " is already at the party!");
			return;
		}
		if(!GUILog.ContainsKey(info.codeValue)) {
			GUILog.Add(info.codeValue, "Found Pony: " + pony + " (" + info.codeValue + ")");
		}
		savedInfo = info;
	}

	/// <summary>
	/// Latches on the first frame with tracked info, so the found sequence in Update runs once per
	/// component.
	/// </summary>
	private bool scanFound = false;
	#endregion

	/// <summary>
	/// Each frame either follows the stored code or, until a code is found, keeps the cursor
	/// centred at cursorSize.
	/// </summary>
	void Update() {
		#region Heartscale
		if(heartScan != null) {
			if(savedInfo !=null && savedInfo.codeValue != 0) {
				if(!scanFound) {
					// Camera index 1 mirrors the cursor horizontally (x scale -1). Any other index
					// keeps the x scale at 1.
					float xScale = zappar.deviceCamera != 1 ? 1 : -1;
					tk2dSprite cursor = heartScan.heartBlack.GetComponent<tk2dSprite>();
					DOTween.To(() => cursor.scale, x => cursor.scale = x, new Vector3(xScale, 1, 1), .5f).SetEase(Ease.OutCubic);
					// Same teardown as HandleClose, except that didClose stays false. Here the
					// exit starts later, when heartScan raises OnComplete into ScanComplete.
					foreach(tk2dUIItem btn in Btns) {
						btn.OnClickUIItem -= HandleClick;
						btn.OnDownUIItem -= HandleDown;
						btn.OnUpUIItem -= HandleUp;

						btn.enabled = false;
						btn.transform.DOScale(Vector3.zero, .5f).SetEase(Ease.InBack);
					}
					Reminder.DOKill();
					Reminder.DOLocalMoveY(ReminderHomeY, .5f).SetEase(Ease.OutCubic);

					scanFound = true;

					heartScan.heartBlack.transform.localPosition = new Vector3(0,0,0);
					foundPonyCode = savedInfo.codeValue;
					// Subscribed only here and removed in Cleanup.
					heartScan.OnComplete += ScanComplete;
					heartScan.ScanFound(foundPonyCode);
				}

				Vector3 scale = Vector3.one;

				// Example: a tracked x scale of 0.5 with aspectRatioFactor 1 gives 0.5 * 4 /
				// 0.5625 * 0.77 ≈ 2.74. Only x carries the aspect correction.
				scale.x = savedInfo.scale.x * 4 / .5625f * .77f * aspectRatioFactor;
				scale.y = savedInfo.scale.y * 4 / .6796875f * .77f;

				Vector3 position = ((Vector3)savedInfo.center * screenScaleFactor);

				// The tracked rotation is offset by -90 degrees about z.
				Quaternion rotation = Quaternion.Euler(0, 0, savedInfo.rotation - 90);

				// A lerp factor of 0.5 moves half the remaining distance each frame. A scale going
				// from 1 to 3 reads 2, 2.5 and 2.75 over three frames, which smooths
				// frame-to-frame changes in the tracked values.
				float spd = .5f;

				heartScan.transform.localScale = Vector3.Lerp(heartScan.transform.localScale, scale, spd);
				heartScan.transform.localPosition = Vector3.Lerp(heartScan.transform.localPosition, position, spd);
				heartScan.transform.localRotation = Quaternion.Lerp(heartScan.transform.localRotation, rotation, spd);
			}
			else {
				if(!scanFound) {
					float xScale = zappar.deviceCamera != 1 ? 1 : -1;

					heartScan.heartBlack.GetComponent<tk2dSprite>().scale = new Vector3(cursorSize * xScale, cursorSize, 1);
					// Centres the cursor in world x and y, keeping its z.
					heartScan.heartBlack.transform.position = new Vector3(0, 0, heartScan.heartBlack.transform.position.z);
				}
			}
		}
		#endregion
	}

	#region GUI
	Vector2 scroller = Vector2.zero;
	Vector2 scrollerDebug = Vector2.zero;

	string guiPony = "AppleJack";
	long guiCode = 14115995;

	void OnGUI() {
		// Debug builds only. The panel switches the camera index (stop, set index, restart) and
		// lists GUILog.
		if(!SaveManager.DebugBuild) { return; }
		GUILayout.BeginArea(new Rect(Screen.width - 250, Screen.height * 0.25f, 250, 500));
		if(GUILayout.Button("zappar.camerasAvailable[0]: " + zappar.camerasAvailable[0], GUILayout.Width(250), GUILayout.Height(50))) {
			zappar.StopCamera();
			zappar.deviceCamera = 0;
			zappar.StartCamera();
		}
		if(GUILayout.Button("zappar.camerasAvailable[1]: " + zappar.camerasAvailable[1], GUILayout.Width(250), GUILayout.Height(50))) {
			zappar.StopCamera();
			zappar.deviceCamera = 1;
			zappar.StartCamera();
		}
		scrollerDebug = GUILayout.BeginScrollView(scrollerDebug, GUILayout.Height(400));
		// GUI.skin is shared, so the label colour is set to black for these labels and then put
		// back to white.
		GUI.skin.label.normal.textColor = Color.black;
		foreach(KeyValuePair<long, string> log in GUILog) {
			GUILayout.BeginHorizontal();
			GUILayout.Label(log.Value);
			GUILayout.EndHorizontal();
		}
		GUI.skin.label.normal.textColor = Color.white;
		GUILayout.EndScrollView();
		GUILayout.EndArea();
		// The code picker below appears only when GUIScan is set.
		if(!GUIScan) { return; }
		GUILayout.BeginArea(new Rect(0, Screen.height * 0.25f, 250, 500));
		scroller = GUILayout.BeginScrollView(scroller, GUILayout.Height(400));
		GUILayout.BeginHorizontal();
		GUI.skin.label.normal.textColor = Color.black;
		GUILayout.Label("Selected Code: " + guiPony + " (" + guiCode + ")");
		GUI.skin.label.normal.textColor = Color.white;
		GUILayout.EndHorizontal();
		GUILayout.BeginHorizontal();
		GUI.skin.label.normal.textColor = Color.black;
		GUILayout.Label("Season 2 Codes");
		GUI.skin.label.normal.textColor = Color.white;
		GUILayout.EndHorizontal();
		// The keys are copied into a list before the loop. A button only records the selection in
		// guiCode and guiPony.
		List<long> codesS2 = new List<long>(SaveManager.CharacterNamesByCode_Season2.Keys);
		foreach(long code in codesS2) {
			GUILayout.BeginHorizontal();
			if(GUILayout.Button(SaveManager.CharacterNamesByCode_Season2[code], GUILayout.Width(200))) {
				guiCode = code;
				guiPony = SaveManager.CharacterNamesByCode_Season2[code];
			}
			GUILayout.EndHorizontal();
		}
		GUILayout.BeginHorizontal();
		GUI.skin.label.normal.textColor = Color.black;
		GUILayout.Label("Season 1 Codes");
		GUI.skin.label.normal.textColor = Color.white;
		GUILayout.EndHorizontal();
		List<long> codesS1 = new List<long>(SaveManager.CharacterNamesByCode.Keys);
		foreach(long code in codesS1) {
			GUILayout.BeginHorizontal();
			if(GUILayout.Button(SaveManager.CharacterNamesByCode[code], GUILayout.Width(200))) {
				guiCode = code;
				guiPony = SaveManager.CharacterNamesByCode[code];
			}
			GUILayout.EndHorizontal();
		}
		GUILayout.BeginHorizontal();
		GUI.skin.label.normal.textColor = Color.black;
		GUILayout.Label("Season 2 Special Codes");
		GUI.skin.label.normal.textColor = Color.white;
		GUILayout.EndHorizontal();
		List<long> specialCodesS2 = new List<long>(SaveManager.CharacterNamesBySpecialCode_Season2.Keys);
		foreach(long code in specialCodesS2) {
			GUILayout.BeginHorizontal();
			if(GUILayout.Button(SaveManager.CharacterNamesBySpecialCode_Season2[code], GUILayout.Width(200))) {
				guiCode = code;
				guiPony = SaveManager.CharacterNamesBySpecialCode_Season2[code];
			}
			GUILayout.EndHorizontal();
		}
		GUILayout.BeginHorizontal();
		GUI.skin.label.normal.textColor = Color.black;
		GUILayout.Label("Season 1 Special Codes");
		GUI.skin.label.normal.textColor = Color.white;
		GUILayout.EndHorizontal();
		List<long> specialCodesS1 = new List<long>(SaveManager.CharacterNamesBySpecialCode.Keys);
		foreach(long code in specialCodesS1) {
			GUILayout.BeginHorizontal();
			if(GUILayout.Button(SaveManager.CharacterNamesBySpecialCode[code], GUILayout.Width(200))) {
				guiCode = code;
				guiPony = SaveManager.CharacterNamesBySpecialCode[code];
			}
			GUILayout.EndHorizontal();
		}
		GUILayout.EndScrollView();
		GUILayout.EndArea();
	}
	#endregion

	#region Application Pause
	void OnApplicationPause(bool paused) {
		// On resume, restarts the camera if Zappar reports it was started.
		if(!paused) {
			if(zappar.isStarted) {
				zappar.StartCamera();
			}
		}
	}
	#endregion
}
