/*
 * Plays and tracks all game audio through one persistent object whose children each hold one
 * AudioSource, found by their path below it. Music and shared effects sit directly under it,
 * per-game effects under SFX/id and voice lines under VoiceOver/id. Start builds the music and
 * shared-effect children. The Load and Unload methods add and remove effect and voice holders at
 * run time and keep the static name lists and the timePlaying table in step. Music level lives in
 * currentMusicVolume: the fade coroutines step it, and Update applies it, ducks music under voice
 * lines and advances a queued voice chain one line at a time.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;

/// <summary>
/// Static members reach the scene through Instance, soundObject and the holders, so Start must have
/// run before any of them is called.
/// </summary>
public class SoundManager : MonoBehaviour {

	public delegate void VOFinishCallback();
	public delegate void VOLoadFinishCallback();

	/// <summary>
	/// Invoked by Update when a queued voice chain has finished its last line.
	/// </summary>
	public static VOFinishCallback OnVOFinishCallback { get; set; }
	/// <summary>
	/// Invoked at the end of every LoadVoiceOver or LoadVoiceOverBundle call, even when the holder
	/// already existed and nothing was loaded.
	/// </summary>
	public static VOLoadFinishCallback OnVOLoadFinishCallback { get; set; }

	#region IDs
	public const string ID_SHARED = "All";
	public const string ID_SPIKE = "Spike";
	#endregion

	/// <summary>
	/// Default level xFadeMusic fades a new track up to when no override is given.
	/// </summary>
	public const float MusicFadeVolume = 0.35f;

	public static SoundManager Instance;
	
	public static Transform soundObject;
	public static List<AudioSource> ambientSounds;
	
	public static List<string> music = new List<string>();
	public static List<string> sfx = new List<string>();
	public static List<string> vo = new List<string>();
	
	/// <summary>
	/// Start time per sound, keyed by the same path used to find its child: a bare name for shared
	/// effects, SFX/id/name or VoiceOver/id/name for loaded sets. Music has no entries; it is
	/// played with oneshot false and loops, so it is checked through isPlaying instead.
	/// </summary>
	public static Dictionary<string, float> timePlaying = new Dictionary<string, float>();
	/// <summary>
	/// Seconds added to a voice clip's length before it counts as finished, which spaces chained
	/// lines and holds music ducking a little longer.
	/// </summary>
	private static float voiceoverGap = 0.5f;

	private static GameObject sfxholder;
	private static GameObject voiceoverholder;
	public static AudioSource currentVoiceOver;
	public static string currentVoiceOverPath;

	public static string currentMusic = string.Empty;
	/// <summary>
	/// Target music level; Update copies it to the current music source, or halves it while a voice
	/// line plays.
	/// </summary>
	public static float currentMusicVolume = 0.0f;
	
	public static bool isFading = false;

	public static bool musicMuted = false;
	public static bool sfxMuted = false;
	
	public static bool forceDuck = false;
	
	/// <summary>
	/// Change per frame for fades and ducking, so fade time depends on frame rate: 0.35 down to 0
	/// takes about seven frames.
	/// </summary>
	private float fadeSpeed = 0.05f;

	void Start(){
		Instance = this;
		DontDestroyOnLoad(this.gameObject);
		this.gameObject.AddComponent<AudioListener>();
		
		soundObject = this.transform;
		
		sfxholder = new GameObject("SFX");
		sfxholder.transform.parent = this.transform;
		
		voiceoverholder = new GameObject("VoiceOver");
		voiceoverholder.transform.parent = this.transform;
		
		Object[] source = Resources.LoadAll("Sounds/Music");
		foreach(Object tdr in source){
			music.Add(tdr.name);
		}
		
		Object[] bnc = Resources.LoadAll("Sounds/SFX/All");
		foreach(Object jpg in bnc){
			sfx.Add(jpg.name);
			timePlaying.Add(jpg.name, 0);
		}

		// Music sources loop and start silent; they are heard only once xFadeMusic selects one and
		// Update applies currentMusicVolume.
		foreach(string msc in music){
			GameObject sndObj = new GameObject(msc);
			sndObj.transform.parent = this.transform;
			sndObj.AddComponent<AudioSource>();
			sndObj.GetComponent<AudioSource>().playOnAwake = false;
			sndObj.GetComponent<AudioSource>().loop = true;
			sndObj.GetComponent<AudioSource>().clip = Resources.Load("Sounds/Music/" + msc) as AudioClip;
			sndObj.GetComponent<AudioSource>().volume = 0;
			sndObj.GetComponent<AudioSource>().priority = 126;
		}
		
		foreach(string sfx in SoundManager.sfx){
			GameObject sndObj = new GameObject(sfx);
			sndObj.transform.parent = this.transform;
			sndObj.AddComponent<AudioSource>();
			sndObj.GetComponent<AudioSource>().playOnAwake = false;
			sndObj.GetComponent<AudioSource>().clip = Resources.Load("Sounds/SFX/All/" + sfx) as AudioClip;
			sndObj.GetComponent<AudioSource>().priority = 127;
		}
	}

	/// <summary>
	/// GetInvocationList returns a separate array, so removing each handler inside the loop does
	/// not disturb it and leaves both events empty.
	/// </summary>
	public static void CleanAllCallbacks()
	{
		StopLoopingSounds();
		StopVoiceOver();
		if (OnVOFinishCallback != null && OnVOFinishCallback.GetInvocationList() != null)
		{
			foreach (System.Delegate d in OnVOFinishCallback.GetInvocationList())
			{
				VOFinishCallback handler = (VOFinishCallback)d;
				OnVOFinishCallback -= handler;
			}
		}
		
		if (OnVOLoadFinishCallback != null && OnVOLoadFinishCallback.GetInvocationList() != null)
		{
			foreach (System.Delegate d in OnVOLoadFinishCallback.GetInvocationList())
			{
				VOLoadFinishCallback handler = (VOLoadFinishCallback)d;
				OnVOLoadFinishCallback -= handler;
			}
		}
	}

	public static bool isLoopingSound(string name){
		if(name != string.Empty){
			return soundObject.Find(name).audio.loop;
		}else{
			return false;
		}
	}
	
	/// <summary>
	/// Music children are matched by name and keep playing; every other source under the manager,
	/// voice lines included, is stopped.
	/// </summary>
	public static void StopAllSounds(){
		foreach(AudioSource source in SoundManager.soundObject.GetComponentsInChildren<AudioSource>()){
			if(!SoundManager.music.Contains(source.name)){
				source.Stop();
			}
		}
	}
	
	public static void StopLoopingSounds(){
		foreach(AudioSource source in SoundManager.soundObject.GetComponentsInChildren<AudioSource>()){
			if(source.loop && !SoundManager.music.Contains(source.name)){
				source.Stop();
			}
		}
	}
	
	/// <summary>
	/// Looping sounds report AudioSource.isPlaying; others compare elapsed time with clip length.
	/// Example: a 2.5 s clip started at 10 reports true at 12.4 and false from 12.5. During a delay
	/// the stored start lies ahead, so the result is true.
	/// </summary>
	public static bool isPlayingSound(string name){
		if(name != string.Empty){
			if(!soundObject.Find(name).audio.loop){
				if(Time.time - timePlaying[name] >= soundObject.Find(name).audio.clip.length){
					return false;
				}else{
					return true;
				}
			}else{
				return soundObject.Find(name).audio.isPlaying;
			}
		}else{
			return false;
		}
	}
	
	public static float getVolume(string name){
		if(name != string.Empty){
			return soundObject.Find(name).audio.volume;
		}else{
			return 0;
		}
	}
	
	public static void changeVolume(string name, float vol = 1f){
		if(!string.IsNullOrEmpty(name)){
			soundObject.Find(name).audio.volume = vol;
		}
	}

	/// <summary>
	/// Pitch and volume are applied before the overrideSame check, so they change even when the
	/// call returns null. The loop argument is read only when oneshot is false, and that path
	/// starts the source only if isPlayingSound reports it idle.
	/// </summary>
	public static AudioSource PlaySound(string name, bool oneshot = true, bool loop = true, float delay = 0f, float pitch = 1f, float volume = 1f, bool overrideSame = true){
		if(!soundObject.Find(name)){
			Debug.LogWarning("Cannot find sound: " + name);
			return null;
		}
		
		AudioSource source = soundObject.Find(name).audio;
		source.pitch = pitch;
		source.volume = volume;
		
		if(!overrideSame && isPlayingSound(name)){
			return null;
		}else{
			if(oneshot){
				if(delay > 0){
					source.PlayDelayed(delay);
					// PlayDelayed starts later, so the start time is stored as Time.time + delay.
					// isPlayingSound and isPlayingVoiceover measure elapsed time from this value.
					timePlaying[name] = Time.time + delay;
				}else{
					// PlayOneShot plays over the source without restarting it, so repeated calls
					// can overlap.
					source.PlayOneShot(source.clip);
					timePlaying[name] = Time.time;
				}
			}else{
				if(!isPlayingSound(name)){
					source.loop = loop;
					source.PlayDelayed(delay);
				}
			}
		}
		
		return source;
	}
	
	public static AudioSource PlaySound(string name, string prefix, bool oneshot = true, bool loop = true, float delay = 0f, float pitch = 1f, float volume = 1f, bool overrideSame = true){
		if (string.IsNullOrEmpty(name)) return null;
		return PlaySound("SFX/"+prefix+"/"+name, oneshot, loop, delay, pitch, volume, overrideSame);
	}

	public static void StopSound(string name){
		if(SoundManager.soundObject == null) {
			return;
		}
		
		if(!soundObject.Find(name)){
			Debug.LogWarning("Cannot find sound: " + name);
			return;
		}
		
		if(string.IsNullOrEmpty(name)){
			return;
		}
		
		soundObject.Find(name).audio.Stop();
	}
	
	public static void StopSound(string name, string prefix){
		if (string.IsNullOrEmpty(name)) return;
		StopSound("SFX/"+prefix+"/"+name);
	}

	public static void muteSound(string name){
		soundObject.Find(name).audio.mute = true;
	}

	public static void unmuteSound(string name){
		soundObject.Find(name).audio.mute = false;
	}
	
	/// <summary>
	/// The sfx list also holds SFX/id/name entries from LoadSFX, so loaded sets are covered; sets
	/// loaded afterwards are not, as LoadSFX does not read sfxMuted.
	/// </summary>
	public static void MuteSFX(bool mute){
		sfxMuted = mute;
		foreach(string S in SoundManager.sfx){
			SoundManager.soundObject.Find(S).audio.mute = SoundManager.sfxMuted;
		}
	}
	
	public static void MuteMusic(bool mute){
		musicMuted = mute;
		foreach(string S in SoundManager.music){
			SoundManager.soundObject.Find(S).audio.mute = musicMuted;
		}
	}
	
	/// <summary>
	/// Crossfades to no track: the current one fades out and stops, and currentMusic becomes empty.
	/// </summary>
	public static void StopMusic(){
		Instance.StartCoroutine(Instance.xFadeMusic(string.Empty, true, -1));
	}
	
	public IEnumerator xFadeMusic(string name, bool dontFadeIn = false, float overrideMusicVolume = -1){
		if(string.IsNullOrEmpty(name)){
			dontFadeIn = true;
		}
		
		float fadeVolume = MusicFadeVolume;
		if(overrideMusicVolume != -1){
			fadeVolume = overrideMusicVolume;
		}
		
		// Same track requested: only the target level changes, and Update moves the source there.
		if(currentMusic == name){
			currentMusicVolume = fadeVolume;
			isFading = false;
			yield break;
		}
		
		// Fades the old track to 0 one step per frame, then stops it and sets its source volume to
		// 0.
		if(currentMusic != string.Empty){
			while(currentMusicVolume > 0){
				currentMusicVolume -= fadeSpeed;
				yield return null;
			}
			currentMusicVolume = 0;
			StopSound(currentMusic);
			changeVolume(currentMusic, 0);
		}
		
		currentMusic = name;
		
		// PlaySound with oneshot false starts the looping track only if it is not already playing,
		// and sets its source volume to 1; Update then drives it from currentMusicVolume as this
		// loop raises that value.
		if(!dontFadeIn){
			SoundManager.PlaySound(currentMusic, false);
			while (currentMusicVolume < fadeVolume) {
				currentMusicVolume += fadeSpeed;
				yield return null;
			}
			currentMusicVolume = fadeVolume;
		}
		isFading = false;
	}
	
	/// <summary>
	/// The name argument is not read; the current music is always the target. It steps
	/// currentMusicVolume, which Update makes the music follow.
	/// </summary>
	public IEnumerator lowerVolume(string name, float vol){
		if(currentMusic != string.Empty){
			while(currentMusicVolume > vol){
				currentMusicVolume -= fadeSpeed;
				yield return null;
			}
			currentMusicVolume = vol;
		}
	}
	
	/// <summary>
	/// Mirror of lowerVolume, with name likewise unread. Example: from 0.2 to 0.35 it takes about
	/// three frames, then snaps to exactly vol.
	/// </summary>
	public IEnumerator raiseVolume(string name, float vol){
		if(currentMusic != string.Empty){
			while(currentMusicVolume < vol){
				currentMusicVolume += fadeSpeed;
				yield return null;
			}
			currentMusicVolume = vol;
		}
	}
	
	public static void PlayAmbient () {
		foreach (AudioSource audio in ambientSounds)
		{
			if (audio != null) {
				audio.Play();
			}
		}
	}
	
	public static void StopAmbient () {
		foreach (AudioSource audio in ambientSounds)
		{
			if (audio != null) {
				audio.Stop();
			}
		}
	}

	/// <summary>
	/// Nothing happens when a holder for gameID already exists, which keeps timePlaying.Add from
	/// meeting a duplicate key.
	/// </summary>
	public static void LoadSFX(string gameID){
		if(sfxholder.transform.Find(gameID) == null){
			GameObject holder = new GameObject(gameID);
			holder.transform.parent = sfxholder.transform;
			Object[] source = Resources.LoadAll("Sounds/SFX/" + gameID);
			foreach(Object tdr in source){
				// Keys use the path from the manager, SFX/gameID/name, as PlaySound and MuteSFX
				// expect.
				string d = "SFX/" + gameID + "/" + tdr.name;
				sfx.Add(d);
				timePlaying.Add(d, 0f);
				
				string e = "Sounds/SFX/" + gameID + "/" + tdr.name;
				GameObject sndObj = new GameObject(tdr.name);
				sndObj.transform.parent = holder.transform;
				sndObj.AddComponent<AudioSource>();
				sndObj.GetComponent<AudioSource>().playOnAwake = false;
				sndObj.GetComponent<AudioSource>().clip = Resources.Load(e) as AudioClip;
			}
		}
	}
	
	/// <summary>
	/// Removes the keys LoadSFX added, then destroys the holder with its sources;
	/// UnloadUnusedAssets runs even when no holder was found.
	/// </summary>
	public static void UnloadSFX(string gameID){
		Transform t = sfxholder.transform.Find(gameID);
		if(t != null){
			foreach(Transform c in t){
				string d = "SFX/" + gameID + "/" + c.name;
				sfx.Remove(d);
				timePlaying.Remove(d);
			}
			GameObject.Destroy(t.gameObject);
		}
		Resources.UnloadUnusedAssets();
	}
	
	/// <summary>
	/// letD is the resource folder and letN the holder name; they differ only for secondary
	/// characters, whose folder comes from MinorCharacterFolders.
	/// </summary>
	public static void LoadVoiceOver(string gameID){
		string letD = gameID;
		string letN = gameID;
		if(SaveManager.IsSecondaryCharacter(gameID)){
			letD = SaveManager.MinorCharacterFolders[gameID];
		}
		if(voiceoverholder.transform.Find(letN) == null){
			GameObject holder = new GameObject(letN);
			holder.transform.parent = voiceoverholder.transform;
			Object[] source = Resources.LoadAll("Sounds/VoiceOver/" + letD);
			foreach(Object tdr in source){
				string vo_n = tdr.name;
				if(SaveManager.IsSecondaryCharacter(gameID)){
					// Secondary characters share files from their MinorCharacterFolders folder. The part after the
					// first underscore is kept under the character's lowercase name, so the key
					// becomes gameid_suffix.
					string[] x = tdr.name.Split ("_"[0]);
					vo_n = letN.ToLower() + "_" + x[1];
				}
				// vo stores only the bare line name, while timePlaying uses the full
				// VoiceOver/gameID/name path.
				vo.Add(vo_n);
				string d = "VoiceOver/" + letN + "/" + vo_n;
				timePlaying.Add(d, 0f);
				
				string e = "Sounds/VoiceOver/" + letD + "/" + tdr.name;
				GameObject sndObj = new GameObject(vo_n);
				sndObj.transform.parent = holder.transform;
				sndObj.AddComponent<AudioSource>();
				sndObj.GetComponent<AudioSource>().playOnAwake = false;
				sndObj.GetComponent<AudioSource>().clip = Resources.Load(e) as AudioClip;
			}
		}
		
		if(OnVOLoadFinishCallback != null)
		{
			OnVOLoadFinishCallback();
		}
	}
	
	/// <summary>
	/// Same flow as LoadVoiceOver, but clips come from AssetBundleManager and are assigned directly
	/// rather than loaded again by path.
	/// </summary>
	public static void LoadVoiceOverBundle(string gameID){
		string letD = gameID;
		string letN = gameID;
		if(SaveManager.IsSecondaryCharacter(gameID)){
			letD = SaveManager.MinorCharacterFolders[gameID];
		}
		if(voiceoverholder.transform.Find(letN) == null){
			GameObject holder = new GameObject(letN);
			holder.transform.parent = voiceoverholder.transform;
			Object[] source = AssetBundleManager.instance.LoadVOAssetsFromMemory("vo", letD);
			foreach(Object tdr in source){
				string vo_n = tdr.name;
				if(SaveManager.IsSecondaryCharacter(gameID)){
					string[] x = tdr.name.Split ("_"[0]);
					vo_n = letN.ToLower() + "_" + x[1];
				}
				vo.Add(vo_n);
				string d = "VoiceOver/" + letN + "/" + vo_n;
				timePlaying.Add(d, 0f);
				
				GameObject sndObj = new GameObject(vo_n);
				sndObj.transform.parent = holder.transform;
				sndObj.AddComponent<AudioSource>();
				sndObj.GetComponent<AudioSource>().playOnAwake = false;
				sndObj.GetComponent<AudioSource>().clip = tdr as AudioClip;
			}
		}
		
		if(OnVOLoadFinishCallback != null)
		{
			OnVOLoadFinishCallback();
		}

	}

	/// <summary>
	/// Adds a single clip into an existing holder. Nothing happens if gameID was never loaded or
	/// already holds the clip. The clip keeps its own file name as its key.
	/// </summary>
	public static void LoadVoiceOverSpecific(string gameID, string gameIDLoad, string specificName)
	{
		if(voiceoverholder.transform.Find(gameID) != null){
			GameObject holder = voiceoverholder.transform.Find(gameID).gameObject;
			Object source = Resources.Load("Sounds/VoiceOver/" + gameIDLoad + "/" + specificName);
			if(holder.transform.Find(source.name) != null) return;
			vo.Add(source.name);
			string d = "VoiceOver/" + gameID + "/" + source.name;
			timePlaying.Add(d, 0f);
			
			string e = "Sounds/VoiceOver/" + gameIDLoad + "/" + source.name;
			print("Loading: " + e);
			GameObject sndObj = new GameObject(source.name);
			sndObj.transform.parent = holder.transform;
			sndObj.AddComponent<AudioSource>();
			sndObj.GetComponent<AudioSource>().playOnAwake = false;
			sndObj.GetComponent<AudioSource>().clip = Resources.Load(e) as AudioClip;
		}
	}

	/// <summary>
	/// Stopping the current line first also drops any queued chain.
	/// </summary>
	public static void UnloadVoiceOver(string gameID){
		StopVoiceOver();
		Transform t = voiceoverholder.transform.Find(gameID);
		if(t != null){
			foreach(Transform c in t){
				vo.Remove(c.name);
				string d = "VoiceOver/" + gameID + "/" + c.name;
				timePlaying.Remove(d);
			}
			GameObject.Destroy(t.gameObject);
		}
		Resources.UnloadUnusedAssets();
	}
	
	/// <summary>
	/// True once the chain's head has been started and Update is waiting for it to end;
	/// StopVoiceOver(true) sets it as well.
	/// </summary>
	private static bool isPlayingChain = false;
	/// <summary>
	/// Set while a chain is queued; it blocks outside dontOverride calls in PlayVoiceOver until
	/// Update empties the chain.
	/// </summary>
	private static bool isVoiceoverPlaying = false;

	public static AudioSource PlayVoiceOver(string name, string gameID, float delay = 0f, bool dontOverride = false, bool isChain = false){
		// A call from outside a chain clears isVoiceoverPlaying once no chain is queued (one
		// dropped by StopVoiceOver leaves it set), so a dontOverride request here can play again.
		if(!isChain && (voiceoverChain == null || voiceoverChain.Count == 0)){
			isVoiceoverPlaying = false;
		}

		// Secondary characters listed in MinorCharacterPitches play at that pitch; everyone else
		// at 1.
		float pitch = 1f;
		if(SaveManager.IsSecondaryCharacter(gameID) && SaveManager.MinorCharacterPitches.ContainsKey(gameID)){
			pitch = SaveManager.MinorCharacterPitches[gameID];
		}

		// With dontOverride, nothing from outside the chain starts while a chain holds
		// isVoiceoverPlaying. The same line is not restarted while it is still inside its clip
		// length plus gap.
		if(dontOverride){
			if(!isVoiceoverPlaying || isChain){
				if(currentVoiceOver == null){
					StopVoiceOver(true);
					currentVoiceOver = SoundManager.PlaySound("VoiceOver/" + gameID + "/" + name, true, false, delay, pitch);
					currentVoiceOverPath = "VoiceOver/" + gameID + "/" + name;
				}else{
					if(!isPlayingVoiceover(name, gameID)){
						StopVoiceOver(true);
						currentVoiceOver = SoundManager.PlaySound("VoiceOver/" + gameID + "/" + name, true, false, delay, pitch);
						currentVoiceOverPath = "VoiceOver/" + gameID + "/" + name;
					}
				}
			}
		}else{
			// Without dontOverride the current line always gives way.
			StopVoiceOver(true);
			currentVoiceOver = SoundManager.PlaySound("VoiceOver/" + gameID + "/" + name, true, false, delay, pitch);
			currentVoiceOverPath = "VoiceOver/" + gameID + "/" + name;
		}
		// When the request was skipped this is the earlier line's source, or null.
		return currentVoiceOver;
	}
	
	/// <summary>
	/// stopChain true keeps the queued chain and marks its head as started; false clears the chain.
	/// PlayVoiceOver passes true, so its own stop leaves a chain in place.
	/// </summary>
	public static void StopVoiceOver(bool stopChain = false){
		if(currentVoiceOver != null){
			currentVoiceOver.Stop();
		}
		currentVoiceOver = null;
		currentVoiceOverPath = string.Empty;
		isPlayingChain = stopChain;
		if(!isPlayingChain) voiceoverChain = null;
	}

	public static bool doesVOExist(string name, string gameID){
		if(!voiceoverholder.transform.Find(gameID + "/" + name)){
			Debug.LogWarning("Cannot find vo: " + name);
			return false;
		}
		return true;
	}

	/// <summary>
	/// Path is relative to the manager. Example: a 3 s clip started at 20 counts as playing until
	/// 23.5 with the 0.5 s gap. Looping is not considered here.
	/// </summary>
	public static bool isPlayingVoiceoverPath(string path){
		if(Time.time - timePlaying[path] >= Instance.transform.Find(path).audio.clip.length + voiceoverGap){
			return false;
		}else{
			return true;
		}
	}
	
	/// <summary>
	/// Missing lines log a warning and count as not playing, so a chain entry with no clip is
	/// dropped at its next check.
	/// </summary>
	public static bool isPlayingVoiceover(string name, string gameID){
		if(!voiceoverholder.transform.Find(gameID + "/" + name)){
			Debug.LogWarning("Cannot find vo: " + name);
			return false;
		}
		
		if(name != string.Empty){
			if(!voiceoverholder.transform.Find(gameID + "/" + name).audio.loop){
				if(Time.time - timePlaying["VoiceOver/" + gameID + "/" + name] >= voiceoverholder.transform.Find(gameID + "/" + name).audio.clip.length + voiceoverGap){
					return false;
				}else{
					return true;
				}
			}else{
				return voiceoverholder.transform.Find(gameID + "/" + name).audio.isPlaying;
			}
		}else{
			return false;
		}
	}
	
	public static void PlayVoiceOverRandom(string[] name, string gameID, float delay = 0f, bool dontOverride = false){
		// Random.Range with ints excludes the upper bound, so each index from 0 to Length-1 can be
		// picked.
		PlayVoiceOver(name[Random.Range(0, name.Length)], gameID, delay, dontOverride);
	}
	
	/// <summary>
	/// Each entry holds name, gameID, delay and dontOverride, the last two as text parsed back in
	/// Update.
	/// </summary>
	private static List<string[]> voiceoverChain;
	
	/// <summary>
	/// Only queues the lines; Update starts the first on a later frame. A previous chain is
	/// replaced without stopping the line now playing.
	/// </summary>
	public static void PlayVoiceOverChain(string[] name, string gameID, float delay = 0f, bool dontOverride = false){
		isVoiceoverPlaying = true;
		isPlayingChain = false;
		voiceoverChain = new List<string[]>();
		for(int i = 0; i < name.Length; i++){
			voiceoverChain.Add(new string[]{name[i], gameID, delay.ToString(), dontOverride.ToString()});
		}
	}
	
	void Update(){
		float vol = currentMusicVolume;
		
		// Ducking: while a voice line is within its length plus gap, the track falls by fadeSpeed
		// per frame to half of currentMusicVolume. Example: at 0.35 the target is 0.175, stepping
		// 0.30, 0.25, 0.20, 0.15, then set to 0.175. After the line it climbs back the same way.
		if(currentVoiceOver != null && !string.IsNullOrEmpty(currentVoiceOverPath)){
			if(isPlayingVoiceoverPath(currentVoiceOverPath)){
				if(!string.IsNullOrEmpty(currentMusic)){
					if(getVolume(currentMusic) > currentMusicVolume * 0.5f){
						changeVolume(currentMusic, getVolume(currentMusic) - fadeSpeed);
					}else{
						changeVolume(currentMusic, currentMusicVolume * 0.5f);
					}
				}
			}else{
				if(!string.IsNullOrEmpty(currentMusic)){
					if(getVolume(currentMusic) < currentMusicVolume){
						changeVolume(currentMusic, getVolume(currentMusic) + fadeSpeed);
					}else{
						changeVolume(currentMusic, currentMusicVolume);
					}
				}
			}
		}else{
			// No voice line: the track follows currentMusicVolume directly; an empty currentMusic
			// is ignored by changeVolume.
			changeVolume(currentMusic, vol);
		}

		// One frame starts the head with isChain true, passing the isVoiceoverPlaying gate; later
		// frames wait for it to end, then remove it so the following frame starts the next. An
		// empty list clears isVoiceoverPlaying and fires OnVOFinishCallback.
		if(voiceoverChain != null && voiceoverChain.Count > 0){
			if(!isPlayingChain){
				isPlayingChain = true;
				PlayVoiceOver(voiceoverChain[0][0], voiceoverChain[0][1], float.Parse(voiceoverChain[0][2]), bool.Parse(voiceoverChain[0][3]), true);
			}else{
				if(!isPlayingVoiceover(voiceoverChain[0][0], voiceoverChain[0][1])){
					voiceoverChain.RemoveAt(0);
					isPlayingChain = false;

					if(voiceoverChain.Count <= 0){
						isVoiceoverPlaying = false;
						if(OnVOFinishCallback != null)
						{
							OnVOFinishCallback();
						}
					}
				}
			}
		}
	}
}
