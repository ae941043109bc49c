using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MainMenuControl : MonoBehaviour {

	// public variables, to be assigned in the editor
	public GameObject levelNameHolder;								// Used to change the load scene name
	public Transform levelSelectButtons; 							// Used when looking for level selection buttons

	// Containers, we set the active logic here
	public GameObject mainMenuContainer;							// Container with base menu buttons
	public GameObject levelSelectContainer;							// HUD level select container
	
	// GUI Labels to update count
	public UILabel starTotalLabel;									// Total count of stars on campaign
	
	public int survivalModeStarUnlockThresh;						// Threshhold to unlock survival mode
	public GameObject survivalLock;									// Lock sprite to set enabled or disabled
	public UILabel survivalLockLabel;								// Lock text label to update count
	public UIButtonMessage survivalButton;							// Used to disable lock from lock sprite
	public AudioClip lockedSound;									// Sound played when lock clicked

	public UnitList unitList;										// Overall unitlist, sourcing units player unlocks
	public BrushPainting brushPaintingAnim;							// Script to remake brush anim screen

	// Allows us to iterate through our worlds and their levels
	public WorldButtonControl worldButtonControl;					// Controller for world selection and world selection button states
	public TopBarControl topBar;									// Top GUI bar for setting statistics
	public GameObject paletteLoadout;

	public float preGameAnimTime;
	public GUIMessageContainer msgContainer;
	public GUIMessageContainer purchaseContainer;

	// Track internals
	private bool lerping;											// Checks if the camera is moving
	private int starCount;											// Total count of stars
	private bool readyToLoad;										// Should we update and ready to load a level
	private int paletteBackScene;									// we should return on pressing back from the palette select screen
	private GameObject nameHolder;									// Holds the scene name when levels are clicked
	private bool showingMessage;
	private string targetSceneIdentifier = string.Empty;
	private string levelIdentifier = string.Empty;
	
	// Set and update stats for the scene
	public void Setup()
	{
		UpdateStarTotals();

		PaletteAndLoadOut output = paletteLoadout.GetComponent<PaletteAndLoadOut>();
		output.SetPlayerStarCount( starCount );

		// Setup the color pallet we want to use to paint!
		SetupStoreAndPalette();
		
		// Update top bar and survival mode
		topBar.starCount.text = starCount.ToString();
		if(starCount < survivalModeStarUnlockThresh)
		{
			survivalLock.SetActive(true);
			survivalLockLabel.text = starCount + "/" + survivalModeStarUnlockThresh;
			survivalButton.collider.enabled = false;
		}
		else
		{
			survivalLock.SetActive(false);
			survivalButton.collider.enabled = true;
		}
	}

	// Use this for initialization
	void Start () 
	{
		Setup();

		int menu = PlayerPrefs.GetInt("BaseMenuScreen");
		if(menu == 0)
		{
			levelSelectContainer.SetActive(false);
			mainMenuContainer.SetActive(true);
		}
		else if(menu == 1)
		{
			// Campaign
			int world = PlayerPrefs.GetInt("BattleBrush_CurrentMenuWorld") - 1;

			levelSelectContainer.SetActive(true);
			mainMenuContainer.SetActive(false);
			
			// Activate the level select
			WorldButtonControl controller = levelSelectContainer.GetComponent<WorldButtonControl>();
			controller.SetCurrentWorldButton(world);
			controller.WorldSelected(world);
		}

		PlayerPrefs.SetInt("BaseMenuScreen", 0);
	}

	private void SetupStoreAndPalette()
	{
		PaletteAndLoadOut output = paletteLoadout.GetComponent<PaletteAndLoadOut>();
		output.SetupUnitGalleryImages();
	}
	
	// resets all player prefs data
	// used for testing...
	private void ResetPlayerPrefsData()
	{
		int worldCount = worldButtonControl.GetWorldCount();
		
		// set default ones
		PlayerPrefs.SetInt("BattleBrushSurvivalModeHighScore", 0);
		PlayerPrefs.SetInt("BattleBrushGUISlot_3_Unlocked", 0);
		PlayerPrefs.SetInt("BattleBrushGUISlot_4_Unlocked", 0);
		PlayerPrefs.SetInt("BattleBrushPlayerCoinTotal", 0);
		PlayerPrefs.SetInt("BattleBrushPlayerBonusStars", 0);
		
		for(int i=0; i < unitList.unitList.Length; i++)
		{
			PlayerPrefs.SetInt("BattleBrushUnit" + i + "Unlocked", 0);
			PlayerPrefs.SetInt("BattleBrushUnit" + i + "NewDisabled", 0);
		}
		
		for(int i=0; i < 5; i++)
		{
			PlayerPrefs.SetInt("Player_0_UnitSlot_" + i + "_UnitId", -1);
		}
		
		for(int i=0; i < worldCount; i++)
		{
			PlayerPrefs.SetInt("BattleBrushCampaignWorld" + (i+1) + "CurrentLevel", 0);
			for(int j=0, iCount = worldButtonControl.worlds.transform.GetChild(i).childCount; j < iCount; j++)
			{
				PlayerPrefs.SetInt("BattleBrushCampaignWorld" + (i+1) + "Level" + (j+1) + "Rating" , 0);
			}
		}
		
		// values plz
		PlayerPrefs.SetInt("Player_0_UnitSlot_" + 0 + "_UnitId", 0);
		PlayerPrefs.SetInt("BattleBrushLifetimeUnitsSlain", 0);
		PlayerPrefs.SetInt("BattleBrushCurrentPlayerLevel", 0);
		PlayerPrefs.SetInt("BattleBrushUnitsKilledUponLevelup", 0);
		PlayerPrefs.SetInt("BattleBrush_Player_PaintLimit", PlayerLevelConstants.playerStartingPaintTotal);
		Setup();
	}
	
	// updates the star total for all worlds
	// AND the player
	private void UpdateStarTotals()
	{
		int worldCount = worldButtonControl.GetWorldCount();
		starCount = 0;
		
		starCount += PlayerPrefs.GetInt("BattleBrushPlayerBonusStars");
		
		for(int i=0; i < worldCount; i++)
		{
			SetupWorld(i, worldButtonControl.GetWorldContainer(i), worldButtonControl.GetWorldSelectionContainer(i));
		}

	}
	
	// Set up world ==> check if its locked
	// updates the stars associated with them
	private void SetupWorld(int world, WorldContainer worldContainer, WorldSelectionContainer worldSelectionContainer)
	{
		// make changes appropriately
		if(starCount >= worldSelectionContainer.starUnlockThreshold)
		{
			// Huzzah! unlock it
			worldSelectionContainer.lockedSprite.SetActive(false);
			worldSelectionContainer.buttonMsg.enabled = true;
			worldSelectionContainer.buttonMsg.functionName = "WorldSelected";
		}
		else
		{
			// Locked
			worldSelectionContainer.lockedSprite.SetActive(true);
			worldSelectionContainer.buttonMsg.functionName = string.Empty;
			worldSelectionContainer.starCountTotalLabel.text = worldSelectionContainer.starUnlockThreshold.ToString();
			return;
		}

		int starsInWorld = SetupLevelSelectButtons(world, worldContainer);
		starCount += starsInWorld;
		worldContainer.starCountTotalLabel.text = starsInWorld + "/" + worldContainer.maxStarsInWorld;
		worldSelectionContainer.starCountTotalLabel.text = starsInWorld + "/" + worldContainer.maxStarsInWorld;
	}
	
	private int SetupLevelSelectButtons(int world, WorldContainer worldContainer)
	{
		int starsInWorld = 0;
		int playerCurrentLevel = PlayerPrefs.GetInt("BattleBrushCampaignWorld" + (world + 1) + "CurrentLevel") + 1;
		int levelCount = levelSelectButtons.childCount;
		for(int i=0; i < levelCount; i++)
		{
			LevelSelectButton button = worldContainer.levelSelectButtons.transform.GetChild(i).gameObject.GetComponent<LevelSelectButton>();
			int starsAchieved = 0;
			bool passed = false;
			bool showText = false;
			if(i+1 < playerCurrentLevel)
			{
				passed = true;
				showText = true;
				starsAchieved = PlayerPrefs.GetInt ("BattleBrushCampaignWorld" + (world + 1) + "Level" + (i+1) + "Rating");
				starsInWorld += starsAchieved;
				button.gameObject.GetComponent<UIButtonMessageArg>().functionName = "SelectLevel";
			}
			else if(i+1 == playerCurrentLevel)
			{
				passed = false;
				showText = true;
				starsAchieved = 0;
				button.gameObject.GetComponent<UIButtonMessageArg>().functionName = "SelectLevel";
			}
			else
			{
				passed = false;
				showText = false;
				starsAchieved = 0;
				button.gameObject.GetComponent<UIButtonMessageArg>().functionName = string.Empty;
			}
			
			button.ShowStars(showText);
			button.SetStarRating(starsAchieved);
			button.ShowText(showText);
			button.SetPassed(passed);
			button.SetText(i+1);
		}
		
		// return how many we found...
		return starsInWorld;
	}

	private void SelectLevel(int level)
	{
		nameHolder = Instantiate(levelNameHolder) as GameObject;
		nameHolder.GetComponent<LoadLevelNameHolder>().SetLevelName ("World_" + (worldButtonControl.GetCurrentWorld() + 1) + "_Level_" + level);
		
		readyToLoad = true;
		paletteBackScene = 0;

		targetSceneIdentifier = "World_" + (worldButtonControl.GetCurrentWorld() + 1);
		levelIdentifier = level.ToString();

		PaletteAndLoadOut output = paletteLoadout.GetComponent<PaletteAndLoadOut>();
		output.SetupUnitGalleryImages();

		bool load = false;
		// check to see if we switch the palette automatically...
		if(worldButtonControl.GetCurrentWorld() == 0 && level >= 1 && level <= 4)
		{
			int playerCurrentLevel = PlayerPrefs.GetInt("BattleBrushCampaignWorld1CurrentLevel") + 1;
			switch(level)
			{
			case 1:
				if(playerCurrentLevel <= 1)
				{
					PlayerPrefs.SetInt ("Player_0_UnitSlot_" + 0 + "_UnitId", 0);
					PlayerPrefs.SetInt ("Player_0_UnitSlot_" + 1 + "_UnitId", -1);
					PlayerPrefs.SetInt ("Player_0_UnitSlot_" + 2 + "_UnitId", -1);
					PlayerPrefs.SetInt ("Player_0_UnitSlot_" + 3 + "_UnitId", -1);
					PlayerPrefs.SetInt ("Player_0_UnitSlot_" + 4 + "_UnitId", -1);
					load = true;
				}
				break;
			case 3:
				if(playerCurrentLevel == 3)
				{
					ShowMessage("Congratulations!", "You can afford the Yellow Ship, Purchase the Yellow ship to continue on to the next level!");
				}
				break;
			}
		}

		// if we are loading a level, set all GUI item in this menu inactive
		if(load)
		{
			StartCoroutine(LoadRequestedLevel());
		}
		else
		{
			OnPaletteClicked();
		}
	}

	// Launch Menu Message Logic...
	public void ShowMessage(string title, string message)
	{
		StartCoroutine(ShowGUIMessage(title, message));
	}

	public void ShowPurchaseMessage(string title, string message, int cost, string purchaseSpriteName, Color unitColor)
	{
		StartCoroutine(ShowGUIPurchase(title, message, cost, purchaseSpriteName, unitColor));
	}

	private IEnumerator ShowGUIPurchase(string title, string message, int cost, string purchaseSpriteName, Color unitColor)
	{
		// if the message is already shown, dont do anything
		if(message == purchaseContainer.messageBody.text && title == purchaseContainer.messageTitle.text)
		{
			yield break;
		}
		
		// check to see if we are already showing a message
		while(showingMessage)
		{
			yield return null;
		}
		// we are not, continue!
		showingMessage = true;
		
		// show the message
		purchaseContainer.gameObject.SetActive(true);
		purchaseContainer.messageTitle.text = title;
		purchaseContainer.messageBody.text = message;
		purchaseContainer.cost.text = cost.ToString();
		purchaseContainer.purchaseSprite.spriteName = purchaseSpriteName;
		purchaseContainer.purchaseSprite.color = unitColor;			
		yield break;
	}

	private IEnumerator ShowGUIMessage(string title, string message)
	{
		// if the message is already shown, dont do anything
		if(message == msgContainer.messageBody.text && title == msgContainer.messageTitle.text)
		{
			yield break;
		}

		// check to see if we are already showing a message
		while(showingMessage)
		{
			yield return null;
		}
		// we are not, continue!
		showingMessage = true;

		// show the message
		msgContainer.gameObject.SetActive(true);
		msgContainer.messageTitle.text = title;
		msgContainer.messageBody.text = message;
		yield break;
	}

	// Used to close all message GUI Objects
	private void CloseMessage()
	{
		if(purchaseContainer.gameObject.activeInHierarchy)
		{
			purchaseContainer.messageTitle.text = string.Empty;
			purchaseContainer.messageBody.text = string.Empty;
			purchaseContainer.gameObject.SetActive(false);
		}

		if(msgContainer.gameObject.activeInHierarchy)
		{
			msgContainer.messageTitle.text = string.Empty;
			msgContainer.messageBody.text = string.Empty;
			msgContainer.gameObject.SetActive(false);
		}

		showingMessage = false;
	}

	private IEnumerator LoadoutTutorial()
	{
		Debug.Log ("Store Tutorial Hit!");
		yield break;
	}

	// Called when the doneButton is pressed on the palette GUI
	private void DoneWithPalette()
	{
		PaletteAndLoadOut output = paletteLoadout.GetComponent<PaletteAndLoadOut>();

		// Only move on if I have 1 unit in my slots atleast
		if( output.GetSelectedUnitCount() > 0 ) 
		{
			if( readyToLoad )
			{
				if( output.EquippedUnitCount() > 0 )
				{
					int playerCurrentLevel = PlayerPrefs.GetInt("BattleBrushCampaignWorld1CurrentLevel") + 1;
					if(levelIdentifier == playerCurrentLevel.ToString() && playerCurrentLevel == 3)
					{
						if(output.IsUnitPurchasedAndEquipped(1) && output.IsPaletteFull())
						{
							StartLevelLoad();
						}
						else
						{
							ShowMessage("Not Prepared", "Equip the Yellow Ship and the Red Fighter to continue!");
						}
					}
					else
					{
						Debug.Log ("Loading level.. " + levelIdentifier);
						StartLevelLoad();
					}
				}
			}
			else
			{
				// My back button
				// if back is to go to the main menu, not the world select GUI
				if( paletteBackScene == 0 )
				{
					OnCampaignClicked();
				}
				else if( paletteBackScene == 1)
				{
					ActivateMainMenu();
				}
			}
		}
	}

	// loads out name holder and kicks off the coroutine for level loading
	private void StartLevelLoad()
	{
		// tell our analytics what we are doing
		
		for( int i = 0; i < 5; i++ )
		{
			int unitId = PlayerPrefs.GetInt("Player_0_UnitSlot_" + i + "_UnitId");
			if( unitId != -1)
			{
				Dictionary<string, string> loggingParams = new Dictionary<string, string>();
				loggingParams.Add ("UnitUsed_" + targetSceneIdentifier, unitList.unitList[unitId].name );
				Analytics.LogEvent ("PurchaseItem", loggingParams, false);
			}
		}
		
		if( targetSceneIdentifier.Contains ("Survival") )
		{
			Analytics.LogEvent("SurvivalMode_Start", null, false);
		}
		else
		{
			Analytics.LogEvent(targetSceneIdentifier + "_Level_" + levelIdentifier + "_Start", null, false);
		}

		// Start level load
		StartCoroutine(LoadRequestedLevel());
	}
	
	// Coroutine to check for level load
	private IEnumerator LoadRequestedLevel()
	{
		// Change to our level?
		if( paletteLoadout.activeInHierarchy )
		{
			PaletteAndLoadOut loadOut = paletteLoadout.GetComponent<PaletteAndLoadOut>();
			
			// Disable all the buttons
			UIButtonMessage[] btnMsgs = GetComponentsInChildren<UIButtonMessage>();
			foreach(UIButtonMessage btn in btnMsgs)
			{
				btn.functionName = string.Empty;
			}
			
			UIButtonMessageArg[] btnMsgArgs = GetComponentsInChildren<UIButtonMessageArg>();
			foreach(UIButtonMessageArg btn in btnMsgArgs)
			{
				btn.functionName = string.Empty;
			}

			loadOut.PlayPreGameAnim(preGameAnimTime);

			yield return new WaitForSeconds(preGameAnimTime);
		}

		Application.LoadLevelAsync("LoadingScene");
	}

	private void ActivateMainMenu()
	{
		readyToLoad = false;
		
		if( nameHolder )
		{
			Destroy (nameHolder);	// Get rid of our name holder
		}

		
		Analytics.LogEvent("MainMenuEnter", null, false);	// we set analytics
		levelSelectContainer.SetActive( false );
		paletteLoadout.SetActive( false );
		mainMenuContainer.SetActive( true );
		brushPaintingAnim.StartAnim();		// run animation
	}

	//////////// Used to control main menu and state ////////////
	// Used when the back button is clicked
	private void OnBackClicked()
	{
		// A back button press takes you to the campaign selection page
		paletteLoadout.SetActive(false);
		levelSelectContainer.SetActive(false);
		mainMenuContainer.SetActive(true);
	}

	// used when going back off palette to correct scene
	private void PaletteBackClicked()
	{
		// if back is to go to the main menu, not the world select GUI
		if( paletteBackScene == 0 )
		{
			OnCampaignClicked();
		}
		else if( paletteBackScene == 1)
		{
			ActivateMainMenu();
		}
		else
		{
			OnCampaignClicked();
		}
		
		// reset back scene
		paletteBackScene = -1;
	}

	// Called when we hit play on survival mode or click through to the palette gui
	private void OnPaletteClicked()
	{
		PaletteAndLoadOut output = paletteLoadout.GetComponent<PaletteAndLoadOut>();
		if(readyToLoad)
		{
			output.doneBtnTxt.text = "PAINT!";
		}
		else
		{
			output.doneBtnTxt.text = "Ok";
		}

		Analytics.LogEvent("Palette/StoreEnter", null, false);
		paletteLoadout.SetActive(true);
		levelSelectContainer.SetActive( false );
		mainMenuContainer.SetActive( false );
		output.SetupUnitGalleryImages();
	}

	// Called when the long campaign button is clicked
	private void OnCampaignClicked()
	{
		readyToLoad = false;
		
		if( nameHolder )
		{
			Destroy (nameHolder);
		}
		
		Analytics.LogEvent("WorldSelectEnter", null, false);
		
		paletteLoadout.SetActive(false);
		levelSelectContainer.SetActive( true );
		mainMenuContainer.SetActive( false );
	}

	private void OnSurvivalClicked()
	{
		paletteBackScene = 1;
		nameHolder = Instantiate(levelNameHolder) as GameObject;
		nameHolder.GetComponent<LoadLevelNameHolder>().SetLevelName ("SurvivorMode");
		
		readyToLoad = true;
		targetSceneIdentifier = "Survival";
		
		OnPaletteClicked();
	}
	
	// temp pass and play impl
	private void OnPassAndPlayClicked()
	{
		nameHolder = Instantiate(levelNameHolder) as GameObject;
		nameHolder.GetComponent<LoadLevelNameHolder>().SetLevelName ("PassnPlay");

		readyToLoad = true;
		OnPaletteClicked();
	}
}
