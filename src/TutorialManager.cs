/*
 * Shows an in-game helper: a speech bubble whose text is localized per tutorial key, an optional
 * voice-over with a talking mouth animation, and animated pointers over named scene objects.
 * CallTutorial is the entry point: it checks the save flags, stops any running tutorial, anchors
 * and sizes the bubble from its text, tweens it in, and spawns one pointer per target. When a
 * tutorial forces a click, every tk2dUIItem under the UIManager except the targets is disabled,
 * and clicking a target restores them and stops the tutorial. Otherwise Update stops it on Escape
 * or any mouse press. Start must run before CallTutorial, because it builds the tutorial table and
 * finds the text components.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using DG.Tweening;

public struct TutorialData
{
	/// <summary>
	/// Targets, OffsetPos and OffsetRot are read together by index in CallTutorial, so both offset
	/// arrays must be at least as long as Targets. An empty Targets array shows the bubble with no
	/// pointers.
	/// </summary>
	public string[] Targets;
	public Vector3[] OffsetPos;
	public float[] OffsetRot;
	/// <summary>
	/// Read by the switch in CallTutorial: "Top", "TopOffset" or "Bottom"; any other value leaves
	/// the parent and position unchanged.
	/// </summary>
	public string Placement;
	/// <summary>
	/// Voice-over key; an empty or null value plays no voice and leaves the mouth idle.
	/// </summary>
	public string VO;
	/// <summary>
	/// When true, and CallTutorial is not given overrideForce, all other UI items are disabled
	/// until a target is clicked.
	/// </summary>
	public bool ForceClick;
	/// <summary>
	/// When true, each pointer is parented to its target and placed at the offset in local space,
	/// so it follows the target.
	/// </summary>
	public bool ParentPointer;

	public TutorialData(string[] _Targets, Vector3[] _OffsetPos, float[] _OffsetRot, string _Placement, string _VO, bool _ForceClick = true, bool _ParentPointer = false)
	{
		Targets = _Targets;
		OffsetPos = _OffsetPos;
		OffsetRot = _OffsetRot;
		Placement = _Placement;
		VO = _VO;
		ForceClick = _ForceClick;
		ParentPointer = _ParentPointer;
	}
}
public class TutorialManager : MonoBehaviour
{
	public GameObject 																Pointer;
	public Transform 																UpperAnchor;
	public Transform 																LowerAnchor;
	public tk2dSpriteAnimator 														MouthAnim;
	
	/// <summary>
	/// Every pointer not yet destroyed, across all tutorials, used by ShowTutorial and
	/// HideTutorial; Pointers holds only the current tutorial's.
	/// </summary>
	private List<GameObject>														TotalPointers;
	private GameObject[] 															Pointers;
	private tk2dSlicedSprite 														bubble;
	private tk2dTextMesh 															txt;
	private UnityEngine.UI.Text 													localtxt;
	private string 																	currentTutorial;
	private Sequence																seq;
	private Dictionary<string, TutorialData> 										Tutorials;
	[HideInInspector]
	public bool 																	isTutorial;
	/// <summary>
	/// Enabled flag of each UI item, taken just before a forced click disables them, so
	/// RestoreButtonStates can put them back.
	/// </summary>
	private Dictionary<tk2dUIItem, bool>											SavedButtonStates;
	[HideInInspector]
	public bool																		ForcedClick;  
	
	// Singleton
	static TutorialManager 															_instance;
	public static TutorialManager 													instance 
	{ 
		get
		{
			return _instance; 
		}
	}
	
	void Awake()
	{
		// Set in Awake so other objects can reach the instance during their Start; if more than
		// one exists, the last to wake wins.
		_instance = this;
	}
	
	void Start()
	{
		// Make this class persist between scenese
		DontDestroyOnLoad(this);

		// Init
		TotalPointers = new List<GameObject>();
		// A zero scale hides the helper until CallTutorial scales it in.
		this.transform.localScale = Vector3.zero;
		txt = transform.Find("Bubble").Find("Text").GetComponent<tk2dTextMesh>();
		localtxt = transform.Find("Bubble").Find("Canvas").Find("Text").GetComponent<UnityEngine.UI.Text>();
		bubble = transform.Find("Bubble").GetComponent<tk2dSlicedSprite>();
		GenerateTutorials();
	}
	
	// Add the appropiate tutorial logic here
	// Adding a new tutorial is as easy as just adding a new entry
	void GenerateTutorials()
	{
		Tutorials = new Dictionary<string, TutorialData>();
		// Each key is both the tutorial name passed to CallTutorial and the localization key for
		// its text; the dictionary's Add throws if a key is repeated.
		Tutorials.Add("spike_01", new TutorialData(new string[] { "MailButton" }, new Vector3[]{ new Vector3(0,100,0) }, new float[]{ 90 }, "Top", "spike_01"));
		Tutorials.Add("spike_02", new TutorialData(new string[] { }, new Vector3[]{ }, new float[]{ }, "Top", "spike_02"));
		Tutorials.Add("spike_03", new TutorialData(new string[] { "Invite0/Invitation/Envelope" }, new Vector3[]{ new Vector3(0,150,0) }, new float[]{ -90 }, "Top", "spike_03"));
		Tutorials.Add("spike_04", new TutorialData(new string[] { "AcceptButton" }, new Vector3[]{ new Vector3(0,50,0) }, new float[]{ 90 }, "Top", "spike_04"));
		Tutorials.Add("spike_05", new TutorialData(new string[] { "AcceptButton" }, new Vector3[]{ new Vector3(0,50,0) }, new float[]{ 90 }, "Top", "spike_05"));
		Tutorials.Add("spike_06", new TutorialData(new string[] { }, new Vector3[]{ }, new float[]{ }, "Top", "spike_06"));
		Tutorials.Add("spike_21", new TutorialData(new string[] { "GoodiesButton" }, new Vector3[]{ new Vector3(0,100,0) }, new float[]{ 90 }, "Top", "spike_21"));
		Tutorials.Add("spike_29", new TutorialData(new string[] { "Invite1/Invitation/Envelope" }, new Vector3[]{ new Vector3(0,150,0) }, new float[]{ 90 }, "Top", "spike_29"));
		Tutorials.Add("spike_30", new TutorialData(new string[] { "Pin-Party-2/Arrow/Icon" }, new Vector3[]{ new Vector3(0,100,0) }, new float[]{ 90 }, "Top", "spike_30", true, true));
		Tutorials.Add("spike_31", new TutorialData(new string[] { "Pin-Party-2/Arrow/Icon" }, new Vector3[]{ new Vector3(0,100,0) }, new float[]{ 90 }, "Top", "spike_31", true, true));
		Tutorials.Add("spike_34", new TutorialData(new string[] { "PartyButton" }, new Vector3[]{ new Vector3(0,100,0) }, new float[]{ 90 }, "Top", "spike_34", false));
		Tutorials.Add("spike_18", new TutorialData(new string[] { }, new Vector3[]{ }, new float[]{ }, "Top", "spike_18", false));
		Tutorials.Add("spike_35", new TutorialData(new string[] { "ConfirmLevelButton" }, new Vector3[]{ new Vector3(0,100,0) }, new float[]{ 90 }, "Top", "spike_35", false, true));
		Tutorials.Add("spike_10", new TutorialData(new string[] { "ScanButton-Guest1", "PlayButton" }, new Vector3[]{ new Vector3(150,0,0), new Vector3(0,100,0) }, new float[]{ 0, 90 }, "Top", "spike_10"));
		Tutorials.Add("spike_33", new TutorialData(new string[] { "ScanButton" }, new Vector3[]{ new Vector3(150,0,0) }, new float[]{ 0 }, "Top", "spike_33", false));
		Tutorials.Add("spike_11", new TutorialData(new string[] { "TabButton" }, new Vector3[]{ new Vector3(0,100,0) }, new float[]{ 90 }, "Top", "spike_11"));
		Tutorials.Add("spike_12", new TutorialData(new string[] { "TableButton" }, new Vector3[]{ new Vector3(0,100,0) }, new float[]{ 90 }, "TopOffset", "spike_12"));
		Tutorials.Add("spike_13", new TutorialData(new string[] { }, new Vector3[]{ }, new float[]{ }, "Top", "spike_13"));
		Tutorials.Add("spike_14", new TutorialData(new string[] { }, new Vector3[]{ }, new float[]{ }, "Top", "spike_14"));
		Tutorials.Add("spike_15", new TutorialData(new string[] { }, new Vector3[]{ }, new float[]{ }, "Top", "spike_15"));
		Tutorials.Add("spike_16", new TutorialData(new string[] { "GameButton" }, new Vector3[]{ new Vector3(0,100,0) }, new float[]{ 90 }, "TopOffset", "spike_16"));
		Tutorials.Add("spike_25", new TutorialData(new string[] { "TabButton" }, new Vector3[]{ new Vector3(0,100,0) }, new float[]{ 90 }, "Top", "spike_25", false));
		Tutorials.Add("spike_19", new TutorialData(new string[] { "CameraButton" }, new Vector3[]{ new Vector3(0,100,0) }, new float[]{ 90 }, "TopOffset", "spike_19"));
		Tutorials.Add("spike_26", new TutorialData(new string[] { "Pony1", "Pony2", "Pony3", "Pony4" }, new Vector3[]{ new Vector3(0,-150,0), new Vector3(0,-150,0), new Vector3(0,-150,0), new Vector3(0,-150,0) }, new float[]{ -90, -90, -90, -90 }, "Top", "spike_26", false));
		Tutorials.Add("spike_27", new TutorialData(new string[] { "PlayButton" }, new Vector3[]{ new Vector3(150,0,0) }, new float[]{ 0 }, "Top", "spike_27", false));
		Tutorials.Add("spike_20", new TutorialData(new string[] { "TakePictureButton" }, new Vector3[]{ new Vector3(-100,0,0) }, new float[]{ 180 }, "Top", "spike_20", false));
		Tutorials.Add("spike_24", new TutorialData(new string[] { }, new Vector3[]{ }, new float[]{ }, "Top", "spike_24"));
		Tutorials.Add("spike_32", new TutorialData(new string[] { "HomeButton" }, new Vector3[]{ new Vector3(0,100,0) }, new float[]{ 90 }, "TopOffset", "spike_32"));
		Tutorials.Add("spike_22", new TutorialData(new string[] { }, new Vector3[]{ }, new float[]{ }, "Bottom", "spike_22"));
		Tutorials.Add("spike_23", new TutorialData(new string[] { }, new Vector3[]{ }, new float[]{ }, "Bottom", "spike_23"));
	}

	// Calls a tutorial
	public bool CallTutorial(string tutName, bool onlyOnce = false, bool dontOverride = false, bool overrideForce = false)
	{
		// Returns false whenever nothing is shown; tutName must be a key added in
		// GenerateTutorials, or the dictionary lookups below throw.
		if (SaveManager.DisableTutorials)
		{
			return false;
		}
		// If we are setup to call until a tut is done, we stop here
		if(isTutorial && dontOverride) return false;
		// If we are setup to call a tut only once, we stop here
		if(onlyOnce && SaveManager.GetTutorialSeen(tutName)) return false;
		// Let's save the tutorial status
		SaveManager.SetTutorialSeen(tutName);
		
		// If we are showing a speech bubble, close it
		if(SpeechBubbleUIManager.instance != null) SpeechBubbleUIManager.instance.CloseSpeech();

		print("Calling Tutorial: " + tutName);

		// Stop the current tutorial
		StopTutorial();
		
		// This class now has control over the tutorial state
		isTutorial = true;
		
		// Play the appropriate sound and VO
		// The localization should be all prepared for this
		SoundManager.PlaySound("sfx2_help_appear_2", true, true);
		// Removing before adding keeps StopAnimation subscribed at most once when tutorials are
		// called back to back.
		if(!string.IsNullOrEmpty(Tutorials[tutName].VO))
		{
			SoundManager.OnVOFinishCallback -= StopAnimation;
			SoundManager.PlayVoiceOverChain( new string[] { Tutorials[tutName].VO }, "Spike" );
			SoundManager.OnVOFinishCallback += StopAnimation;
			MouthAnim.Play("Mouth_Blab");
		}

		// Set the appropiate anchors for the tutorial
		switch (Tutorials[tutName].Placement)
		{
		case "Top":
			transform.parent = UpperAnchor;
			transform.localPosition = new Vector3(0,-125,transform.localPosition.z);
			break;
		case "TopOffset":
			transform.parent = UpperAnchor;
			transform.localPosition = new Vector3(0,-325,transform.localPosition.z);
			break;
		case "Bottom":
			transform.parent = LowerAnchor;
			transform.localPosition = new Vector3(0,125,transform.localPosition.z);
			break;
		default:
			break;
		}
		
		// First reset the wordwrap
		txt.wordWrapWidth = 0;
		txt.Commit();

		// Store the current tutorial
		currentTutorial = tutName;

		// Localize the tutorial
		SaveManager.SetLocalizedString("tutorials", tutName, txt);

		// Calculate the size of the text
		Bounds bounds = txt.GetEstimatedMeshBoundsForString(txt.text);
		// minWidth is the bubble's target width: text half-width plus fixed margins. With
		// bounds.extents.x of 200, minWidth is 200 + 232 + 150 = 582 and the wrap width below is
		// 350.
		float margin = 150, nonTextMargin = 232, minWidth = bounds.extents.x + nonTextMargin + margin, localMargin = margin;

		// Set the wordwrap for the 3D Tk2D Text
		txt.wordWrapWidth = (int)bounds.extents.x + (int)margin;
		txt.Commit();
		
		// Let's work out the size for the 2D text if we are not in English (TK2D can not deal with different sizes of characters)
		if(SaveManager.LANGUAGE != "en")
		{
			float wordSize = 20;
			// The UI text width is estimated from character count instead. For 30 characters: 30 *
			// 20 * 0.5 = 300, so minWidth is 300 + 232 + 150 = 682 and the rect width is 300 + 150
			// = 450.
			minWidth = localtxt.text.Length*wordSize*0.5f + nonTextMargin + margin;
			localtxt.rectTransform.sizeDelta = new Vector2((int)(localtxt.text.Length*wordSize*0.5f) + (int)localMargin, localtxt.rectTransform.sizeDelta.y);
		}

		// Killing the previous sequence stops a closing or opening tween from fighting the new one
		// over the same scales and dimensions.
		if(seq != null) seq.Kill();
		txt.transform.localScale = Vector3.zero;
		localtxt.transform.localScale = Vector3.zero;
		transform.localScale = Vector3.zero;
		// The bubble is reset to its 168-wide closed size and shifted left by half its width (84),
		// the same state StopTutorial tweens it back to.
		bubble.dimensions = new Vector2(168, bubble.dimensions.y);
		bubble.transform.localPosition = new Vector3(-bubble.dimensions.x*0.5f, bubble.transform.localPosition.y, bubble.transform.localPosition.z);

		// Animate them
		seq = DOTween.Sequence();
		// Three steps of 0.25 s each: the helper scales in, then the bubble widens to minWidth
		// while moving left by half of it so it stays centred, then both texts scale in.
		seq.Append(transform.DOScale(Vector3.one, 0.25f).SetEase(Ease.OutBack))
			.Append(DOTween.To(()=>bubble.dimensions, x=>bubble.dimensions = x, new Vector2(minWidth, bubble.dimensions.y), 0.25f).SetEase(Ease.OutQuad))
				.Join(bubble.transform.DOLocalMoveX(-minWidth*0.5f, 0.25f).SetEase(Ease.OutQuad))
			.Append(txt.transform.DOScale(Vector3.one, 0.25f).SetEase(Ease.OutBack))
				.Join(localtxt.rectTransform.DOScale(Vector3.one, 0.25f).SetEase(Ease.OutBack)).Play();

		// Find and highlight the targets
		if(Tutorials[tutName].Targets.Length > 0){
			// Buttons are saved and disabled before the pointers are created, using the same
			// target names.
			if(Tutorials[tutName].ForceClick && !overrideForce) {
				ForcedClick = true;
				SaveButtonStates(Tutorials[tutName].Targets);
			}
			
			Pointers =  new GameObject[Tutorials[tutName].Targets.Length];
			for(int i = 0; i < Tutorials[tutName].Targets.Length; i++)
			{
				string target = Tutorials[tutName].Targets[i];
				GameObject goTarget = FindGameObject(target);
				Vector3 targetPosition = goTarget.transform.position;
				
				GameObject goPointer = Instantiate(Pointer) as GameObject;
				goPointer.name = "Pointer";
				// Pointers sit at a fixed z of -950 in world space, offset from the target.
				goPointer.transform.position = new Vector3(targetPosition.x, targetPosition.y, -950) + Tutorials[tutName].OffsetPos[i];

				if (Tutorials[tutName].ParentPointer)
				{
					goPointer.transform.parent = goTarget.transform;
					// When parented, this local position replaces the world placement above, with
					// z of -1 relative to the target.
					goPointer.transform.localPosition = new Vector3(Tutorials[tutName].OffsetPos[i].x, Tutorials[tutName].OffsetPos[i].y, -1);
				}

				goPointer.transform.rotation = Quaternion.Euler(0,0,Tutorials[tutName].OffsetRot[i]);
				goPointer.transform.localScale = Vector3.zero;
				goPointer.transform.DOScale(Vector3.one, 0.25f).SetEase(Ease.OutBack).SetDelay(0.25f);
				// After a 0.5 s delay the pointer moves 50 units along its rotated right axis and
				// back, looping forever until CleanPointers kills its tweens.
				goPointer.transform.DOLocalMove(goPointer.transform.right * 50, 0.5f).SetEase(Ease.InOutQuad).SetRelative(true).SetLoops(-1,LoopType.Yoyo).SetDelay(0.5f);

				Pointers[i] = goPointer;
				TotalPointers.Add(goPointer);
			}
		}

		return true;
	}
	
	void StopAnimation()
	{
		SoundManager.OnVOFinishCallback -= StopAnimation;
		MouthAnim.Play("Mouth_Idle");
	}
	
	/// <summary>
	/// GameObject.Find sees only active objects but accepts slash-separated paths, as several
	/// targets use. The fallback also searches inactive children of the UIManager, but compares
	/// names only, so a path never matches there. Returns null when neither finds the name.
	/// </summary>
	GameObject FindGameObject(string objName)
	{
		GameObject inScene = GameObject.Find(objName);
		if(inScene != null) return inScene;
		
		UIManager manager = FindObjectOfType(typeof(UIManager)) as UIManager;
		Transform[] trasnforms = manager.GetComponentsInChildren<Transform>(true);
		foreach(Transform trans in trasnforms)
			if(trans.name == objName) return trans.gameObject;
		
		return null;
	}
	
	/// <summary>
	/// Targets keep their enabled state and only gain a click handler; every other item is
	/// disabled. All items are recorded first so RestoreButtonStates can undo both changes.
	/// </summary>
	void SaveButtonStates(string[] targets)
	{
		List<GameObject> targetObj = new List<GameObject>();
		foreach(string s in targets)
		{
			targetObj.Add(FindGameObject(s));
		}

		// Save all the tutorial states and block all inputs
		SavedButtonStates = new Dictionary<tk2dUIItem, bool>();
		UIManager manager = FindObjectOfType(typeof(UIManager)) as UIManager;
		tk2dUIItem[] items = manager.GetComponentsInChildren<tk2dUIItem>(true);
		foreach(tk2dUIItem item in items)
		{
			SavedButtonStates.Add(item, item.enabled);

			// If this is the item to highlight, enable it
			// Because we have multiple tutorials per tutorial, we need to enable each target individually
			if(targetObj.Contains(item.gameObject)){
				item.OnClickUIItem += HandleTargetClick;
			}
			else {
				item.enabled = false;
			}
		}
	}
	
	/// <summary>
	/// Items destroyed since the save compare equal to null and are skipped.
	/// </summary>
	void RestoreButtonStates()
	{
		foreach(KeyValuePair<tk2dUIItem, bool> pair in SavedButtonStates)
		{
			if(pair.Key != null)
			{
				pair.Key.OnClickUIItem -= HandleTargetClick;
				pair.Key.enabled = pair.Value;
			}
		}
	}

	// The user only clicked the tutorial target
	void HandleTargetClick(tk2dUIItem clickedItem)
	{
		// Stop the tutorial on its target clicked since all tutorials should end up on a specific action
		RestoreButtonStates();
		StopTutorial();
	}
	
	// Stops the current tutorial if it's still running
	public void StopTutorial()
	{
		// Returning early makes repeated calls no-ops, so CallTutorial can always call this first.
		if(!isTutorial) return;
		
		isTutorial = false;
		if(ForcedClick && SavedButtonStates != null) RestoreButtonStates();
		ForcedClick = false;
		
		// Play the appropriate sound
		SoundManager.PlaySound("sfx3_help_exit", true, true);
		SoundManager.StopVoiceOver(false);
		SoundManager.OnVOFinishCallback -= StopAnimation;
		MouthAnim.Play("Mouth_Idle");
		
		// Reverses the opening sequence: texts shrink, the bubble narrows back to 168 and
		// recentres at -84, then the whole helper scales out.
		if(seq != null) seq.Kill();
		seq = DOTween.Sequence();
		seq.Append(txt.transform.DOScale(Vector3.zero, 0.25f).SetEase(Ease.OutQuad))
			.Join(localtxt.rectTransform.DOScale(Vector3.zero, 0.25f).SetEase(Ease.OutQuad))
			.Append(DOTween.To(()=>bubble.dimensions, x=>bubble.dimensions = x, new Vector2(168, bubble.dimensions.y), 0.25f).SetEase(Ease.OutQuad))
				.Join(bubble.transform.DOLocalMoveX(-84, 0.25f).SetEase(Ease.OutQuad))
			.Append(transform.DOScale(Vector3.zero, 0.25f).SetEase(Ease.InBack)).Play();
		
		
		CleanPointers();
	}
	
	/// <summary>
	/// Kills each pointer's move loop without completing it, then shrinks and destroys it. Pointers
	/// is emptied at once, while TotalPointers keeps each pointer until DestroyPointer runs at the
	/// end of its shrink.
	/// </summary>
	void CleanPointers()
	{
		if(Pointers != null && Pointers.Length > 0)
		{
			foreach(GameObject goPointer in Pointers)
			{
				if(goPointer != null)
				{
					DOTween.Kill(goPointer.transform, false);
					goPointer.transform.DOScale(Vector3.zero, 0.25f).SetEase(Ease.InBack).OnComplete(()=>DestroyPointer(goPointer));
				}
			}
			
			Pointers =  new GameObject[0];
		}
	}
	
	/// <summary>
	/// Shows the helper and every live pointer, including ones still shrinking from a stopped
	/// tutorial.
	/// </summary>
	public void ShowTutorial()
	{
		gameObject.SetActive(true);
		if(TotalPointers != null)
		{
			foreach(GameObject goPointer in TotalPointers)
			{
				if(goPointer != null)
				{
					goPointer.SetActive(true);
				}
			}
		}
	}
	
	/// <summary>
	/// Hides rather than stops: the tutorial state and saved button states are kept, so
	/// ShowTutorial can bring it back unchanged.
	/// </summary>
	public void HideTutorial()
	{
		gameObject.SetActive(false);
		if(TotalPointers != null)
		{
			foreach(GameObject goPointer in TotalPointers)
			{
				if(goPointer != null)
				{
					goPointer.SetActive(false);
				}
			}
		}
	}
	
	/// <summary>
	/// Called from the shrink tween's completion; the null check covers pointers already destroyed
	/// elsewhere, such as with a parent target.
	/// </summary>
	void DestroyPointer(GameObject obj)
	{
		if(obj != null)
		{
			if(TotalPointers.Contains(obj))
			{
				TotalPointers.Remove(obj);
			}
			Destroy(obj);
		}
	}
	
	/// <summary>
	/// Any Escape key press or left mouse press ends a tutorial that is not forcing a click.
	/// </summary>
	void Update()
	{
		// On Escape or any touch/click, stop tutorial
		if (Input.GetKeyDown(KeyCode.Escape) && !ForcedClick)
		{
			StopTutorial();
		}
		
		if((Input.GetMouseButtonDown(0)) && !ForcedClick)
		{
			StopTutorial();
		}
	}
}
