/*
 * Drives the player's in-game HUD. Start gathers sibling components, caches each unit type's
 * color, builds screen-space rects from the current resolution, and fills the unit buttons from
 * the current player's unit slots. Each OnGUI pass refreshes the paint and HP bars, sets the
 * done-painting label from the game state, draws the incoming-attack countdown, shows the brush
 * paint only when the player can afford it, and draws the drawing-area prompt. Messages are queued
 * through a coroutine that waits for any shown message to clear. Unit button callbacks turn a slot
 * into a unit type id and push the color and selection to the draw, spawn and brush components.
 */
using UnityEngine;
using System.Collections;

public class PlayerGUI : MonoBehaviour {
	public GUIStyle playerHPStyle;
	public Texture2D brushTexture, palletTexture;
	public AudioClip guiPressSound;
	public AudioSource guiAudio;
	
	private DrawController drawControl;
	private SpawnController spawnControl;
	private PlayerDataManager playerData;
	private GameManager gameMan;
	private ItemManager itemMan;
	private BrushControl brushSprite;
	/// <summary>
	/// Indexed by unit type id, the same index as spawnControl.unitData, not by button slot.
	/// </summary>
	private Color[] storedColors;
	private bool showCursor;
	/// <summary>
	/// GUI-space rects with y measured from the top, computed once in Start, so they keep the
	/// screen size Start saw.
	/// </summary>
	private Rect utilButtonRect, palletRect, userCurrencyRect, userHPRect, userHPLabelRect, enemyHPRect, enemyHPLabelRect, 
	enemyCurrencyRect, resetButtonRect, fightRect, flipForInitialPlayerRect, messageBoxRect, messageBoxCloseBtnRect,
	upperGUIBckRect, lowerGUIBckRect, incomingAttackBannerRect, drawingArea, switchGUIRect, useItemRect, itemInfoRect,
	unitInfoRect;
	public float testButtonHeight = 35.0f;
	public float testButtonWidth = 55.0f;
	public float brushBaseSize = 100.0f;
	public float palletSize = 256.0f;
	public GUIStyle msgTextStyle;
	public float labelHeight = 0.015f, labelIndent = 0.14f;
	public int userInterfaceCols = 3, userInterfaceRows = 4;
	public GameObject msgDialogueBox;
	private float curBrushSize = 1.0f;
	private string messageText = "None";
	public bool showingUnits = true;
	private bool showingMessage, canCloseMessage, hidePlayerStats, displayIncomingAttack, displayDrawingArea;
	private float incomingAttackBannerSetTime, incomingAttackBannerTimeout;
	public GUIProgressBar playerHP, enemyHP, playerPaint;
	public GUIUnitButton[] unitButtons;
	public GUIUnitButton donePaintingButton;
	private bool showDonePaintingButton = true;
	private bool showPaintBar = false;
	private bool shakingPaintBar = false;
	public GameObject upperGUIBar;
	public void SetShowUpperGUIBar(bool show){ upperGUIBar.SetActive(show); }
	public void SetShowPaintLeftBar(bool show){ showPaintBar = show; }
	public void SetShowDonePaintingButton(bool show){ showDonePaintingButton = show; }
	public void SetDisplayDrawingArea(bool show){ displayDrawingArea = show; }
	public void SetDrawingArea(Rect drawArea){ drawingArea = drawArea; }
	public void SetHidePlayerStats(bool hide){ hidePlayerStats = hide; }
	public bool GetDisplayingMessage() { return(showingMessage); }
	public string GetMessageText() { return( messageText ); }
	/// <summary>
	/// Acts only while a message is up: it hides the box on pause and shows it again on unpause.
	/// </summary>
	public void SetPaused( bool paused ) { 	if(showingMessage)		msgDialogueBox.SetActive(!paused);}
	/// <summary>
	/// OnGUI counts down from this start time plus the timeout.
	/// </summary>
	public void DisplayIncomingAttackBanner(bool show, float time) { incomingAttackBannerSetTime = Time.time; incomingAttackBannerTimeout = time; displayIncomingAttack = show; }
	void Start () {		
		drawControl = this.gameObject.GetComponent<DrawController>();
		spawnControl = this.gameObject.GetComponent<SpawnController>();
		playerData = this.gameObject.GetComponent<PlayerDataManager>();
		gameMan = this.gameObject.GetComponent<GameManager>();
		itemMan = this.gameObject.GetComponent<ItemManager>();
		brushSprite = this.gameObject.GetComponent<BrushControl>();
		curBrushSize = this.brushBaseSize;
		
		// Get starting colors
		this.storedColors = new Color[ spawnControl.unitData.Length ];
		for( int i = 0; i < storedColors.Length; ++i )
			storedColors[i] = spawnControl.unitData[i].prefab.GetComponent<Unit>().unitColor;
		this.brushSprite.SetColor( storedColors[0] );
		
		
		
		//rects to save gui elements from running into each other
		lowerGUIBckRect = new Rect( 0.0f, Screen.height - testButtonHeight*2, Screen.width, testButtonHeight*2 );
		upperGUIBckRect = new Rect( 0.0f, 0, Screen.width, 50.0f);
		
		resetButtonRect = new Rect( Screen.width-100, Screen.height - testButtonHeight, 100, testButtonHeight );
		//pallet rect for the arc
		utilButtonRect = new Rect(Screen.width/2 - ( testButtonWidth*7-testButtonWidth*4 ), Screen.height - testButtonHeight, testButtonHeight, testButtonHeight );
		
		// Twice palletSize wide and centred, with only its top half on screen: 256 gives y =
		// height - 128.
		palletRect = new Rect((Screen.width/2-(palletSize)), Screen.height-(palletSize/2.0f), palletSize*2.0f, palletSize);
		userCurrencyRect = new Rect( Screen.width - 140, lowerGUIBckRect.y-25, 140, 25);
		userHPRect = new Rect(Screen.width/2 - 100, lowerGUIBckRect.y-30, 200, 30);
		userHPLabelRect = new Rect(Screen.width/2  - 100 -85, lowerGUIBckRect.y-25, 85, 25);
		enemyHPRect = new Rect(Screen.width/2 - ((175.0f)/2), 14.0f, 175, 28);
		enemyHPLabelRect = new Rect(Screen.width/2  - ((175.0f)/2) - 75, 12.5f, 75, 25);
		fightRect = new Rect(Screen.width - 100, 0, 100, upperGUIBckRect.height );
		
		flipForInitialPlayerRect = new Rect(Screen.width/2 - 200*0.5f,Screen.height/2 - 200*0.5f, 200, 200 );
		switchGUIRect = new Rect(Screen.width-100, (Screen.height-lowerGUIBckRect.height-userCurrencyRect.height)-50, 100, 50);
		
		useItemRect = new Rect(1.1f, Screen.height - 59.6f, 105.08f, 29.8f);
		itemInfoRect = new Rect(1.1f, Screen.height - 29.8f, 105.08f, 29.8f);
		
		// Copies itemInfoRect's width but takes the lower band's position and height.
		unitInfoRect = itemInfoRect;
		unitInfoRect.x = lowerGUIBckRect.x;
		unitInfoRect.width = itemInfoRect.width;
		unitInfoRect.height = lowerGUIBckRect.height;
		unitInfoRect.y = lowerGUIBckRect.y;
		
		float mWidth = 500;
		float mHeight = 250;
		messageBoxRect = new Rect(Screen.width/2 - mWidth/2, Screen.height/2 - mHeight/2, mWidth, mHeight );
		// The close button is a quarter of the box size: 125 by 62.5, with its top 41.7 px below
		// the screen centre.
		mHeight = mHeight*0.25f;
		mWidth = mWidth*.25f;
		messageBoxCloseBtnRect = new Rect(Screen.width/2 - mWidth/2, Screen.height/2 + mHeight/1.5f, mWidth, mHeight);
		
		incomingAttackBannerRect = new Rect(Screen.width/2 - Screen.width * 0.25f, enemyHPRect.y, Screen.width * 0.5f, 30.0f);

		// Runs from the last slot to the first, and each unlocked slot re-selects itself, so the
		// lowest unlocked slot ends up holding the selection circle, the saved current unit and
		// the paint color.
		for(int i = unitButtons.Length-1; i >= 0; i--){
			// A slot is unlocked when it falls inside the player's units array and holds a type id
			// other than -1.
			if(i < playerData.playerData[playerData.currentPlayer].units.Length && playerData.playerData[playerData.currentPlayer].units[i] != -1 ){  
				int unitIdFromPlayerArray = playerData.playerData[playerData.currentPlayer].units[i];
				UISprite unit = unitButtons[i].unitSprite.GetComponent<UISprite>();
				Unit unitButtonData = spawnControl.unitData[unitIdFromPlayerArray].prefab.GetComponent<Unit>();
				// colorGUiSprite decides whether the button sprite takes the unit's color or stays
				// white.
				if(unitButtonData.colorGUiSprite)
					unit.color = storedColors[unitIdFromPlayerArray];
				else unit.color = Color.white;
				unit.spriteName = unitButtonData.guiSprite.name;
				unitButtons[i].label.text = unitButtonData.stats.unitPaintCost.ToString();
				unitButtons[i].buttonMsg.enabled = true;
				
				SetSelectionCircleActive(i);
				// Reads player 0's saved id for this slot whatever currentPlayer is;
				// PlayerPrefs.GetInt gives 0 when the key is absent.
				int savedUnitId = PlayerPrefs.GetInt("Player_0_UnitSlot_" + i + "_UnitId");
				spawnControl.SetCurrentUnit( savedUnitId );
				playerPaint.SetColor(storedColors[unitIdFromPlayerArray]);
				drawControl.curColor = savedUnitId;
				
			}else{
				unitButtons[i].label.text = "Locked";
				unitButtons[i].unitSprite.SetActive(false);
				unitButtons[i].buttonMsg.enabled = false;
				if(unitButtons[i].lockSprite)
					unitButtons[i].lockSprite.SetActive(true);
			}
			
		}

		
	}
	
	/// <summary>
	/// Flips a bottom-origin screen y into GUI y. With height 480, a band top of 410 and a bar
	/// bottom of 50, input y 100 becomes 380, which lies between them, so the result is true.
	/// </summary>
	public bool PosOffGUI( Vector3 pos ) {
		pos.y = Screen.height - pos.y;
		return( pos.y < lowerGUIBckRect.y && pos.y > upperGUIBckRect.yMax );
	}
	/// <summary>
	/// Uses the same y flip, then tests against the rect given to SetDrawingArea.
	/// </summary>
	public bool PosInDrawingArea( Vector3 pos )
	{
		pos.y = Screen.height - pos.y;
		return( drawingArea.Contains( new Vector2( pos.x, pos.y ) ) );
	}
	public void SetCursor( bool onOff ) { showCursor = onOff; }
	/// <summary>
	/// Returns at once; the coroutine shows the message once any earlier one has cleared.
	/// </summary>
	public void DisplayMessage( string message, float upTime = 0.0f, bool canClickAway = true ) {
		StartCoroutine( ShowMessage( message, upTime, canClickAway ) );
	}
	
	IEnumerator ShowMessage( string message, float upTime, bool canClickAway ) {
		
		while( showingMessage )
			yield return(null);
		
		canCloseMessage = canClickAway;
		showingMessage = true;
		messageText = message;
		msgDialogueBox.SetActive( true);
	 	GUIMessageBox msg = msgDialogueBox.GetComponent( typeof( GUIMessageBox ) ) as GUIMessageBox;
		msg.SetMessage( message );
		msg.ShowContinueButton( canClickAway );
		
		// An upTime of 0 keeps the box up until DisableMessageBox clears showingMessage; any other
		// value closes it after that many seconds.
		if( upTime != 0 )
			yield return( new WaitForSeconds( upTime ) );
		else {
			while( showingMessage )
				yield return( null );
		}
		// The text check keeps a timed message from closing a newer message with different text
		// that replaced it.
		if( showingMessage && messageText == message ) {			
			msgDialogueBox.SetActive( false );
			showingMessage = false;
		}
	}
	

	/// <summary>
	/// Immediate-mode button: a click plays the GUI sound and ends painting through GameManager.
	/// </summary>
	void ShowDonePaintingButton(string phaseLabel){
		if(GUI.Button(fightRect, phaseLabel)){
			guiAudio.Play();
			gameMan.DonePainting();
		}		
	}

	void DisplayFocusedPlayerHP() {
		int hp = playerData.playerData[playerData.currentPlayer].currentHP;
		int max = playerData.playerData[playerData.currentPlayer].totalHP;
		playerHP.SetMinLabelVal( hp );
		// The bar takes the fraction of HP left: 30 of 120 gives 0.25.
		playerHP.UpdateDisplay( (float)hp/max );
	}

	void DisplayOpponentHP() {
		int hp, max, player;
		// The opponent is the other of two entries: player 0 maps to 1, and any other index maps
		// to 0.
		if( playerData.currentPlayer == 0 )
			player = 1;
		else player = 0;
		hp = playerData.playerData[player].currentHP;
		max = playerData.playerData[player].totalHP;
		enemyHP.SetMinLabelVal( hp );
		enemyHP.UpdateDisplay( (float)hp/max );
	}
	
	/// <summary>
	/// The flag stops the shake from restarting while it plays; the coroutine clears it after the
	/// clip's length.
	/// </summary>
	public void ShakePaintBar() { if( !shakingPaintBar ) { StartCoroutine( StartPaintBarShake( ) ); } }

	IEnumerator StartPaintBarShake( ) { shakingPaintBar = true; playerPaint.anim.Play ( ); playerPaint.label.color = Color.yellow;
										yield return( new WaitForSeconds ( playerPaint.anim.clip.length ) ); playerPaint.label.color = Color.white; shakingPaintBar = false; yield break; }

	void OnGUI() {
		// Hidden stats skip the bar updates and leave the done-painting button as it was.
		if( !hidePlayerStats ) {
			int playerCurrency, playerMax; 

			playerCurrency = playerData.playerData[playerData.currentPlayer].currency;
			playerMax = playerData.playerData[playerData.currentPlayer].maxCurrency;
			playerPaint.UpdateDisplay((float)playerCurrency/playerMax);
			playerPaint.SetMinLabelVal(playerCurrency);
			playerPaint.SetMaxLabelVal(playerMax);
			//show player and enemy hp
			if( gameMan.GetState() != GameStateController.GameState.Defense && gameMan.GetState() != GameStateController.GameState.Combat) {
				enemyHP.gameObject.SetActive(true);
				DisplayOpponentHP();
			} else {
				enemyHP.gameObject.SetActive(false);
			}
			DisplayFocusedPlayerHP();
			if(showDonePaintingButton){ 
				donePaintingButton.gameObject.SetActive(true);
				// The label changes only in Attack or Defense; other states keep the last text.
				if(gameMan.GetState() == GameStateController.GameState.Attack)
					donePaintingButton.label.text = "Attack";
				else if( gameMan.GetState() == GameStateController.GameState.Defense )
					donePaintingButton.label.text = "Defend";
			}
			else
				donePaintingButton.gameObject.SetActive(false);
		}
		if( displayIncomingAttack ) {
			// Seconds left = set time + timeout - now, shown to two decimals: set at 10.0 with a 5
			// s timeout, at time 12.5 it shows 2.50s.
			string incomingText = string.Format( "Incoming Attack! : {0:F2}s", incomingAttackBannerSetTime + incomingAttackBannerTimeout - Time.time );
			// The same empty button is drawn twice as a backdrop behind the label.
			GUI.Button( incomingAttackBannerRect, " " );
			GUI.Button( incomingAttackBannerRect, " " );
			GUI.color = Color.red;
			GUI.Label( incomingAttackBannerRect, incomingText, msgTextStyle );
			// Restoring the tint stops later GUI calls from drawing red.
			GUI.color = Color.white;
		}
		// The brush shows paint, in the current unit's color, only while currency covers that
		// unit's paint cost.
		if( showCursor ) {
			int currency = playerData.playerData[playerData.currentPlayer].currency;
			if(currency >= spawnControl.unitData[spawnControl.currentUnit].prefab.GetComponent<Unit>().stats.unitPaintCost){
				brushSprite.SetColor( storedColors[ spawnControl.currentUnit ] );
				brushSprite.HidePaint (false);
			}else{
				brushSprite.HidePaint (true);
			}
		}
		
		// Runs whether or not stats are hidden: the paint label turns red when the current unit
		// can't be afforded.
		int currentCurrency =  playerData.playerData[playerData.currentPlayer].currency;
		if(currentCurrency < spawnControl.unitData[spawnControl.currentUnit].prefab.GetComponent<Unit>().stats.unitPaintCost){
			playerPaint.label.color = Color.red;
		}else{ 
			playerPaint.label.color = Color.white;
		}
		

		if(displayDrawingArea){
			GUI.color = Color.cyan;
				// RepeatButton returns true while the area is held, so touching it hides the
				// prompt.
				if(GUI.RepeatButton(drawingArea, string.Empty )){
				displayDrawingArea = false;
			}
			GUI.Label(drawingArea, "Tap here to Paint!\n\n(If you have enough Paint)", msgTextStyle);
			GUI.color = Color.white;
		}		
	}	
	/// <summary>
	/// Takes a unit type id, not a slot index.
	/// </summary>
	void SetUnitActive( int unit ) {
		brushSprite.SetColor( storedColors[ unit ] );
		drawControl.SetBrushColor( unit );
		this.spawnControl.SetCurrentUnit( unit );
		playerPaint.SetColor(storedColors[ unit ]);
	}
	
	void SetSelectionCircleActive(int unit){
		for( int i = 0; i < unitButtons.Length; ++i )
			unitButtons[i].unitSelectionCircle.SetActive(false);
		unitButtons[unit].unitSelectionCircle.SetActive(true);

	}
	/// <summary>
	/// The paint color set here from the slot index is replaced by SetUnitActive's color for the
	/// type id.
	/// </summary>
	void ActivateUnit(int unit){
		int unitIdFromPlayerArray = playerData.playerData[playerData.currentPlayer].units[unit];
		SetSelectionCircleActive(unit);
		playerPaint.SetColor(storedColors[unit]);
		SetUnitActive( unitIdFromPlayerArray );
	}
	
	/// <summary>
	/// One fixed entry point per slot, 0 to 4, for the button messages.
	/// </summary>
	public void GUIUnitButton0() { ActivateUnit ( 0 ); }
	public void GUIUnitButton1() { ActivateUnit ( 1 ); }
	public void GUIUnitButton2() { ActivateUnit ( 2 ); }
	public void GUIUnitButton3() { ActivateUnit ( 3 ); }
	public void GUIUnitButton4() { ActivateUnit ( 4 ); }

	public void ResetGame() { guiAudio.Play(); gameMan.LoadLevel( "MainMenu" ); }
	/// <summary>
	/// Clearing showingMessage also releases ShowMessage coroutines that are waiting or holding.
	/// </summary>
	public void DisableMessageBox() { msgDialogueBox.SetActive( false ); showingMessage = false;}
}
