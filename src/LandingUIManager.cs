/*
 * Drives the party landing screen. Start records the visit, marks the player as able to receive
 * invites, tints the confetti with the host's color and rebuilds the shared interactables list
 * from the active LandingInteraction components under Party. SetupItems picks random unlocked
 * food, drinks and favors for the current season, once per season. Update re-offers the spike_11
 * tutorial after each idle minute.
 */
using UnityEngine;
using System.Collections.Generic;

using Prime31;

public class LandingUIManager : UIManager {
	
	private List<string> FoodPool = new List<string>();
	private List<string> DrinkPool = new List<string>();
	private List<string> FavorPool = new List<string>();
	public ParticleSystem ConfettiPony;
	public GameObject Party;
	protected string HostPony;
	float TimeElapsed;
	bool PlayedTime;
	public bool DidVisit;

	static LandingUIManager _instance;
	public static LandingUIManager instance
	{
		get { return LandingUIManager._instance; }
	}
	
	protected override void Awake()
	{
		_instance = this;

		base.Awake();
	}
	
	protected override void Start()
	{
		DidVisit = true;
		print("Party Season " + MainController.instance.CalendarSeason);
		MainController.instance.CanReceiveInvite = true;
		HostPony = MainController.instance.CurrentPlayers[0];
		SetupItems();
		ConfettiPony.startColor = SaveManager.CharacterColors[HostPony];
		// The list is replaced on every Start, so it only holds this screen's interactables.
		MainController.instance.Interactables = new List<LandingInteraction>();
		foreach (LandingInteraction interact in Party.GetComponentsInChildren<LandingInteraction>())
		{
			MainController.instance.Interactables.Add(interact);
		}
		
		base.Start();
	}
	
	protected virtual void Update()
	{
		CheckIdle();
	}

	/// <summary>
	/// Once 60 seconds pass, the timer resets and the tutorial is offered again unless the pullout
	/// menu is open. If tutorials are disabled, PlayedTime stays true and the check never fires
	/// again.
	/// </summary>
	void CheckIdle()
	{
		TimeElapsed += Time.deltaTime;
		if ( TimeElapsed > 60f && !PlayedTime)
		{
			PlayedTime = true;

			if ( SaveManager.DisableTutorials == false )
			{
				TimeElapsed = 0f;
				PlayedTime = false;

				if ( !PulloutMenu.instance.open )
					TutorialManager.instance.CallTutorial("spike_11", false, true, true);
			}
		}
	}
	
	protected override void Init()
	{
		// The intro voice-over plays only when the tutorial call returns false and the intro has
		// not been seen.
		if (!TutorialManager.instance.CallTutorial("spike_11", true, false, false)) {
			if (!MainController.instance.DidSeeIntro) {
				MainController.instance.DidSeeIntro = true;
				SoundManager.PlayVoiceOver(HostPony.ToLower() + "_01", HostPony, 0, false, false);
			}
		}
		base.Init();
	}
	
	protected override void HandleClick( tk2dUIItem clickedItem )
	{
		switch(clickedItem.name)
		{
			case "PlayButton":
				MainController.instance.FadeOutToScene("Home");
				break;
		}
	}
	
	/// <summary>
	/// Each season's unlock flag limits the pick to one run, and the season's lists are cleared
	/// before refilling. Seasons other than 1 or 2 skip every fill loop.
	/// </summary>
	protected void SetupItems()
	{
		if (MainController.instance.CalendarSeason == 1) {
			if (MainController.instance.DidUnlockItems == true) {
				return;
			}else{
				MainController.instance.DidUnlockItems = true;
			}
		}
		else if (MainController.instance.CalendarSeason == 2) {
			if (MainController.instance.DidUnlockItems_Season2 == true) {
				return;
			}else{
				MainController.instance.DidUnlockItems_Season2 = true;
			}
		}
		
		if(MainController.instance.CalendarSeason == 1)
        {
			SaveManager.FoodItems = new List<string>();
			SaveManager.DrinkItems = new List<string>();
			SaveManager.FavorItems = new List<string>();
		}
        else if(MainController.instance.CalendarSeason == 2)
        {
			SaveManager.FoodItems_Season2 = new List<string>();
			SaveManager.DrinkItems_Season2 = new List<string>();
			SaveManager.FavorItems_Season2 = new List<string>();
		}
		
		// Options pool common items first, then the host's own, keeping only unlocked ones.
		List<string> FoodOptions = new List<string>();
		List<string> DrinksOptions = new List<string>();
		List<string> FavorsOptions = new List<string>();
		
		//PoolFood
		foreach(string food in SaveManager.GetItemManifest("Common", "Food"))
		{
			if(!SaveManager.GetItemUnlocked(food))
			{
				continue;
			}
			
			FoodOptions.Add(food);
		}
		
		//PoolDrinks
		foreach(string drink in SaveManager.GetItemManifest("Common", "Drinks"))
		{
			if(!SaveManager.GetItemUnlocked(drink))
			{
				continue;
			}
			
			DrinksOptions.Add(drink);
		}
		
		//PoolFavors
		foreach(string Favor in SaveManager.GetItemManifest("Common", "Favors"))
		{
			if(!SaveManager.GetItemUnlocked(Favor))
			{
				continue;
			}
			
			FavorsOptions.Add(Favor);
		}
		
		
		//Poolfood
		foreach(string food in SaveManager.GetItemManifest(HostPony, "Food"))
		{
			if(!SaveManager.GetItemUnlocked(food))
			{
				continue;
			}
			
			FoodOptions.Add(food);
		}
		
		//PoolDrinks
		foreach(string drink in SaveManager.GetItemManifest(HostPony, "Drinks"))
		{
			if(!SaveManager.GetItemUnlocked(drink))
			{
				continue;
			}
			
			DrinksOptions.Add(drink);
		}
		
		//PoolFavors
		foreach(string Favor in SaveManager.GetItemManifest(HostPony, "Favors"))
		{
			if(!SaveManager.GetItemUnlocked(Favor))
			{
				continue;
			}
			
			FavorsOptions.Add(Favor);
		}
		
		//Food
		int FoodWorking = 2;
		if (MainController.instance.CalendarSeason == 1) {
			while( SaveManager.FoodItems.Count < FoodWorking)
			{
				int RandomFood = Random.Range(0, FoodOptions.Count);
				SaveManager.FoodItems.Add(FoodOptions[RandomFood]);
				FoodOptions.RemoveAt(RandomFood);
			}
		}
		else if (MainController.instance.CalendarSeason == 2) {
			while( SaveManager.FoodItems_Season2.Count < FoodWorking)
			{
				int RandomFood = Random.Range(0, FoodOptions.Count);
				SaveManager.FoodItems_Season2.Add(FoodOptions[RandomFood]);
				FoodOptions.RemoveAt(RandomFood);
			}
		}
		
		
		
		//Drinks
		int DrinkWorking = 2;
		if (MainController.instance.CalendarSeason == 1) {
			while( SaveManager.DrinkItems.Count < DrinkWorking)
			{
				int RandomDrink = Random.Range(0, DrinksOptions.Count);
				SaveManager.DrinkItems.Add (DrinksOptions[RandomDrink]);
				DrinksOptions.RemoveAt(RandomDrink);
			}
		}
		else if (MainController.instance.CalendarSeason == 2) {
			while( SaveManager.DrinkItems_Season2.Count < DrinkWorking)
			{
				int RandomDrink = Random.Range(0, DrinksOptions.Count);
				SaveManager.DrinkItems_Season2.Add(DrinksOptions[RandomDrink]);
				DrinksOptions.RemoveAt(RandomDrink);
			}
		}
		
		
		//Favor
		int FavorWorking = 4;
		if (MainController.instance.CalendarSeason == 1) {
			while( SaveManager.FavorItems.Count < FavorWorking)
			{
				int RandomFavor = Random.Range(0, FavorsOptions.Count);
				SaveManager.FavorItems.Add (FavorsOptions[RandomFavor]);
				FavorsOptions.RemoveAt(RandomFavor);
			}
		}
		else if (MainController.instance.CalendarSeason == 2) {
			while( SaveManager.FavorItems_Season2.Count < FavorWorking)
			{
				int RandomFavor = Random.Range(0, FavorsOptions.Count);
				SaveManager.FavorItems_Season2.Add (FavorsOptions[RandomFavor]);
				FavorsOptions.RemoveAt(RandomFavor);
			}
		}
	}
}
