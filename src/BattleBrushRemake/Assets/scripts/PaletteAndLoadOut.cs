/*
 * Runs a loadout screen with a scrolling gallery of units and a row of player slots. Tapping an
 * unlocked gallery icon starts the DragUnitBlot coroutine, which drops the unit into an unlocked
 * slot. Tapping a slot clears it or offers it for purchase, and tapping a locked icon selects it
 * for purchase with coins. Slot contents, coins and unlock flags live in PlayerPrefs keys, and the
 * slot queries read those keys directly. SetupUnitGalleryImages must run first to load the coin
 * count and icon states, and it runs again after each purchase. Gallery child i always shows
 * unitList[i], and slot button child i uses key "Player_0_UnitSlot_i_UnitId".
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PaletteAndLoadOut : MonoBehaviour
{
	public UnitList unitList;
	public UISlider slider;
	
	public Transform galleryAnchorStart;
	public Transform galleryAnchorEnd;
	
	public Transform galleryUnitBoxes;
	public Transform playerUnitButtons;
	
	public UnitDescription unitDescription;
	
	public GameObject buyButton;
	/// <summary>
	/// Cost of the current purchase candidate, set by GalleryButtonHit or DeselectUnit and charged
	/// by BuySelected.
	/// </summary>
	private int currentPurchaseCost;
	
	public LayerMask btnMask;
	public Camera camera;
	
	/// <summary>
	/// In-memory coin total, loaded in SetupUnitGalleryImages; CanAffordUnit and BuySelected
	/// compare against this copy.
	/// </summary>
	private int currentCoinCount;
	
	/// <summary>
	/// Gallery index of the locked unit last picked for purchase; after a purchase it is written
	/// into the first open empty slot.
	/// </summary>
	private int currentSelectedUnit;
	
	public UISprite unitDragBlobTop;
	public UISprite unitDragBlobBottom;
	
	public UnitDescription selectedPurchaseCost;
	public UILabel currentCoinTxt;
	
	public UILabel doneBtnTxt;
	
	public UILabel currentStarCountTxt;
	
	public MainMenuControl mainMenuControl;
	
	public AnimatingMenuItem buyAnimation;
	
	/// <summary>
	/// Scroll endpoints captured in Start; OnSliderChange lerps between them.
	/// </summary>
	Vector3 galleryTopPos;
	Vector3 galleryBottomPos;
	
	public GameObject infoGraphic;
	
	Ray ray;
	RaycastHit hit;
	
	/// <summary>
	/// Gallery index of the last tapped unit; a successful drop stores it in the slot, and every
	/// drop resets it to -1.
	/// </summary>
	int currentUnitSelection = -1;
	
	/// <summary>
	/// Used as the parameter key of the purchase analytics event.
	/// </summary>
	private string purchaseObjectName = string.Empty;
	
	/// <summary>
	/// Object that BuySelected unlocks; set to null when a drag starts so a later buy does nothing.
	/// </summary>
	GameObject selectedObj;
	
	/// <summary>
	/// Stops a second DragUnitBlot from starting while one is running.
	/// </summary>
	bool dragging = false;
	
	/// <summary>
	/// Count of filled slots; SetupPlayerUnitButtons recounts it, and drops and clears adjust it.
	/// </summary>
	int unitSelectedCount;
	
	int playerStarCount;
	
	public UISlider playerHPSlider;
	
	public AnimatingMenuItem continueButton;
	

	
	public void SetPlayerStarCount( int c )
	{
		// The star count that AtUnitStarThresh checks comes from the stored player level key.
		playerStarCount = PlayerPrefs.GetInt("BattleBrushCurrentPlayerLevel");
		currentStarCountTxt.text = playerStarCount.ToString();
	}
	
	public int GetSelectedUnitCount()
	{
		return unitSelectedCount;
	}
	
	// Use this for initialization
	void Start ()
	{
		galleryTopPos = galleryAnchorStart.position;
		galleryBottomPos = galleryAnchorEnd.position;
		
		// Bottom anchor is the position OnSliderChange gives for slider value 1.
		galleryUnitBoxes.position = galleryBottomPos;
	}
	
	/// <summary>
	/// Each frame moves the drag blobs to the mouse until the button is released, then raycasts for
	/// an unlocked slot button. A hit stores the unit there, and a miss puts the icon back in the
	/// gallery.
	/// </summary>
	IEnumerator DragUnitBlot( int slotId, Color blotCol )
	{
		if( dragging == true )
		{
			yield break;
		}
		
		dragging = true;
		
		UnitGalleryIcon icon = galleryUnitBoxes.GetChild(slotId).GetComponent<UnitGalleryIcon>();
		// Hiding the gallery icon makes it look picked up; it stays hidden if the drop succeeds.
		icon.unitSprite.gameObject.SetActive(false);
		
		unitDragBlobTop.gameObject.SetActive(true);
		unitDragBlobBottom.gameObject.SetActive(true);
		
		unitDragBlobTop.color = icon.unitColor;
		unitDragBlobBottom.color = icon.unitColor;
		
		while( true )
		{
			
			Vector3 targetPos = camera.ScreenToWorldPoint( Input.mousePosition );
			// Only x and y follow the mouse, and the blob keeps its own depth.
			Vector3 pos = new Vector3( targetPos.x, targetPos.y, unitDragBlobTop.transform.position.z );
			
			unitDragBlobTop.transform.position = pos;
			unitDragBlobBottom.transform.position = pos;
			
			if( Input.GetMouseButtonUp(0) == true )
			{
				ray = camera.ScreenPointToRay( Input.mousePosition );
				// The 100-unit range and btnMask limit hits to slot buttons.
				if( Physics.Raycast( ray, out hit, 100, btnMask ) )
				{
					DragOntoButton btn = hit.transform.gameObject.GetComponent<DragOntoButton>();
					// An active lock sprite marks a locked slot, so the drop falls through to the
					// restore below.
					if( btn && !btn.lockSprite.gameObject.activeInHierarchy )
					{
						btn.unitSprite.gameObject.SetActive(true);
						btn.unitSprite.spriteName = icon.unitSprite.spriteName;
						btn.unitSprite.color = icon.unitSprite.color;
						
						icon.unitSprite.gameObject.SetActive(false);
						
						// Replacing an occupied slot shows the old unit's icon again and leaves
						// the count unchanged. For example, a slot holding unit 3 that receives
						// unit 5 brings icon 3 back. Filling an empty slot adds one.
						if( btn.curUnit != -1 )
						{
							icon = galleryUnitBoxes.GetChild(btn.curUnit).GetComponent<UnitGalleryIcon>();
							icon.unitSprite.gameObject.SetActive(true);
						}
						else
						{
							unitSelectedCount++;
						}
						
						// For example, dropping unit 5 on slot 2 stores 5 under
						// "Player_0_UnitSlot_2_UnitId".
						PlayerPrefs.SetInt("Player_0_UnitSlot_" + btn.btnId + "_UnitId" , currentUnitSelection);
						
						btn.audio.Play();
						
						btn.curUnit = currentUnitSelection;
						
						currentUnitSelection = -1;
						
						if(IsPaletteFull() == true)
						{
							SetContinueButtonAnimating(true);
						}
						else
						{
							SetContinueButtonAnimating(false);
						}
						
						// Leaving here skips the restore below, so the gallery icon stays hidden.
						break;
					}
				}
			
				// Reached when the release misses every slot or lands on a locked one.
				icon.unitSprite.gameObject.SetActive(true);
				currentUnitSelection = -1;
				break;
			}
			
			yield return null;
		}
		
		unitDragBlobTop.gameObject.SetActive(false);
		unitDragBlobBottom.gameObject.SetActive(false);
		
		dragging = false;
		
	}
	
	
	public void PlayPreGameAnim( float animTime )
	{
		audio.Play();
		StartCoroutine( TweenPlayerHp( 0.0f, 1.0f, animTime ) );
	}
	
	
	
	
	/// <summary>
	/// T is the fraction of time elapsed. With time 2 and 0.5 s elapsed, T = 1 - 1.5/2 = 0.25, so
	/// the slider sits a quarter of the way from `from` to `to`. With time 0 the loop never runs,
	/// so no division by zero occurs, and the last line snaps to `to`.
	/// </summary>
	public IEnumerator TweenPlayerHp( float from, float to, float time )
	{
		float tweenStartTime = Time.time;
		while( tweenStartTime + time > Time.time )
		{
			float T = 1.0f - ( ( tweenStartTime + time - Time.time ) / time );
			T = Mathf.Clamp( T, 0.0f, 1.0f );
			playerHPSlider.sliderValue = Mathf.Lerp( from, to, T );
			yield return null;
		}
		
		playerHPSlider.sliderValue = to;
	}
	
	
	/// <summary>
	/// Requires a selection and enough coins. It deducts and saves the coins, tells the selected
	/// object to unlock, and logs the purchase. It places a bought gallery unit in the first open
	/// empty slot, then rebuilds the screen.
	/// </summary>
	void BuySelected()
	{
		if( selectedObj && ( currentCoinCount >= currentPurchaseCost ) )
		{
			currentCoinCount -= currentPurchaseCost;
			PlayerPrefs.SetInt("BattleBrushPlayerCoinTotal", currentCoinCount);
			currentCoinTxt.text = currentCoinCount.ToString("n0");
			selectedObj.SendMessage("SetUnlocked", SendMessageOptions.DontRequireReceiver );
			
			Dictionary<string, string> param = new Dictionary<string, string>();
			param.Add(purchaseObjectName, "1");
			Analytics.LogEvent( "PurchaseItem ", param );
			
			buyButton.SetActive(false);
			
			// Slot purchases also reach this point, but the UnitGalleryIcon check below places
			// only gallery units.
			int emptyID = FindNextEmptySlot();
			
			if( emptyID != -1 )
			{
				if( selectedObj.GetComponent<UnitGalleryIcon>() != null )
				{
					PlayerPrefs.SetInt( "Player_0_UnitSlot_" + emptyID + "_UnitId", currentSelectedUnit );
				}
			}
				
			
			// The rebuild reloads coins from the value just saved and redraws the icon states.
			SetupUnitGalleryImages();
		}
	}
	
	
	/// <summary>
	/// Returns the first slot that is both open and empty, or -1. Slot 0 is always open, slots 1
	/// and 2 open once the World1 Level2 and Level3 ratings are nonzero, and slots 3 and 4 open
	/// when their unlock flags are 1. For example, slot 0 holds 4, Level2 is rated and slot 1 is
	/// -1, so the result is 1.
	/// </summary>
	int FindNextEmptySlot()
	{
		int emptyId = -1;
		
		// A key never written reads as 0, so these checks treat that slot as holding unit 0.
		int slot0 = PlayerPrefs.GetInt( "Player_0_UnitSlot_" + 0 + "_UnitId" );
		int slot1 = PlayerPrefs.GetInt( "Player_0_UnitSlot_" + 1 + "_UnitId" );
		int slot2 = PlayerPrefs.GetInt( "Player_0_UnitSlot_" + 2 + "_UnitId" );
		int slot3 = PlayerPrefs.GetInt( "Player_0_UnitSlot_" + 3 + "_UnitId" );
		int slot4 = PlayerPrefs.GetInt( "Player_0_UnitSlot_" + 4 + "_UnitId" );
		
		if( slot0 == -1 )
		{
			emptyId = 0;
		}
		else if( PlayerPrefs.GetInt( "BattleBrushCampaignWorld1Level2Rating" ) != 0 && slot1 == -1 )
		{
			emptyId = 1;
		}
		else if( PlayerPrefs.GetInt( "BattleBrushCampaignWorld1Level3Rating" ) != 0 &&  slot2 == -1 )
		{
			emptyId = 2;
		}
		else if( PlayerPrefs.GetInt( "BattleBrushGUISlot_3_Unlocked" ) == 1 && slot3 == -1 )
		{
			emptyId = 3;
		}
		else if( PlayerPrefs.GetInt( "BattleBrushGUISlot_4_Unlocked" ) == 1 && slot4 == -1 )
		{
			emptyId = 4;
		}
		
		return emptyId;
	}
	
	
	/// <summary>
	/// A locked slot with a positive cost becomes the purchase candidate and fills the description;
	/// the prompt appears only if coins cover it. A slot holding a valid unit is emptied, its icon
	/// returns to the gallery, and -1 is saved.
	/// </summary>
	void DeselectUnit( int slot )
	{
		if( slot < playerUnitButtons.childCount )
		{
			DragOntoButton playerSlot = playerUnitButtons.GetChild(slot).gameObject.GetComponent<DragOntoButton>();
			
			if( playerSlot )
			{
				UnlockableElement unlockable = playerSlot.GetComponent<UnlockableElement>();
				
				if( playerSlot.lockSprite.gameObject.activeInHierarchy == true && unlockable.unlockCost > 0)
				{
					selectedObj = playerSlot.gameObject;
					
						buyButton.SetActive(true);
										
						unitDescription.unitName.text = unlockable.name;
						unitDescription.unitSprite.color = Color.white;
						unitDescription.unitSprite.spriteName = unlockable.sprite.spriteName;
						unitDescription.unitDescription.text = unlockable.description;
						
						selectedPurchaseCost.unitName.text = unlockable.unlockCost.ToString("n0");
						currentPurchaseCost = unlockable.unlockCost;
						
						purchaseObjectName = unlockable.name;
						
						if( unlockable.unlockCost <= currentCoinCount )
						{
							mainMenuControl.ShowPurchaseMessage("Purchase?", unlockable.description,unlockable.unlockCost, unlockable.sprite.spriteName, Color.white );
						}
				}

				
				// The bounds check also excludes -1, which means empty.
				if( playerSlot.curUnit < unitList.unitList.Length && playerSlot.curUnit >= 0 )
				{
					unitSelectedCount--;
					UnitGalleryIcon icon = galleryUnitBoxes.GetChild(playerSlot.curUnit).GetComponent<UnitGalleryIcon>();
					icon.unitSprite.gameObject.SetActive(true);
					playerSlot.unitSprite.gameObject.SetActive(false);
					playerSlot.curUnit = -1;
					// Saving -1 lets IsPaletteFull and FindNextEmptySlot see the slot as empty.
					PlayerPrefs.SetInt("Player_0_UnitSlot_" + playerSlot.btnId + "_UnitId" , playerSlot.curUnit);
				}
				
				if(IsPaletteFull() == true)
				{
					SetContinueButtonAnimating(true);
				}
				else
				{
					SetContinueButtonAnimating(false);
				}
				
			}
		}
	}
	
	/// <summary>
	/// Shows the unit's description and clears its new badge permanently. An unlocked unit that
	/// meets the star threshold starts a drag. Otherwise the unit becomes the purchase candidate:
	/// with enough stars a buy button appears and a prompt shows if affordable, and without them a
	/// level message shows instead.
	/// </summary>
	void GalleryButtonHit( int btn )
	{
		SetupUnitDescription ( unitList.unitList[btn]);
		currentUnitSelection = btn;
		UnitGalleryIcon icon = galleryUnitBoxes.GetChild(btn).GetComponent<UnitGalleryIcon>();
		
		if( icon.newSymbol.activeInHierarchy &&  PlayerPrefs.GetInt("BattleBrushUnit" + btn + "NewDisabled") == 0 )
		{
			PlayerPrefs.SetInt("BattleBrushUnit" + btn + "NewDisabled", 1);
			icon.newSymbol.SetActive(false);
		}

		if( IsUnitAvailable(btn ) && AtUnitStarThresh(btn) )
		{
			// A hidden icon sprite means the unit already sits in a slot, so no drag starts.
			if( icon.unitSprite.gameObject.activeInHierarchy == true )
			{
				StartCoroutine( DragUnitBlot( btn, unitList.unitList[btn].prefab.GetComponent<Unit>().unitColor ) );
				selectedObj = null;
			}
		
			buyButton.SetActive(false);
		}
		else
		{
			if( AtUnitStarThresh(btn) )
			{
				if( !IsUnitAvailable(btn) && CanAffordUnit(btn) )
				{
					Unit unit = unitList.unitList[btn].prefab.GetComponent<Unit>();
					mainMenuControl.ShowPurchaseMessage( "Purchase?", unit.description, unit.stats.unitUnlockCost, unit.guiSprite.name, unit.colorGUiSprite ? unit.unitColor : Color.white );
				}
				buyButton.SetActive(true);
				
				buyAnimation.SetAnimating( CanAffordUnit(btn) );
			
			}
			else
			{
				mainMenuControl.ShowMessage("Level too Low" ,"You need to levelup to unlock this unit, Play more Battle Brush!");
				buyButton.SetActive(false);
			}
			
			selectedObj = icon.gameObject;
			selectedPurchaseCost.unitName.text = icon.unlockCost.text;
			currentPurchaseCost = unitList.unitList[btn].prefab.GetComponent<Unit>().stats.unitUnlockCost;
			currentSelectedUnit = btn;
		}
	
	}
	
	
	/// <summary>
	/// Tints the sprite only when colorGUiSprite is set, and records the name for purchase
	/// analytics.
	/// </summary>
	void SetupUnitDescription( UnitData data )
	{
		unitDescription.unitName.text = data.name;
		Unit unit = data.prefab.GetComponent<Unit>();
		if( unit.colorGUiSprite == true )
		{
			unitDescription.unitSprite.color = unit.unitColor;
		}
		else
		{
			unitDescription.unitSprite.color = Color.white;
		}
		unitDescription.unitSprite.spriteName = unit.guiSprite.name;
		unitDescription.unitDescription.text = unit.description;
		
		purchaseObjectName = data.name;
	}
	
	
	/// <summary>
	/// Refreshes the store list and starts buying store item index 0.
	/// </summary>
	public void SendIAPPurchase( int value )
	{
		StoreManager.instance.SetupStoreItems();
		StoreItem item = StoreManager.instance.GetStoreItem(0);
		InAppPurchase.instance.StartPurchase( item, null, null, null );
	}
	
	
	public void IAPPurchaseSuccessful()
	{
	}
	
	
	public void IAPPurchaseFail()
	{
	}
	
	/// <summary>
	/// Reloads coins and gives each icon one of three states. Unlocked shows no badges. Purchasable
	/// shows the coin cost, and the box animation loops if affordable. Star-locked shows the lock
	/// and the star threshold. Only the first min(unit count, child count) icons are set.
	/// </summary>
	public void SetupUnitGalleryImages()
	{
		buyButton.SetActive(false);
		
		currentCoinCount = PlayerPrefs.GetInt( "BattleBrushPlayerCoinTotal" );
		currentCoinTxt.text = currentCoinCount.ToString("n0");
		for( int i = 0; i < unitList.unitList.Length ; ++i )
		{
			if( i < galleryUnitBoxes.childCount )
			{
				Unit unit = unitList.unitList[i].prefab.GetComponent<Unit>();
				UnitGalleryIcon icon = galleryUnitBoxes.GetChild(i).GetComponent<UnitGalleryIcon>();
				
				if( icon )
				{
					icon.grayScale.spriteName = unit.guiSprite.name;
					icon.unitSprite.spriteName = unit.guiSprite.name;
					
					icon.unitColor = unit.unitColor;
					if( unit.colorGUiSprite == true )
					{
						icon.unitSprite.color = unit.unitColor;
					}
					else
					{
						icon.unitSprite.color = Color.white;
					}
					icon.unitID = i;
					
					// AtUnitStarThresh below can turn the badge back on for locked units not yet
					// viewed.
					icon.newSymbol.SetActive(false);
					
					if( IsUnitAvailable( i ) )
					{
						icon.costCoin.gameObject.SetActive(false);
						icon.lockIcon.gameObject.SetActive(false);
						icon.unlockCost.gameObject.SetActive(false);
						icon.unitReadyIcon.gameObject.SetActive(false);
						
						icon.unlockStarThresh.gameObject.SetActive(false);
						icon.newSymbol.SetActive(false);
						
						icon.galleryBoxAnimation.wrapMode = WrapMode.Once;
					}
					else if( AtUnitStarThresh(i) )
					{
						string cost = unit.stats.unitUnlockCost.ToString("n0");
						icon.unlockCost.text = cost;
						icon.costCoin.gameObject.SetActive(true);
						icon.lockIcon.gameObject.SetActive(false);
						icon.unlockCost.gameObject.SetActive(true);
						icon.unitReadyIcon.gameObject.SetActive(false);
						icon.unlockStarThresh.gameObject.SetActive(false);
						if( CanAffordUnit(i) )
						{
							icon.galleryBoxAnimation.Play();
							icon.galleryBoxAnimation.wrapMode = WrapMode.Loop;
						}
						else
						{
							icon.galleryBoxAnimation.Stop();
							icon.galleryBoxAnimation.wrapMode = WrapMode.Once;
						}
					}
					else
					{
						// The cost label is reused to show the star threshold.
						string cost = unit.stats.unitStarAvailabilityThresh.ToString("n0");
						icon.unlockCost.text = cost;
						icon.costCoin.gameObject.SetActive(false);
						icon.lockIcon.gameObject.SetActive(true);
						icon.unlockCost.gameObject.SetActive(true);
						icon.unitReadyIcon.gameObject.SetActive(false);
						icon.unlockStarThresh.gameObject.SetActive(true);
						
						icon.galleryBoxAnimation.Stop();
						icon.galleryBoxAnimation.wrapMode = WrapMode.Once;
					}
					
					
				}
			}
			
		}
		
		for( int j = 0; j < playerUnitButtons.childCount; ++j )
		{
			playerUnitButtons.GetChild(j).gameObject.GetComponent<UnlockableElement>().Setup();
		}
		
		// Must follow the icon setup, because slots copy their sprite and color from gallery
		// icons.
		SetupPlayerUnitButtons();
		
		
		// Needs at least one unit in the list.
		SetupUnitDescription( unitList.unitList[0] );
		
	}
	
	
	/// <summary>
	/// An equal cost counts as affordable; the check uses the in-memory coin count.
	/// </summary>
	bool CanAffordUnit( int id )
	{
		bool afford = false;
		
		Unit unit = unitList.unitList[id].prefab.GetComponent<Unit>();
		if( unit.stats.unitUnlockCost <= currentCoinCount )
		{
			afford = true;
		}
		
		return afford;
	}
	
	/// <summary>
	/// Stored unit ids index gallery children directly. Slots holding -1 are skipped, and
	/// unitSelectedCount restarts from zero.
	/// </summary>
	void SetupPlayerUnitButtons()
	{
		unitSelectedCount = 0;
		for( int i = 0; i < playerUnitButtons.childCount; ++i )
		{
			int playerUnitSelection = PlayerPrefs.GetInt( "Player_0_UnitSlot_" + i + "_UnitId" );
			if( playerUnitSelection != -1 )
			{
				DragOntoButton btn = playerUnitButtons.GetChild(i).gameObject.GetComponent<DragOntoButton>();
				UnitGalleryIcon icon = galleryUnitBoxes.GetChild( playerUnitSelection ).GetComponent<UnitGalleryIcon>();
				btn.curUnit = playerUnitSelection;
				btn.unitSprite.gameObject.SetActive(true);
				btn.unitSprite.color = icon.unitSprite.color;
				btn.unitSprite.spriteName = icon.unitSprite.spriteName;
								
				icon.unitSprite.gameObject.SetActive(false);
				unitSelectedCount++;
				
				
			}
		}
		
		if(IsPaletteFull() == true)
		{
			SetContinueButtonAnimating(true);
		}
		else
		{
			SetContinueButtonAnimating(false);
		}
		
	}
	
	
	void SetContinueButtonAnimating( bool animating )
	{
		Debug.Log( "Continue Button Animating: " + animating );
		continueButton.SetAnimating( animating );
	}
	
	
	/// <summary>
	/// Adds to the stored bonus stars, then has the main menu refresh.
	/// </summary>
	void AddFreeStars( int count )
	{
		PlayerPrefs.SetInt( "BattleBrushPlayerBonusStars",  PlayerPrefs.GetInt("BattleBrushPlayerBonusStars") + count );
		mainMenuControl.Setup();
	}
	
	
	/// <summary>
	/// Reloads the saved total before adding 10000, so the stored value is the base.
	/// </summary>
	void AddFreeGold()
	{
		currentCoinCount = PlayerPrefs.GetInt( "BattleBrushPlayerCoinTotal" );
		currentCoinCount += 10000;
		currentCoinTxt.text = currentCoinCount.ToString("n0");
		PlayerPrefs.SetInt( "BattleBrushPlayerCoinTotal", currentCoinCount );
	}
	
	
	/// <summary>
	/// Also shows the new badge for any unit other than 0 that has not been viewed. For example, 12
	/// stars against a threshold of 10 returns true.
	/// </summary>
	bool AtUnitStarThresh( int id )
	{
		UnitData unitData = unitList.unitList[id];
		bool atThresh = false;
		Unit unit = unitData.prefab.GetComponent<Unit>();
		if( playerStarCount >= unit.stats.unitStarAvailabilityThresh )
		{
			if( PlayerPrefs.GetInt("BattleBrushUnit" + id + "NewDisabled") == 0 && id != 0 )
			{
				UnitGalleryIcon icon = galleryUnitBoxes.GetChild( id ).GetComponent<UnitGalleryIcon>();
				icon.newSymbol.SetActive(true);
			}
			atThresh = true;
		}
		return atThresh;
	}
	
	/// <summary>
	/// Uses the same slot gating as FindNextEmptySlot and ignores locked slots. Returns false if
	/// any open slot holds -1. For example, only slot 0 open and holding unit 2 gives true.
	/// </summary>
	public bool IsPaletteFull()
	{
		bool full = true;
		
		int slot0 = PlayerPrefs.GetInt( "Player_0_UnitSlot_" + 0 + "_UnitId" );
		int slot1 = PlayerPrefs.GetInt( "Player_0_UnitSlot_" + 1 + "_UnitId" );
		int slot2 = PlayerPrefs.GetInt( "Player_0_UnitSlot_" + 2 + "_UnitId" );
		int slot3 = PlayerPrefs.GetInt( "Player_0_UnitSlot_" + 3 + "_UnitId" );
		int slot4 = PlayerPrefs.GetInt( "Player_0_UnitSlot_" + 4 + "_UnitId" );
		
		if( slot0 == -1 )
		{
			full = false;
		}

		if(PlayerPrefs.GetInt( "BattleBrushCampaignWorld1Level2Rating" ) != 0 && slot1 == -1 )
		{
			full = false;
		}

		if( PlayerPrefs.GetInt( "BattleBrushCampaignWorld1Level3Rating" ) != 0 && slot2 == -1 )
		{
			full = false;
		}
		
		if( PlayerPrefs.GetInt( "BattleBrushGUISlot_3_Unlocked" ) == 1 && slot3 == -1 )
		{
			full = false;
		}
		
		if( PlayerPrefs.GetInt( "BattleBrushGUISlot_4_Unlocked" ) == 1 && slot4 == -1 )
		{
			full = false;
		}

		return full;
	}
	
	/// <summary>
	/// Counts open slots whose value is not -1, using the same gating as IsPaletteFull.
	/// </summary>
	public int EquippedUnitCount()
	{
		int count = 0;
		
		int slot0 = PlayerPrefs.GetInt( "Player_0_UnitSlot_" + 0 + "_UnitId" );
		int slot1 = PlayerPrefs.GetInt( "Player_0_UnitSlot_" + 1 + "_UnitId" );
		int slot2 = PlayerPrefs.GetInt( "Player_0_UnitSlot_" + 2 + "_UnitId" );
		int slot3 = PlayerPrefs.GetInt( "Player_0_UnitSlot_" + 3 + "_UnitId" );
		int slot4 = PlayerPrefs.GetInt( "Player_0_UnitSlot_" + 4 + "_UnitId" );
		
		if( slot0 != -1 )
		{
			count++;
		}

		if(PlayerPrefs.GetInt( "BattleBrushCampaignWorld1Level2Rating" ) != 0 && slot1 != -1 )
		{
			count++;
		}

		if( PlayerPrefs.GetInt( "BattleBrushCampaignWorld1Level3Rating" ) != 0 && slot2 != -1 )
		{
			count++;
		}
		
		if( PlayerPrefs.GetInt( "BattleBrushGUISlot_3_Unlocked" ) == 1 && slot3 != -1 )
		{
			count++;
		}
		
		if( PlayerPrefs.GetInt( "BattleBrushGUISlot_4_Unlocked" ) == 1 && slot4 != -1 )
		{
			count++;
		}
		
		return count;
	}
	
	
	/// <summary>
	/// Scans all five slot keys whether or not the slot is open.
	/// </summary>
	public bool IsUnitEquipped( int unit )
	{
		bool equipped = false;
		
		for( int i = 0; i < 5; ++i )
		{
			if( PlayerPrefs.GetInt( "Player_0_UnitSlot_" + i + "_UnitId" ) == unit )
			{
				equipped = true;
				break;
			}	
		}
		
		return equipped;
	}

	public bool IsUnitPurchasedAndEquipped( int unit )
	{
		bool equipped = IsUnitEquipped( unit );
		
		bool purchased = IsUnitAvailable(unit);
		
		return purchased && equipped;
	}
	
	/// <summary>
	/// A unit counts as unlocked when it costs nothing or its stored unlock flag is nonzero.
	/// </summary>
	bool IsUnitAvailable(int id)
	{
		UnitData unitData = unitList.unitList[id];
		
		bool available = false;
		
		Unit unit = unitData.prefab.GetComponent<Unit>();
		if( unit.stats.unitUnlockCost == 0 )
		{
			available = true;
		}
		
		if( PlayerPrefs.GetInt("BattleBrushUnit" + id + "Unlocked") != 0 )
		{
			available = true;
		}
		
		return available;
	}
	
	void ToggleInfoGraphic()
	{
		infoGraphic.SetActive(!infoGraphic.activeInHierarchy);
	}
	
	/// <summary>
	/// t = 0 puts the gallery at the top anchor, and t = 1 at the bottom.
	/// </summary>
	void OnSliderChange()
	{
		float t = slider.sliderValue;
		galleryUnitBoxes.position = Vector3.Lerp( galleryTopPos, galleryBottomPos, t );
	}
	
}
