/*
 * Draws an on-screen control panel for each FateAnimator found when Start runs, plus Prev/Next
 * buttons that cycle through the build's scenes. Start orders the animators left to right by world
 * x and subscribes handlers that only print completion and trigger events. OnGUI then gives each
 * animator a column whose controls write directly to its visibility, playback, loop type, time
 * scale and sequence.
 */
using UnityEngine;

public class FateExampleGUI : MonoBehaviour {
	
	FateAnimator[] fateAnimators;
	
	void LoadPrevExample(){
		// Wraps around: from scene 0 this gives -1, so it jumps to the last index, levelCount-1.
		int cScene = Application.loadedLevel-1;
		if(cScene < 0){
			cScene = Application.levelCount-1;
		}
		Application.LoadLevel(cScene);
	}
	
	void LoadNextExample(){
		int cScene = Application.loadedLevel+1;
		// Past the last index it wraps back to scene 0.
		if(cScene > Application.levelCount-1){
			cScene = 0;
		}
		Application.LoadLevel(cScene);
	}
	
	void Start(){
		fateAnimators = FindObjectsOfType<FateAnimator>();
		System.Array.Sort(fateAnimators, new FateExampleGUISorter());
		foreach(FateAnimator anim in fateAnimators){
			if(anim != null){
				anim.AnimationCompleted += HandleComplete;
				anim.AnimationEventTriggered += HandleTrigger;
			}
		}
	}
	
	private void OnGUI() {
		// Scales all GUI coordinates as if the screen were 1024 units wide, so the fixed rects
		// keep their layout; at 2048 pixels wide es is 2. Height uses the same factor.
		float es = Screen.width/1024f;
		Matrix4x4 scaleMatrix = Matrix4x4.Scale(new Vector3(es,es,es));
		GUI.matrix = scaleMatrix;	
		
		GUILayout.BeginArea(new Rect(814, 738, 200, 50 ));
		GUILayout.BeginHorizontal();
		
		if(GUILayout.Button("<< Prev")){
			LoadPrevExample();
		}
		
		if(GUILayout.Button("Next >>")){
			LoadNextExample();
		}
		
		GUILayout.EndHorizontal();
		GUILayout.EndArea();
		
		
		for(int i=0, nF=fateAnimators.Length; i<nF; i++){
			var anim = fateAnimators[i];
			if(anim != null){
				// Columns sit at 10 + i*210 in sorted order, and null entries still keep their
				// slot.
				GUILayout.BeginArea(new Rect(10 + i*210, 10, 200, 750));
				// This edits the shared skin's Label style itself, so later default Labels, such
				// as the sequence names below, are centered too.
				GUIStyle st = GUI.skin.GetStyle("Label");
				st.alignment = TextAnchor.UpperCenter;
				GUILayout.Label(anim.name, st);
				if(anim.visible){
					if(GUILayout.Button("Hide")){
						anim.visible = false;
					}
				}else{
					if(GUILayout.Button("Show")){
						anim.visible = true;
					}
				}
				GUILayout.Space(10);
				if(anim.IsPlaying()){
					
					if(GUILayout.Button("Pause")){
						anim.Pause();
					}
				}else{
					if(GUILayout.Button("Resume")){
						anim.Resume();
					}
				}
				GUILayout.Space(10);
				GUILayout.BeginHorizontal();
				if(GUILayout.Button("Loop")){
					anim.currentLoopType = FateLoopType.Loop;
				}
				if(GUILayout.Button("Once")){
					anim.currentLoopType = FateLoopType.Once;
				}
				GUILayout.EndHorizontal();
				GUILayout.Space(10);
				// The slider's range is 0 to 1, so it can slow playback down but not speed it up.
				anim.timeScale = GUILayout.HorizontalSlider(anim.timeScale, 0, 1);
				GUILayout.Space(10);
				foreach(string seq in anim.sequencesByName.Keys){
					GUILayout.BeginHorizontal();
					GUILayout.Label(seq);
					if(GUILayout.Button("Set", GUILayout.Width(30))){
						anim.SetSequence(seq, 0, true, FateLoopType.Once);
					}
					if(GUILayout.Button("Once", GUILayout.Width(45))){
						anim.Play(seq);
					}
					if(GUILayout.Button("Loop", GUILayout.Width(40))){
						anim.Play(seq, FateLoopType.Loop);
					}
					GUILayout.EndHorizontal();
				}
				GUILayout.EndArea();				
			}
		}
	}
	
	void HandleComplete(FateAnimator animator, FateSequenceData sequence){
		print("HandleComplete: " + animator.name + " : " + sequence.name); 
	} 
	
	void HandleTrigger(FateAnimator animator, FateSequenceData sequence, FateTriggerData trigger){
		print("HandleTrigger: " + animator.name + " : " + sequence.name + " : " + trigger.name);
	} 
}
