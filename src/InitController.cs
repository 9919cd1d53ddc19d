/*
 * Runs the startup scene: it sets the frame rate, quality level and DOTween defaults, and
 * CheckAssets then decides whether language-specific asset bundles must be downloaded. Download
 * reads a JSON version manifest and follows LOCATION redirects. It fetches each bundle that is not
 * stored under persistentDataPath/AssetBundles with a matching version, while Update maps the
 * progress onto the bar's upper half. Success runs DownloadComplete, which tweens the bar out and
 * the logo in, then loads Splash. An error shows a popup where Accept continues to
 * DownloadComplete and Cancel quits.
 */
using UnityEngine;
using DG.Tweening;
using SimpleJSON;
using System.Collections;
using System.Collections.Generic;

public class InitController : MonoBehaviour {
	public bool SkipDownload;
	public bool IgnoreVersionMatching;
	
	public string[] BundlesToDownload;
	public string[] IncludedLanguages;
	
	public tk2dCamera cam;
	public tk2dTextMesh loadtxt;
	public ProgressBar loadbar;
	public Transform Logo, LogoBG, LogoEE, Bar, BarText, BarLoader;

	public GameObject Disconnected;
	public GameObject PopupDisconnected;
	private GameObject Popup;

	// Singleton instance.
	private static InitController _instance;
	/// <summary>
	/// Set in Awake, so it holds the instance that woke last and is null before any has woken.
	/// </summary>
	public static InitController instance {
		get { return _instance; }
	}

	void Awake () {
		_instance = this;
	}
	
	// Use this for initialization
	void Start () {
		Application.targetFrameRate = 60;
		
		Debug.Log("cam.TargetResolution: " + cam.TargetResolution);
		Debug.Log("cam.ScreenExtents: " + cam.ScreenExtents);
		Debug.Log("cam.NativeResolution: " + cam.NativeResolution);
		Debug.Log("Screen: " + Screen.width + "/" + Screen.height);
		
		// Uses quality level 1 when the camera's target height reaches the native height, and
		// level 0 otherwise.
		if(cam.TargetResolution.y >= cam.nativeResolutionHeight){
			QualitySettings.SetQualityLevel(1);
		}else{
			QualitySettings.SetQualityLevel(0);
		}
		Debug.Log("Quality: " + QualitySettings.GetQualityLevel());
		
		Disconnected.SetActive(false);
		UpdateText("");
		loadbar.SetBar(0);
		DOTween.Init(false, true, LogBehaviour.Default); 
		DOTween.defaultEaseType = Ease.Linear;
		DOTween.SetTweensCapacity(400, 50);
	}
	
	public void UpdateText(string txt){
		loadtxt.text = txt;
	}
	
	public void CheckAssets(){
		loadbar.SetBar(.5f);
		
		// Reset first so an unlisted language leaves the flag false; the first match stops the
		// scan.
		SaveManager.LANGUAGEINCLUDED = false;
		foreach (string lang in IncludedLanguages) {
			if (lang == SaveManager.LANGUAGE) { 
				SaveManager.LANGUAGEINCLUDED = true; 
				break; 
			}
		}
		
		// Downloads only when skipping is off and the language is not built in; otherwise it jumps
		// straight to the completion animation.
		if (!SkipDownload && !SaveManager.LANGUAGEINCLUDED) StartCoroutine(Download());
		else DownloadComplete();
	}
	
	private List<string> BundlesToLoad;
	private int CurrentBundle;
	private WWW www;
	private bool showProgress = false;

	void Update () {
		if(null != www && showProgress) {
			// Calculate progress over the whole set of downloads
			float p = (www.progress / (float)BundlesToLoad.Count) + (CurrentBundle / (float)BundlesToLoad.Count);			
			p *= 0.5f;
			p += 0.5f;
			loadbar.SetBar(p);
			UpdateText(Mathf.Round(p*100)+"%");
		}
	}

	private string BundleURL = string.Empty;
	private string AssetName = string.Empty;

	IEnumerator Download() {
		string baseURL = "https://bundles.example/";
		bool skipVersionMatching = false;
		
		while (!Caching.ready) {
			yield return null;
		}
		
		// Asset Manifest
		JSONNode BundleVersionParsed = new JSONNode();
		string versionURL = baseURL + "AssetBundleManifest.json";
		bool retryManifest = true;
		// Repeats while the response carries a LOCATION header and fetches that URL next. An error
		// with no redirect leaves skipVersionMatching true, so every existing local bundle counts
		// as current.
		while(retryManifest) {
			using (WWW versionManifest = new WWW(versionURL)) {
				yield return versionManifest;
				if (!string.IsNullOrEmpty(versionManifest.error)) {
					print(versionManifest.error.ToString());
					skipVersionMatching = true;
				}
				
				retryManifest = false;
			
				// Handle Redirect
				if(versionManifest.responseHeaders.ContainsKey("LOCATION")) {
					skipVersionMatching = false;
					retryManifest = true;
					versionURL = versionManifest.responseHeaders["LOCATION"];
				} else if(!skipVersionMatching) {
					BundleVersionParsed = JSON.Parse(versionManifest.text);
				}
			}
		}
		
		// Generate Bundle URL
		string bundlePlatform = string.Empty;
		bundlePlatform = "android";

		
		BundlesToLoad = new List<string>();		
		// For example, bundle ui with language en becomes base URL + android/en_ui.unity3d.
		foreach(string asset in BundlesToDownload) BundlesToLoad.Add(baseURL + bundlePlatform + "/" + SaveManager.LANGUAGE + "_" + asset + ".unity3d");
		
		CurrentBundle = 0;
		foreach(string currentBundle in BundlesToLoad) {
			showProgress = true;
			BundleURL = currentBundle;
			AssetName = string.Empty;
			
			string[] fileSplit = currentBundle.Split("/"[0]);
			string fileName = fileSplit[fileSplit.Length-1];
			// The text before the first dot, such as en_ui, keys both the saved client version and
			// the manifest's Bundles entry.
			string bundleName = fileName.Split("."[0])[0];
			string directoryPath = Application.persistentDataPath + "/AssetBundles";
			string filePath = Application.persistentDataPath + "/AssetBundles/" + fileName;
			
			string clientVersion = SaveManager.GetBundleVersion(bundleName);
			string serverVersion = string.Empty;
			
			if(!skipVersionMatching) serverVersion = BundleVersionParsed["Bundles"][bundleName];
			
			print("Asset: " + bundleName + " || Client Version: "+ clientVersion + " || Server Version: " + serverVersion);
			
			// An existing file is skipped when its version matches or either flag disables
			// matching; a missing file is always downloaded.
			if(System.IO.File.Exists(filePath)) {
				if(SaveManager.CheckBundleVersion(bundleName, serverVersion) || IgnoreVersionMatching || skipVersionMatching) {
					showProgress = false;
					CurrentBundle ++;
					continue;
				}
			}
			print("Downloading Asset: " + fileName);
			
			bool retryFile = true;
			// A redirect repeats the request against LOCATION, while any error aborts all
			// remaining bundles through ErrorLoading.
			while(retryFile) {
				using (www = new WWW(BundleURL)) {
					yield return www;
					if (!string.IsNullOrEmpty(www.error)) {
						print(www.error.ToString());
						ErrorLoading();
						yield break;
					}
	
					retryFile = false;
					if(www.responseHeaders.ContainsKey("LOCATION")) {
						retryFile = true;
						BundleURL = www.responseHeaders["LOCATION"];
					} else {
						System.IO.Directory.CreateDirectory(directoryPath);
						// Overwrites the old copy and records the server version, which is empty
						// when the manifest was unusable.
						System.IO.File.WriteAllBytes(filePath, www.bytes);
						SaveManager.SaveBundleVersion(bundleName, serverVersion);
					}
				}
			}
			
			showProgress = false;
			CurrentBundle ++;
			yield return null;
		}
		
		DownloadComplete();
	}
	
	void ErrorLoading() {
		showProgress = false;
		
		loadbar.SetBar(0f);
		UpdateText("");
		
		Bar.gameObject.SetActive(false);
		Disconnected.SetActive(true);
		
		ShowPopup();
	}
	
	void DownloadComplete() {
		SoundManager.Instance.StartCoroutine(SoundManager.Instance.xFadeMusic("mu1_title"));
		
		Bar.gameObject.SetActive(true);
		Disconnected.SetActive(false);
		
		// t staggers the sequence: the logo slides in at 1.5 s, LogoBG pops at 2.25 s and LogoEE
		// at 3 s, and LogoEE finishing at 3.75 s loads Splash.
		float t = 0.75f;
		loadbar.SetBar(1f);
		UpdateText(Mathf.Round(100)+"%");
		
		
		Bar.DOLocalMoveY(-300, t*.75f).SetEase(Ease.InBack).SetDelay(t*.25f).SetRelative();
		BarText.DOLocalMoveY(-300, t).SetEase(Ease.InBack).SetRelative();
		BarLoader.DOLocalMoveX(-2048, t).SetEase(Ease.InBack).SetDelay(t);
		
		float x = Logo.transform.localPosition.x;
		// Pushed 2048 units right and tweened back to its original x, so it slides in from the
		// right.
		Logo.transform.localPosition += Vector3.right * 2048;
		Logo.DOLocalMoveX(x, t).SetEase(Ease.OutBack).SetDelay(t*2);
		Logo.gameObject.SetActive(true);
		
		LogoBG.localScale = Vector3.zero;
		LogoBG.DOScale(Vector3.one, t).SetEase(Ease.OutBack).SetDelay(t*3);
		LogoBG.gameObject.SetActive(true);
		
		LogoEE.localScale = Vector3.zero;
		LogoEE.DOScale(Vector3.one, t).SetEase(Ease.OutBack).SetDelay(t*4).OnComplete(AnimateComplete);
		LogoEE.gameObject.SetActive(true);
	}
	
	void AnimateComplete() {
		Application.LoadLevel("Splash");
	}
	
	void ClosePopup() {
		tk2dSlicedSprite fade = Popup.GetComponent<tk2dSlicedSprite>();
		// Fades the sprite's alpha and shrinks BG over 0.5 s, and the popup is destroyed once the
		// shrink completes.
		DOTween.ToAlpha(()=> fade.color, x=> fade.color = x, 0f, .5f).SetEase(Ease.OutQuad);
		
		Popup.transform.Find("BG").DOScale(Vector3.zero, .5f).SetEase(Ease.InBack).OnComplete(() => 
					Object.DestroyObject(Popup));
	}
	
	// POPUP STUFF
	
	void ShowPopup()
	{
		Popup = Instantiate(PopupDisconnected) as GameObject;
		Popup.name = "Popup";
		Popup.transform.parent = transform;
		Popup.transform.position = new Vector3(0,0,-50);
	
		// The prefab needs BG/AcceptButton and BG/CancelButton children with tk2dUIItem, or Find
		// returns null and these calls throw.
		AddButton(Popup.transform.Find("BG").Find("AcceptButton").GetComponent<tk2dUIItem>());
		AddButton(Popup.transform.Find("BG").Find("CancelButton").GetComponent<tk2dUIItem>());
	}
	
	void AddButton(tk2dUIItem item) {
		item.OnClickUIItem += HandleClick;
		item.OnDownUIItem += HandleDown;
		item.OnUpUIItem += HandleUp;
	}
	
	void RemoveButton(tk2dUIItem item) {
		item.OnClickUIItem -= HandleClick;
		item.OnDownUIItem -= HandleDown;
		item.OnUpUIItem -= HandleUp;
	}
	
	void HandleClick(tk2dUIItem clickedItem) {
		// Dispatches on GameObject name, matching the children wired in ShowPopup.
		switch(clickedItem.name) {
			case "AcceptButton":
				SoundManager.PlaySound("sfx9_general_tap");
				RemoveButton(Popup.transform.Find("BG").Find("AcceptButton").GetComponent<tk2dUIItem>());
				RemoveButton(Popup.transform.Find("BG").Find("CancelButton").GetComponent<tk2dUIItem>());
				// Accept continues without the bundles by setting the included flag and running
				// the normal completion sequence.
				SaveManager.LANGUAGEINCLUDED = true;
				Destroy(Popup);
				DownloadComplete();
				break;
			case "CancelButton":
				SoundManager.PlaySound("sfx9_general_tap");
				RemoveButton(Popup.transform.Find("BG").Find("AcceptButton").GetComponent<tk2dUIItem>());
				RemoveButton(Popup.transform.Find("BG").Find("CancelButton").GetComponent<tk2dUIItem>());
				Application.Quit();
				break;
		}
	}
	
	void HandleDown(tk2dUIItem clickedItem) {
		// Killing existing tweens first keeps press and release scales from overlapping: a press
		// shrinks to 90% in 0.1 s, and a release springs back over 0.25 s.
		DOTween.Kill(clickedItem.transform);
		clickedItem.transform.DOScale(Vector3.one * .9f, .1f);
	}
	
	void HandleUp(tk2dUIItem clickedItem) {
		DOTween.Kill(clickedItem.transform);
		clickedItem.transform.DOScale(Vector3.one, .25f).SetEase(Ease.OutBack, 10);
	}
}
