/*
 * Runs a four-slot tapping game around a central gem that cycles between red, blue and yellow.
 * Start parks the consoles and picks a first colour without enabling input, StartVO slides them in
 * and sets AI difficulty, and StartGame hooks taps for human slots. Each frame Update raises tap
 * power and calls UpdateGem, which times colour changes and pulls the gem toward the leading
 * players' quadrants. HandleGemDown serves both human taps and AI actions: the right colour moves
 * progress from rivals to the tapper, and a wrong colour cracks, then breaks, that slot's gems
 * until the next change. When a slot reaches ClicksNeeded the game stops and EndGame ranks players
 * by total taps.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;

public class Generic_GameUIManager : GameUIManager {
	
	/*Static reference*/
	private static Generic_GameUIManager _instance;
	/// <summary>
	/// Set in Awake; Generic_Rope reads GameOver through it.
	/// </summary>
	public static Generic_GameUIManager instance { get { return _instance; } }
	
	/*Setup Prefabs*/
	public GameObject Hit;
	public Transform Gem;
	public Transform[] Consoles;
	
	/// <summary>
	/// Seconds until the next colour change; the first interval is 1.75, and UpdateGem sets 2 after
	/// each change.
	/// </summary>
	private float GemChangeTime = 1.75f;
	/// <summary>
	/// True while ChangeGem's shrink tween runs, so the change timer cannot fire again
	/// mid-animation.
	/// </summary>
	private bool GemAnimating = false;
	[HideInInspector]
	public bool GameOver = false;
	private float GemChangeTimer = 0f;
	private float DisabledTime = 0.5f;
	private List<tk2dUIItem> ClickedItems = new List<tk2dUIItem>();
	/// <summary>
	/// Per-slot progress toward ClicksNeeded, driving gem position and the win check; a correct tap
	/// by one slot subtracts from every other slot, floored at 0.
	/// </summary>
	private int[] PlayerItems = new int[4];
	/// <summary>
	/// Per-slot tap total, only ever increased; EndGame ranks players by this, not by PlayerItems.
	/// </summary>
	private int[] PlayerTaps = new int[4];
	/// <summary>
	/// Points per correct tap, the same for all slots and rebuilt from elapsed time every Update.
	/// </summary>
	private float[] PlayerPower = new float[4];
	/// <summary>
	/// Wrong taps a slot can still make on the current colour: 3 is intact, 0 breaks the gems, -1
	/// marks them already broken.
	/// </summary>
	private int[] GemHealth = new int[4];
	private float ClicksNeeded = 25f;
	/// <summary>
	/// Farthest the gem can be pulled on each axis, set in Start.
	/// </summary>
	private float maxX = 0f;
	private float maxY = 0f;
	private float TimeElapsed = 0f;
	/// <summary>
	/// Played in rotation by currentSFXRope on correct taps.
	/// </summary>
	private string[] SFXRope = new string[]{"sfx_games_generic_01","sfx_games_generic_01a","sfx_games_generic_01b","sfx_games_generic_01c"};
	private int currentSFXRope = 0;
	
	/*Gems Properties*/
	private string CurrentGem = string.Empty;
	/// <summary>
	/// Local positions each gem colour is reset to in GemComplete.
	/// </summary>
	private Vector3 RedStart = new Vector3(258f,255f,-1f);
	private Vector3 BlueStart = new Vector3(88f,341f,-1f);
	private Vector3 YellowStart = new Vector3(348f,89f,-1f);
	
	protected override void Awake(){
		_instance = this;
		
		base.Awake();
	}
	
	protected override void Start(){
		//Get Cam properties
		Rect CamExtents = cam.GetComponent<tk2dCamera>().ScreenExtents;
		// Magnitudes of the camera extents, less 400 units of padding, become the gem's reach, met
		// when one slot holds 25 items.
		float maxHeight = Mathf.Abs(CamExtents.x);
		float maxWidth = Mathf.Abs(CamExtents.y);
		
		//Set max heights and widths with padding,
		maxX = maxHeight - 400;
		maxY = maxWidth - 400;
		
		// Consoles are parked offscreen at (-400,-400) before GemComplete(true) lays out the first
		// colour; no tap handlers are attached until StartGame.
		SetupGemHealth();
		SetupPower(1);
		SetupConsoles();
		GemComplete(true);
		
		AIActionSpeedMin = 0.3f;
		AIActionSpeedMax = 0.6f;
		base.Start();
	}
	
	protected override void StartVO(){
		// Slides consoles from their parked offset to (0,0) over 1 s while input is still off.
		EnableConsoles();
		SetupAI();
		base.StartVO();
	}
	
	protected override void StartGame(){
		SoundManager.Instance.StartCoroutine(SoundManager.Instance.xFadeMusic(MainController.instance.GetCurrentSceneMusic(),false,-1f));
		RemoveTimers();
		// StartConsoles enables colliders and, for human slots only, the tap handler; AI slots act
		// through ActionGameAI.
		StartConsoles();
		base.StartGame();
	}
	
	private void SetupAI(){
		for(int i=0;i<AISlots.Length;i++){
			if(AISlots[i].Enabled){
				// Integer Random.Range excludes the upper bound, so difficulty is 2, 3 or 4,
				// giving ActionGameAI hit chances of 0.30, 0.45 or 0.60.
				AISlots[i].Difficulty = Random.Range(2,5);
			}
		}
	}
	
	private void SetupGemHealth(){
		for(int i=0;i<GemHealth.Length;i++){
			GemHealth[i] = 3;
		}
	}
	
	private void SetupPower(int power){
		for(int i=0;i<PlayerPower.Length;i++){
			PlayerPower[i] = power;
		}
	}
	
	private void SetupConsoles(){
		foreach(Transform t in Consoles){
			t.localPosition = new Vector3(-400,-400,t.localPosition.z);
		}
	}
	
	private void EnableConsoles(){
		foreach(Transform t in Consoles){
			t.DOLocalMove(new Vector3(0,0,t.localPosition.z),1f).SetEase(Ease.OutCubic);
		}
	}
	
	private void StartConsoles(){
		for(int i=0;i<Consoles.Length;i++){
			Transform t = Consoles[i];
			tk2dUIItem[] ritems = t.GetComponentsInChildren<tk2dUIItem>();
			foreach(tk2dUIItem item in ritems){
				// AISlots is indexed by console position, so Consoles and AISlots must share slot
				// order.
				if(!AISlots[i].Enabled){
					item.OnDownUIItem += HandleGemDown;
				}
				item.collider.enabled = true;
				foreach(Transform crack in item.transform.Find("Cracks")){
					crack.gameObject.SetActive(false);
				}
				item.transform.Find("Shards").gameObject.SetActive(false);
			}
		}
		
	}
	
	private void DisableConsoles(){
		foreach(Transform t in Consoles){
			tk2dUIItem[] ritems = t.GetComponentsInChildren<tk2dUIItem>();
			foreach(tk2dUIItem item in ritems){
				// Also kills GemComplete's looping pulse tween and restores scale so frozen
				// consoles show gems at rest.
				item.OnDownUIItem -= HandleGemDown;
				item.collider.enabled = false;
				DOTween.Kill(item.transform);
				item.transform.localScale = Vector3.one;
			}
		}
	}
	
	private void CreateHit(Transform t){
		GameObject ripple = Instantiate(Hit) as GameObject;
		ripple.name = "Hit";
		ripple.transform.parent = t;
		ripple.transform.localPosition = new Vector3(0,0,-1f);
		ripple.transform.localRotation = Quaternion.Euler(0,0,0);
		// Random tilt of -90 to 89 degrees while the ripple grows to 1.25 over 0.25 s; it is
		// destroyed when the scale tween finishes.
		ripple.transform.DOLocalRotate(new Vector3(0,0,Random.Range(-90,90)),0.25f,RotateMode.Fast).SetEase(Ease.OutCubic);
		ripple.transform.DOScale(Vector3.one*1.25f, 0.25f).SetEase(Ease.OutCubic).OnComplete(()=>DestroyObject(ripple));
	}
	
	private void DestroyObject(GameObject target){
		GameObject.Destroy(target);
	}
	
	private void HandleGemDown(tk2dUIItem clickedItem){
		// AI calls arrive here directly, so this check is what blocks taps on consoles that are
		// disabled, broken or not yet started.
		if(!clickedItem.collider.enabled){return;}
		// Slot comes from the Generic_Console on the gem's parent, not from its index in Consoles.
		int SlotID = clickedItem.transform.parent.GetComponent<Generic_Console>().Slot;
		string gemName = clickedItem.GetComponent<tk2dSprite>().GetCurrentSpriteDef().name;
		if(gemName==CurrentGem){
			
			SoundManager.PlaySound(SFXRope[currentSFXRope],"Common",true,true,0.0f,1f, 1.0f,false);
			currentSFXRope++;
			if(currentSFXRope >= SFXRope.Length){currentSFXRope=0;}
			
			CreateHit(clickedItem.transform);
			// Example: at power 3, a correct tap gives its slot 3 taps and 3 items, and each other
			// slot loses 3 items, never below 0.
			PlayerTaps[SlotID] += (int)PlayerPower[SlotID];
			PlayerItems[SlotID] += (int)PlayerPower[SlotID];
			for(int i=0;i<PlayerItems.Length;i++){
				if(i!=SlotID){
					PlayerItems[i] -= (int)PlayerPower[SlotID];
					if(PlayerItems[i] <= 0){
						PlayerItems[i] = 0;
					}
				}
			}
		}else{
			SoundManager.PlaySound("sfx_games_generic_05","Common",true,true,0.0f,Random.Range(0.75f,1.25f),0.25f,true);
			
			// The colour after the dash names the console child that shows damage, e.g. "Gem-Blue"
			// gives "Blue"; cracks land on the current-colour gem, not the one tapped.
			string oppGemName = CurrentGem.Split('-')[1];
			GemHealth[SlotID]--;
			// Health 2 shows Crack1, 1 shows Crack2, 0 shows Crack3.
			int cracknum = 3-GemHealth[SlotID];
			Consoles[SlotID].Find(oppGemName).Find("Cracks").Find("Crack"+cracknum).gameObject.SetActive(true);
			Consoles[SlotID].Find(oppGemName).Find("Particle").GetComponent<ParticleSystem>().Play();
			// True only at exactly 0; setting -1 keeps the break from repeating until GemComplete
			// resets health to 3.
			if(GemHealth[SlotID] <= 0 && GemHealth[SlotID] > -1){
				GemHealth[SlotID] = -1; //Only remove once!
				SpeechBubbleUIManager.instance.PlayVO(SlotID,"20");
				SoundManager.PlaySound("sfx_games_generic_07","Common",true,true,0.0f,Random.Range(0.9f,1.1f),1f,true);
				// Every gem in the slot loses handler and collider for the rest of this colour;
				// only the current-colour gem is hidden and shatters.
				foreach(Transform t in Consoles[SlotID]){
					t.GetComponent<tk2dUIItem>().OnDownUIItem -= HandleGemDown;
					t.collider.enabled = false;
					string mygemname = t.GetComponent<tk2dSprite>().GetCurrentSpriteDef().name;
					if(mygemname == CurrentGem){
						t.renderer.enabled = false;
						foreach(Transform crack in t.Find("Cracks")){
							crack.gameObject.SetActive(false);
						}
						foreach(Transform shard in t.Find("Shards")){
							tk2dSprite sh = shard.GetComponent<tk2dSprite>();
							// The part of the shard's sprite name after its first 'm' picks its
							// fly-out offset; unmatched names leave the shard in place and opaque.
							string shardType = sh.GetCurrentSpriteDef().name.Split('m')[1]; //Shard1 etc.
							switch(shardType){
								case "Shard1":
									shard.DOLocalMove(new Vector3(-30,50,0),0.25f).SetEase(Ease.OutCubic);
									DOTween.ToAlpha(()=>sh.color,x=>sh.color = x,0f,0.25f).SetEase(Ease.OutCubic);
									break;
								case "Shard2":
									shard.DOLocalMove(new Vector3(63,0,0),0.25f).SetEase(Ease.OutCubic);
									DOTween.ToAlpha(()=>sh.color,x=>sh.color = x,0f,0.25f).SetEase(Ease.OutCubic);
									break;
								case "Shard3":
									shard.DOLocalMove(new Vector3(-15,-55,0),0.25f).SetEase(Ease.OutCubic);
									DOTween.ToAlpha(()=>sh.color,x=>sh.color = x,0f,0.25f).SetEase(Ease.OutCubic);
									break;
								default:
									break;
							}
						}
						// Shards become visible once their tweens are set, moving out from the
						// centre where GemComplete reset them.
						t.Find("Shards").gameObject.SetActive(true);
						
					}
				}
			}
		}
		
	}
	
	protected override void EndGame(){
		if(!gameStarted)return;
		base.EndGame();
		SoundManager.Instance.StartCoroutine(SoundManager.Instance.xFadeMusic(MainController.instance.GetCurrentSceneMusic("GameEnding"),false,-1f));
		List<int> Winners = new List<int>();
		// Each pass takes the highest PlayerTaps not yet placed (ties go to the later slot) and
		// writes 25, 20, 15, 10 into PlayerItems. Example: taps [12,30,30,5] rank slots 2,1,0,3
		// and give items [15,20,25,10].
		for(int i=0;i<4;i++){
			int highscore = 0;
			int highIndex = 0;
			for(int j=0;j<PlayerTaps.Length;j++){
				if(PlayerTaps[j] >= highscore && !Winners.Contains(j)){
					highscore = PlayerTaps[j];
					highIndex = j;
				}
			}
			PlayerItems[highIndex] = 25 - (i*5);
			Winners.Add(highIndex);
		}
		int Winner = 0;
		int highscore_ = 0;
		// Strict > keeps the first maximum; the ranking gives distinct scores, so this is the
		// top-ranked slot.
		for(int i=0;i<PlayerItems.Length;i++){
			if(PlayerItems[i] > highscore_){
				highscore_ = PlayerItems[i];
				Winner = i;
			}
		}
		
		Ending.Find("Tally").localPosition = TallyPosition;
		// The tally slides in from TallyPosition, and PlaceEndIcons runs when it arrives.
		Ending.Find("Tally").DOLocalMoveX(0f,1f).SetEase(Ease.OutQuad).OnComplete(PlaceEndIcons);
		
		float baseDelay = 0.5f;
		float curDelay = 0.5f;
		float AnimDelayEach = 1f;
		// Each slot's bar and counter start at 1 + curDelay + 0.5 s, and curDelay grows 2 s per
		// slot with items: slot 0 starts at 2 s, slot 1 at 4 s.
		for(int i=0;i<PlayerItems.Length;i++){
			tk2dSpriteFromTexture TxtIcon = (Ending.Find("Tally").Find("Tally"+i).Find("Icon") as Transform).GetComponent<tk2dSpriteFromTexture>();
			// Thumbnail is loaded from Resources by PonySlots name, then the sprite is rebuilt at
			// pixelsPerMeter 1.
			TxtIcon.texture = Resources.Load("Images/Ponies/"+PonySlots[i]+"/Thumbnail") as Texture;
			TxtIcon.anchor = tk2dBaseSprite.Anchor.MiddleCenter;
			TxtIcon.spriteCollectionSize.pixelsPerMeter = 1f;
			TxtIcon.ForceBuild();
			
			AnimateEndIcon(i,baseDelay,AnimDelayEach+curDelay);
			
			tk2dTextMesh TxtBubble = (Ending.Find("Tally").Find("Tally"+i).Find("Text") as Transform).GetComponent<tk2dTextMesh>();
			
			if(PlayerItems[i] > 0){
				float Bar_minY = -265f;
				float Bar_maxY = 325;
				float Bar_DiffY = Mathf.Abs(Bar_minY) + Mathf.Abs(Bar_maxY);
				// Bars scale against the winner: 20 of 25 items gives 0.8, so the bar rises from
				// -265 to -265 + 590*0.8 = 207.
				float Progress = (float)PlayerItems[i] / (float)PlayerItems[Winner];
				Ending.Find("Tally").Find("Tally"+i).Find("Bar").localPosition = new Vector3(0,Bar_minY,1);
				Ending.Find("Tally").Find("Tally"+i).Find("Bar").DOLocalMoveY(Bar_minY + (Bar_DiffY*Progress),2f).SetEase(Ease.OutQuad).SetDelay(AnimDelayEach+curDelay+baseDelay);
				TxtBubble.text = "+0";
				int itemCount = 0;
				// itemCount counts up from 0 and is written to the label on each update, in step
				// with the bar.
				DOTween.To(()=>itemCount,x=>itemCount = x,PlayerItems[i],2f).OnUpdate(()=>UpdateText(TxtBubble,itemCount)).SetEase(Ease.OutQuad).SetDelay(AnimDelayEach+curDelay+baseDelay);
				curDelay += 1.5f;
				curDelay += baseDelay;
			}else{
				Ending.Find("Tally").Find("Tally"+i).Find("Bar").localPosition = new Vector3(0,-265f,1);
				TxtBubble.text = "+0";
				curDelay += baseDelay;
			}
			
		}
		
		tk2dSlicedSprite fade = (Ending.Find("Fade") as Transform).GetComponent<tk2dSlicedSprite>();
		fade.color = new Color(0,0,0,0);
		DOTween.ToAlpha(()=>fade.color,x=>fade.color = x,0.75f,0.5f).SetEase(Ease.OutQuad);
		
		Ending.gameObject.SetActive(true);
        
        float TweenFloat = 0;
        // A tween from 0 to 0 acts as a timer: GoToEnding fires 3 s after the last stagger, 11.5 s
        // when all four slots have items.
        DOTween.To(()=> TweenFloat,x=> TweenFloat = x,0,curDelay+3f).OnComplete(()=>GoToEnding(Winner));
		
	}
	
	private void UpdateGem(){
		if(!GemAnimating){
			// Scale grows linearly from 1 to 1.2 over GemChangeTime, then ChangeGem brings it back
			// to 1.
			Gem.localScale = Vector3.one + (((GemChangeTimer/GemChangeTime)*0.2f) * Vector3.one);
			GemChangeTimer += Time.deltaTime;
			if(GemChangeTimer >= GemChangeTime){
				GemChangeTimer = 0f;
				GemChangeTime = 2f;
				ChangeGem();
			}
		}
        
		Vector3[] pos = new Vector3[4];
		
        // Each slot pulls toward its quadrant, 0 (-x,+y), 1 (+x,+y), 2 (-x,-y), 3 (+x,-y), scaled
        // by items/ClicksNeeded; only slot 1 at 10 items targets (0.4*maxX, 0.4*maxY).
        for (int i = 0; i < PlayerItems.Length; i++)
        {
            switch (i)
            {
                case 0:
                    pos[i] = new Vector3(PlayerItems[i] / ClicksNeeded * -maxX, PlayerItems[i] / ClicksNeeded * maxY, 0);
                    break;
                case 1:
                    pos[i] = new Vector3(PlayerItems[i] / ClicksNeeded * maxX, PlayerItems[i] / ClicksNeeded * maxY, 0);
                    break;
                case 2:
                    pos[i] = new Vector3(PlayerItems[i] / ClicksNeeded * -maxX, PlayerItems[i] / ClicksNeeded * -maxY, 0);
                    break;
                case 3:
                    pos[i] = new Vector3(PlayerItems[i] / ClicksNeeded * maxX, PlayerItems[i] / ClicksNeeded * -maxY, 0);
                    break;
            }
			// Reaching ClicksNeeded clamps progress, sends the gem onto that slot's console and
			// starts EndTheGame, whose GameOver flag halts Update.
			if (PlayerItems[i] >= ClicksNeeded){
                PlayerItems[i] = (int)ClicksNeeded;
			    Gem.DOMove(new Vector3(Consoles[i].position.x, Consoles[i].position.y, Gem.position.z), 1).SetEase(Ease.OutCubic);
                StartCoroutine(EndTheGame());
			} 
        }
		
		Vector3 average = new Vector3(0f,0f, Gem.localPosition.z);
		for(int i=0;i<pos.Length;i++){
			average += pos[i];
		}
		// Lerp at deltaTime*5 eases the gem toward the summed target; z is kept from the current
		// position.
		Gem.localPosition = Vector3.Lerp(Gem.localPosition, average, Time.deltaTime*5);
		
	}
	
	private void ChangeGem(){
		GemAnimating = true;
		// GemComplete(false) runs only after the shrink ends, and GemAnimating holds the timer
		// until then.
		Gem.DOScale(Vector3.one,0.25f).SetEase(Ease.OutBounce).OnComplete(()=>GemComplete(false));
		Gem.Find("Gem").DOLocalRotate(new Vector3(0,0,360),0.25f,RotateMode.LocalAxisAdd).SetEase(Ease.OutBounce);
	}
	
	private void GemComplete(bool firstChange=false){
		tk2dSprite GemSprite = (Gem.Find("Gem") as Transform).GetComponent<tk2dSprite>();
		List<string> NewGemOptions = new List<string>();
		NewGemOptions.Add("Gem-Red");
		NewGemOptions.Add("Gem-Blue");
		NewGemOptions.Add("Gem-Yellow");
		// Removing the previous colour forces a different one; on the first call CurrentGem is
		// empty, so all three are possible.
		NewGemOptions.Remove(CurrentGem);
		CurrentGem = NewGemOptions[Random.Range(0,NewGemOptions.Count)];
		GemSprite.SetSprite(CurrentGem);
		
		for(int i=0;i<Consoles.Length;i++){
			Transform console = Consoles[i];
			tk2dUIItem[] ritems = console.GetComponentsInChildren<tk2dUIItem>();
			foreach(tk2dUIItem item in ritems){
				// Unhooking first keeps the += below from subscribing the handler twice across
				// changes.
				item.OnDownUIItem -= HandleGemDown;
				item.collider.enabled = false;
				// Re-shows gems hidden by a break and returns shards to centre at full alpha.
				item.renderer.enabled = true;
				foreach(Transform crack in item.transform.Find("Cracks")){
					crack.gameObject.SetActive(false);
				}
				foreach(Transform shard in item.transform.Find("Shards")){
					DOTween.Kill(shard);
					shard.localPosition = Vector3.zero;
					tk2dSprite shardSprite = shard.GetComponent<tk2dSprite>();
					shardSprite.color = new Color(1,1,1,1);
				}
				item.transform.Find("Shards").gameObject.SetActive(false);
				
				string spriteName = item.GetComponent<tk2dSprite>().GetCurrentSpriteDef().name;
				
				if(spriteName==CurrentGem){
					DOTween.Kill(item.transform);
					// On the call from Start input stays off; StartGame turns it on later.
					if(!firstChange){
						if(!AISlots[i].Enabled){
							item.OnDownUIItem += HandleGemDown;
						}
						item.collider.enabled = true;
				
						// Set to its HomeRot angle, then spun a full turn, so the gem comes to
						// rest at that angle.
						item.transform.localRotation = Quaternion.Euler(0,0,HomeRot(spriteName));
						item.transform.DOLocalRotate(new Vector3(0,0,360),0.25f,RotateMode.LocalAxisAdd).SetEase(Ease.OutBounce);
					}
					switch(spriteName){
						case "Gem-Red":
							item.transform.localPosition = RedStart;
							break;
						case "Gem-Blue":
							item.transform.localPosition = BlueStart;
							break;
						case "Gem-Yellow":
							item.transform.localPosition = YellowStart;
							break;
						default:
							break;
					}
					
					item.transform.DOScale(Vector3.one,0.25f).SetEase(Ease.OutBack);
					// After settling, the current gem pulses between 1 and 1.05 until its tweens
					// are killed here or in DisableConsoles.
					item.transform.DOScale(Vector3.one*1.05f, 0.25f).SetEase(Ease.OutCubic).SetLoops(-1,LoopType.Yoyo).SetDelay(0.25f);
				}else{
					DOTween.Kill(item.transform);
					if(!firstChange){
						if(!AISlots[i].Enabled){
							item.OnDownUIItem += HandleGemDown;
						}
						item.collider.enabled = true;
					}
					switch(spriteName){
						case "Gem-Red":
							item.transform.localPosition = RedStart;
							break;
						case "Gem-Blue":
							item.transform.localPosition = BlueStart;
							break;
						case "Gem-Yellow":
							item.transform.localPosition = YellowStart;
							break;
						default:
							break;
					}
					item.transform.DOScale(Vector3.one,0.25f).SetEase(Ease.OutBack);
				}
				
				
			}
		}
		// Resets every slot, so a broken slot recovers at each colour change.
		for(int i=0;i<GemHealth.Length;i++){
			GemHealth[i] = 3;
		}
		GemAnimating = false;
		if(!firstChange){
			SoundManager.PlaySound("sfx_games_generic_06","Common",true,true,0.0f,Random.Range(0.9f,1.1f),1f,true);
			Gem.Find("Gem").Find("Particle").GetComponent<ParticleSystem>().Play();
		}
	}
	
	private float HomeRot(string gemName){
		//We have to keep the gems rotating in cubes
		switch(gemName){
			case "Gem-Yellow": return 341f;
			case "Gem-Blue": return 16f;
			default: return 0f;
		}
	}
	
	private IEnumerator EndTheGame(){
		// Set before the 1 s wait so Update and Generic_Rope stop at once while the gem glides to
		// the console.
		GameOver = true;
        DisableConsoles();
		
		yield return new WaitForSeconds(1);
		
		EndGame();
	}
	
	protected override void ActionGameAI(int slot, GameAIData data){
		// Example: difficulty 3 gives 0.45, so about 45% of actions tap the current gem and the
		// rest a wrong one, costing gem health.
		float accuracy = data.Difficulty * 0.15f;
		bool hit = Random.value <= accuracy;
		foreach(Transform t in Consoles[slot]){
			string spriteName = t.GetComponent<tk2dSprite>().GetCurrentSpriteDef().name;
			// A hit taps the current gem; a miss taps the first gem that is not current.
			if(spriteName==CurrentGem && hit){
				HandleGemDown(t.GetComponent<tk2dUIItem>());
				break;
			}else if(spriteName!=CurrentGem && !hit){
				HandleGemDown(t.GetComponent<tk2dUIItem>());
				break;
			}
		}
		base.ActionGameAI(slot,data);
	}
	
	/*Update function*/
	protected override void Update () {
		if(!gameStarted){base.Update();return;}
		if(gamePaused){base.Update();return;}
		// After the game ends neither the gem logic nor base.Update runs.
		if(GameOver){return;}
		
		TimeElapsed += Time.deltaTime;
		// Power steps up every 5 s: at 12.3 s the interval is 10, level 2, so each correct tap is
		// worth 3.
		int TimeInterval = ((int)(TimeElapsed/5))*5;
		int PowerLevel = (int)Mathf.Round(TimeInterval / 5);
		SetupPower(1+PowerLevel);
		UpdateGem();
		base.Update();
	}
}
