/*
 * Builds each battle scene in code. Level and Survival set up the solo-vs-AI data and the AI
 * spawner's formations, and PassAndPlay fills in the two-player mode's sounds and timings. Each of
 * the three entry points first constructs a Battle. Its constructor lays out the ground, the two
 * base triggers, the top-down camera carrying every controller, both players' data and the NGUI
 * widgets, and it links the controllers to one another through their fields. The mode data objects
 * are handed to the GameManager inside that constructor; the entry points fill them in afterwards
 * through the Battle's fields.
 */
using UnityEngine;

// The battle scenes (World_W_Level_L, SurvivorMode, PassnPlay), built in code as the editor would hold them.
// The field runs along z: player 0's base at -z (bottom of the screen), player 1's (the AI's) at +z. The MainCamera
// looks straight down on it and carries the game's controllers; the NGUI widgets hang under "GUI", away from the
// field. Every clickable object has its own name (the README lists them).
public static class BattleScenes {
	/// <summary>
	/// GroundLayer is given to the ground and becomes the paint ray mask 1 &lt;&lt; 8 = 256, so
	/// painting only hits the ground. UiLayer goes to the GUI root, and Obj copies a parent's layer
	/// to each child, so every widget ends up on it.
	/// </summary>
	const int GroundLayer = 8, UiLayer = 5;
	/// <summary>
	/// BaseZ puts the base triggers at z = -12.5 and +12.5, inside the 30-long ground box.
	/// CameraHeight is shared by the main camera and every player's camera anchor. FieldWidth is
	/// the ground collider's x size.
	/// </summary>
	const float BaseZ = 12.5f, CameraHeight = 20f, FieldWidth = 10f;	// a lane: units only fight what comes down it

	// The campaign: per world, per level, the waves; a wave is a formation's rows, front row first
	// ("G4 A2": four Grunts, two Archers behind them; letters in Prefabs.AiUnit).
	static readonly string[][][] campaign = {
		new[] {
			new[] { "G3", "G4" },
			new[] { "G4", "G3 A2", "G5" },
			new[] { "G4 A2", "G5 A2", "B1 G4" },
			new[] { "G5 A3", "B2 G4", "G6 A3" },
			new[] { "B2 G5 A2", "G6 A4", "B3 G6", "B2 G6 A4" },
		},
		new[] {
			new[] { "T4 A2", "G5 D1", "T5 A3" },
			new[] { "S3 G4", "T5 D1 A2", "B2 T4" },
			new[] { "G6 A3 D1", "S4 T4", "B3 G4 A3" },
			new[] { "T6 D2 A3", "S5 B2", "G6 A4 D1", "B3 T5 A3" },
			new[] { "S4 T6 A3", "B4 G5 D2", "T7 A4 D2", "B4 S4 A4" },
		},
		new[] {
			new[] { "G6 V2 M1", "T5 C2", "B3 G4 V2 F1" },
			new[] { "S5 T5 V2", "B3 G5 C2 M1", "T6 V3 F1" },
			new[] { "B4 T5 V3", "S5 G6 C2 M1", "G7 V3 F2 D1", "B4 T6 C3" },
			new[] { "T6 V3 M1", "S3 G4 C1", "B3 G5 V3 F1", "T6 C2 D1 M1" },
			new[] { "B4 T5 V3 M1", "S3 G6 C2", "T7 V3 F2 D1", "B4 S3 C1 M1", "B4 T5 V3 C1 F1 D1" },
		},
	};
	/// <summary>
	/// Survival's three formation pools, one per difficulty tier, in the same row notation as the
	/// campaign. Survival converts each string with Prefabs.Formation.
	/// </summary>
	static readonly string[] survivalEasy = { "G4", "G3 A2", "T4", "S3 G3", "G5 A1" };
	static readonly string[] survivalMedium = { "B2 G4 A2", "T5 D1 A3", "S4 T4", "G6 V2 M1", "B3 C2" };
	static readonly string[] survivalHard = { "B4 T6 V3 F1", "S5 G6 C2 M1", "B5 T5 D2 A4", "T8 V4 F2 C2" };

	/// <summary>
	/// World and level are 1-based and index campaign[world - 1][level - 1]. Game registers worlds
	/// 1–3 and levels 1–5; anything outside that range throws IndexOutOfRangeException here, before
	/// any object is built.
	/// </summary>
	public static void Level(int world, int level) {
		string[] waves = campaign[world - 1][level - 1];
		Battle b = new Battle(GameManager.GameMode.SoloVsAI);
		SoloVsAIData data = b.solo;
		data.world = world;
		data.level = level;
		data.clearUnitsOnWave = true;
		data.percentUnitCostRefund = 0.5f;
		// The reward grows by 100 per level across the whole campaign, counting from 0 at World 1
		// Level 1. Worked examples: World 1 Level 1 gives 200 + 100·0 = 200; World 2 Level 3 gives
		// 200 + 100·(5 + 2) = 900; World 3 Level 5 gives 200 + 100·14 = 1600.
		data.coinRewardAtEnd = 200 + 100 * ((world - 1) * 5 + level - 1);
		data.startGameMessage = "World " + world + " - Level " + level + "\n\nPaint your units on the field to stop " + waves.Length
			+ " enemy waves.\nThe enemy waits until you paint!";
		data.winGameMessage = "Victory!";
		data.loseGameMessage = "Your base has fallen.";
		// One formation per wave string, in campaign order. Its description is built by Describe
		// from the same string that Prefabs.Formation turns into units.
		b.ai.formations = new AiFormationSpawner.Formation[waves.Length];
		for (int i = 0; i < waves.Length; i++) {
			b.ai.formations[i] = new AiFormationSpawner.Formation {
				formationName = "Wave " + (i + 1),
				formationDescription = "Wave " + (i + 1) + " of " + waves.Length + ": " + Describe(waves[i]) + "!",
				formation = Prefabs.Formation(waves[i]),
			};
		}
	}

	/// <summary>
	/// Unlike Level, this sets no world or level and no end reward. Instead it turns on difficulty
	/// levels, gives 500 paint per wave and hands the AI three difficulty pools in place of a fixed
	/// list.
	/// </summary>
	public static void Survival() {
		Battle b = new Battle(GameManager.GameMode.SoloVsAI);
		SoloVsAIData data = b.solo;
		data.usesDifficultyLevels = true;
		data.clearUnitsOnWave = true;
		data.percentUnitCostRefund = 0.5f;
		data.paintPerWave = 500;
		data.startGameMessage = "Survival\n\nThe waves never end: hold out as long as you can!";
		data.winGameMessage = "A new high score!";
		data.loseGameMessage = "Try again to beat your high score.";
		// b.highScore is created only in the solo branch of the Battle constructor; Survival is
		// always solo, so it is set here.
		data.highScoreWaveTracker = b.highScore;
		b.ai.randomlySelect = true;
		b.ai.useDifficultyLevels = true;
		// The fixed list is left empty but not null; with useDifficultyLevels and randomlySelect
		// set, the waves come from the three pools below.
		b.ai.formations = new AiFormationSpawner.Formation[0];
		b.ai.easyFormations = System.Array.ConvertAll(survivalEasy, Prefabs.Formation);
		b.ai.mediumFormations = System.Array.ConvertAll(survivalMedium, Prefabs.Formation);
		b.ai.hardFormations = System.Array.ConvertAll(survivalHard, Prefabs.Formation);
	}

	/// <summary>
	/// Built in MultiplayerPassAndPlay mode, the Battle has no AI spawner, wave trackers, pause
	/// menu or end screens. This method supplies the mode's own music, sound effects, light and
	/// timings.
	/// </summary>
	public static void PassAndPlay() {
		Battle b = new Battle(GameManager.GameMode.MultiplayerPassAndPlay);
		MultiplayerPassAndPlayData data = b.pnp;
		data.music = new[] { Clip("PassAndPlayMusic", 120f) };
		data.brushBrushingAudio = Clip("Brushing", 1f);
		data.outOfPaintAudio = Clip("OutOfPaint", 0.5f);
		data.beginMatchSound = Clip("BeginMatch", 1f);
		data.attackPhaseSound = Clip("AttackPhase", 1f);
		data.incomingAttackSound = Clip("IncomingAttack", 1f);
		data.defensePhaseSound = Clip("DefensePhase", 1f);
		data.winSound = Clip("Win", 2f);
		// The light and the border object are scene roots, since Obj is called with a null parent.
		data.light = Obj("DirectionalLight", null).AddComponent<Light>();
		data.quickAttackerCamBorderHack = Obj("AttackerCamBorder", null);
		// The border object starts inactive.
		data.quickAttackerCamBorderHack.SetActive(false);
		data.fadeTime = 0.5f;
		data.paintPerTurn = 600;
		data.showAttackingForcesTime = 2f;
		data.defendingForcesChargeWait = 1f;
		data.destroyUnitsDelay = 1f;
	}

	/// <summary>
	/// Turns a wave string into readable text. It splits on single spaces, takes each token's first
	/// character as the unit letter and parses the rest as the count. For example, "B1 G4 A2"
	/// becomes name(B,1), name(G,4) and name(A,2), with the names coming from Prefabs.AiUnitName. A
	/// double space yields an empty token, and row[i][0] then throws.
	/// </summary>
	static string Describe(string rows) {
		string[] row = rows.Split(' ');
		string text = "";
		for (int i = 0; i < row.Length; i++) {
			// The separator depends on position: nothing before the first name, " and " before the
			// last and ", " otherwise. Three tokens give "X, Y and Z", two give "X and Y", and one
			// gives just "X".
			text += (i == 0 ? "" : i == row.Length - 1 ? " and " : ", ") + Prefabs.AiUnitName(row[i][0], int.Parse(row[i].Substring(1)));
		}
		return text;
	}

	// What every battle scene holds; the mode's own data is filled in by the caller.
	class Battle {
		/// <summary>
		/// Both data objects are made for every mode, and both are passed to the GameManager; only
		/// the one matching the mode is filled in by the caller.
		/// </summary>
		public SoloVsAIData solo = new SoloVsAIData();
		public MultiplayerPassAndPlayData pnp = new MultiplayerPassAndPlayData();
		/// <summary>
		/// Set only in SoloVsAI mode; both stay null in pass-and-play.
		/// </summary>
		public AiFormationSpawner ai;
		public WaveTracker highScore;

		/// <summary>
		/// Builds in this order: field, camera and controllers, player data, then GUI. It returns
		/// early for pass-and-play, so everything after the mode check exists only in solo scenes.
		/// </summary>
		public Battle(GameManager.GameMode mode) {
			bool soloMode = mode == GameManager.GameMode.SoloVsAI;
			UnitList unitList = Prefabs.MakeUnitList();

			// The field: the ground the brush paints on and the two bases units walk into.
			GameObject ground = Obj("Ground", null);
			// The 1-high box centred at y = -0.5 puts the ground's top face at y = 0, the plane
			// units and paint sit on.
			ground.transform.position = new Vector3(0f, -0.5f, 0f);
			ground.tag = "Ground";
			ground.layer = GroundLayer;
			// The box is 10 wide in x and 30 long in z, spanning z -15 to +15. That covers both
			// base triggers, which reach out to ±13.5.
			ground.AddComponent<BoxCollider>().size = new Vector3(FieldWidth, 1f, 30f);
			ground.AddComponent<MeshRenderer>();
			GameObject[] bases = new GameObject[2];
			for (int p = 0; p < 2; p++) {
				bases[p] = Obj("Base" + p, null);
				bases[p].tag = "Base" + p;
				bases[p].transform.position = new Vector3(0f, 0f, p == 0 ? -BaseZ : BaseZ);
				BoxCollider trigger = bases[p].AddComponent<BoxCollider>();
				// Each trigger is 40 wide, well past the 10-wide field so nothing can get round
				// it, and 2 deep in z. As a trigger it reports units entering instead of blocking
				// them.
				trigger.size = new Vector3(40f, 2f, 2f);
				trigger.isTrigger = true;
			}

			// The camera and the controllers on it.
			GameObject cam = Obj("MainCamera", null);
			cam.tag = "MainCamera";
			cam.transform.position = new Vector3(0f, CameraHeight, 0f);
			// A 90° pitch about x points the camera straight down -y, with +z at the top of the
			// screen, matching player 0 at the bottom.
			cam.transform.rotation = Quaternion.Euler(90f, 0f, 0f);
			Camera camera = cam.AddComponent<Camera>();
			camera.orthographic = true;
			// An orthographic size of 12 shows 24 world units vertically, z -12 to +12 at the
			// centre.
			camera.orthographicSize = 12f;
			// These three sources hang under the camera and are handed to the GameManager further
			// down.
			AudioSource brushAudio = Obj("BrushAudio", cam).AddComponent<AudioSource>();
			AudioSource gameAudio = Obj("GameAudio", cam).AddComponent<AudioSource>();
			AudioSource music = Obj("MusicAudio", cam).AddComponent<AudioSource>();

			PlayerDataManager dataManager = cam.AddComponent<PlayerDataManager>();
			// Exactly two players, stored at index p with id p, so the array index and the id
			// always agree.
			dataManager.playerData = new PlayerData[2];
			for (int p = 0; p < 2; p++) {
				PlayerData pd = dataManager.playerData[p] = new PlayerData();
				pd.name = soloMode ? (p == 0 ? "Player" : "Enemy") : (p == 0 ? "Blue" : "Red");
				pd.id = p;
				pd.totalHP = pd.currentHP = 100;
				// Player 0's units head toward +z, where base 1 is; player 1's units head toward
				// -z.
				pd.zDir = p == 0 ? 1 : -1;
				// Each player's baseCollider is their own base, Base0 or Base1.
				pd.baseCollider = bases[p];
				// Player 1 looks at the field from the other end.
				Quaternion view = Quaternion.Euler(90f, p == 0 ? 0f : 180f, 0f);
				pd.combatCameraAnchor = Anchor("Player" + p + "CombatAnchor", view);
				pd.unitPlacementAnchor = Anchor("Player" + p + "PlacementAnchor", view);
				pd.viewAttackingUnitsCamera = Anchor("Player" + p + "AttackersCamera", view);
				// Each player's attackers camera copies the main camera's projection and starts
				// inactive.
				Camera attackersCamera = pd.viewAttackingUnitsCamera.AddComponent<Camera>();
				attackersCamera.orthographic = true;
				attackersCamera.orthographicSize = 12f;
				pd.viewAttackingUnitsCamera.SetActive(false);
				// In solo mode the enemy gets five -1 entries instead of unit indices 0–4. Every
				// other player gets all five units.
				pd.units = (p == 1 && soloMode) ? new[] { -1, -1, -1, -1, -1 } : new[] { 0, 1, 2, 3, 4 };
				// Item ids 0 and 1; the ItemManager below defines exactly two ItemInfo entries.
				pd.items = new[] { new ItemData { itemId = 0 }, new ItemData { itemId = 1 } };
			}
			// Only player 1's paint cap is set here; player 0 keeps whatever PlayerData starts
			// with.
			dataManager.playerData[1].maxCurrency = 1000;

			cam.AddComponent<UnitManager>();
			GameStateController gameState = cam.AddComponent<GameStateController>();
			UnitSpawner unitSpawner = cam.AddComponent<UnitSpawner>();
			unitSpawner.dataManager = dataManager;
			// The spawner owns player 1's side and spawns at z = 6, between the field centre and
			// base 1 at z = 12.5.
			if (soloMode) {
				ai = cam.AddComponent<AiFormationSpawner>();
				ai.owner = 1;
				ai.spawnTrans = Obj("AISpawnPoint", null).transform;
				ai.spawnTrans.position = new Vector3(0f, 0f, 6f);
			}
			DrawController draw = cam.AddComponent<DrawController>();
			draw.paintMark = Prefabs.paintMark;
			cam.AddComponent<BrushControl>();
			SpawnController spawn = cam.AddComponent<SpawnController>();
			spawn.unitList = unitList;
			spawn.spawner = unitSpawner;
			spawn.dataManager = dataManager;
			spawn.drawControl = draw;
			spawn.unitCostText = Prefabs.floatingText;
			ItemManager items = cam.AddComponent<ItemManager>();
			items.itemPrefab = Prefabs.item;
			// The Paint Bucket's modifier is a percentage, so value 50 means +50% paint. The
			// Mortar's is flat: +20 HP.
			items.itemInfo = new[] {
				new ItemInfo { name = "Paint Bucket", type = ItemType.OneShotEffect, description = "Half again as much paint.",
					modifiers = new[] { new Modifier { type = ModifierType.Player_Paint, percentage = true, value = 50f } } },
				new ItemInfo { name = "Mortar", type = ItemType.OneShotEffect, description = "Mends 20 HP of your base.",
					modifiers = new[] { new Modifier { type = ModifierType.Player_Hp, value = 20f } } },
			};
			PlayerGUI gui = cam.AddComponent<PlayerGUI>();
			PlayerControls controls = cam.AddComponent<PlayerControls>();
			GameManager gameManager = cam.AddComponent<GameManager>();
			gameState.gameManager = gameManager;
			controls.gameManager = gameManager;
			controls.playerGUI = gui;
			controls.targetTag = ground.tag;
			// 1 << 8 = 256 limits the paint raycast to the ground layer. Any object placed on the
			// field in another layer is ignored by the brush.
			controls.drawMask = 1 << GroundLayer;
			gameManager.gameMode = mode;
			gameManager.gameModeData = new GameModeData { soloVsAIData = solo, multiplayerPassAndPlayData = pnp };
			gameManager.brushAudio = brushAudio;
			gameManager.gameManagerAudio = gameAudio;
			gameManager.musicAudio = music;
			// Exactly one mode component is added, chosen by the same soloMode flag used
			// throughout the constructor.
			if (soloMode) cam.AddComponent<SoloPlayVsAIMode>();
			else cam.AddComponent<PassAndPlayMode>();

			// The NGUI widgets.
			GameObject root = Obj("GUI", null);
			// Objects under this root take UiLayer through Obj, which copies the parent's layer.
			root.transform.position = new Vector3(0f, -500f, 0f);
			root.layer = UiLayer;
			gui.playerHPStyle = new GUIStyle();
			gui.msgTextStyle = new GUIStyle();
			gui.brushTexture = new Texture2D { name = "Brush" };
			gui.palletTexture = new Texture2D { name = "Pallet" };
			gui.guiPressSound = Clip("GuiPress", 0.2f);
			gui.guiAudio = Obj("GUIAudio", root).AddComponent<AudioSource>();
			gui.guiAudio.clip = gui.guiPressSound;

			gui.upperGUIBar = Obj("UpperGUIBar", root);
			gui.enemyHP = Bar("EnemyHPBar", gui.upperGUIBar);
			GameObject lower = Obj("LowerGUIBar", root);
			gui.playerHP = Bar("PlayerHPBar", lower);
			gui.playerPaint = Bar("PaintBar", lower);
			// Five unit buttons, one per entry in each player's units array. Button i sends
			// "GUIUnitButton" + i to the camera, where the controllers live.
			gui.unitButtons = new GUIUnitButton[5];
			for (int i = 0; i < 5; i++) {
				GUIUnitButton ub = Button("UnitButton" + i, lower, cam, "GUIUnitButton" + i).gameObject.AddComponent<GUIUnitButton>();
				ub.buttonMsg = ub.GetComponent<UIButtonMessage>();
				ub.unitSprite = Obj("UnitSprite" + i, ub.gameObject);
				ub.unitSprite.AddComponent<UISprite>();
				ub.label = Label("UnitCost" + i, ub.gameObject);
				ub.lockSprite = Obj("UnitLock" + i, ub.gameObject);
				ub.lockSprite.SetActive(false);
				ub.unitSelectionCircle = Obj("UnitSelection" + i, ub.gameObject);
				ub.unitSelectionCircle.SetActive(false);
				gui.unitButtons[i] = ub;
			}
			// The done-painting button reuses GUIUnitButton but only gets a label; it has no
			// sprite, lock or selection circle.
			gui.donePaintingButton = Button("DonePaintingButton", lower, cam, "DonePainting").gameObject.AddComponent<GUIUnitButton>();
			gui.donePaintingButton.label = Label("DonePaintingLabel", gui.donePaintingButton.gameObject);

			GameObject box = Obj("MessageBox", root);
			GUIMessageBox msg = box.AddComponent<GUIMessageBox>();
			msg.messageLabel = Label("MessageText", box);
			msg.continueButton = Button("MessageContinueButton", box, cam, "DisableMessageBox").gameObject;
			// The message box starts hidden.
			box.SetActive(false);
			gui.msgDialogueBox = box;

			// Pass-and-play returns here, so ai, highScore and all the objects below exist only in
			// solo scenes.
			if (!soloMode) return;

			// Solo only: the wave counters, the pause menu and the end screens.
			solo.brushBrushingAudio = Clip("Brushing", 1f);
			solo.outOfPaintAudio = Clip("OutOfPaint", 0.5f);
			solo.music = new[] { Clip("BattleMusic1", 120f), Clip("BattleMusic2", 120f) };
			solo.regeneratingPaint = true;
			solo.regenTickRate = 0.3f;
			// Both trackers come from Tracker, so they start inactive under the upper bar.
			solo.waveTracker = Tracker("WaveTracker", gui.upperGUIBar);
			highScore = Tracker("HighScoreTracker", gui.upperGUIBar);

			GameObject pauseRoot = Obj("PauseMenu", root);
			PauseMenu pause = pauseRoot.AddComponent<PauseMenu>();
			// Every pause control targets pauseRoot, so its messages reach the PauseMenu component
			// rather than the camera.
			pause.pauseButton = Button("PauseButton", pauseRoot, pauseRoot, "TogglePauseMenu").gameObject.AddComponent<UIImageButton>();
			pause.pauseMenuObj = Obj("PausePanel", pauseRoot);
			Button("PauseResumeButton", pause.pauseMenuObj, pauseRoot, "TogglePauseMenu");
			Button("PauseRestartButton", pause.pauseMenuObj, pauseRoot, "RestartLevel");
			Button("PauseLevelSelectButton", pause.pauseMenuObj, pauseRoot, "LevelSelect");
			Button("PauseMuteSfxButton", pause.pauseMenuObj, pauseRoot, "MuteSFX");
			Button("PauseMuteMusicButton", pause.pauseMenuObj, pauseRoot, "MuteMusic");
			pause.sfxMutedIcon = Obj("SfxMutedIcon", pause.pauseMenuObj);
			pause.sfxMutedIcon.SetActive(false);
			pause.musicMutedIcon = Obj("MusicMutedIcon", pause.pauseMenuObj);
			pause.musicMutedIcon.SetActive(false);
			pause.pauseMenuObj.SetActive(false);

			// Victory and Loss are built the same way. The prefix keeps every object name
			// distinct, as the clickable names require.
			solo.victoryScreen = EndScreen("Victory", root, cam, pauseRoot);
			solo.lossScreen = EndScreen("Loss", root, cam, pauseRoot);
		}

		/// <summary>
		/// A scene-root transform at camera height with the given rotation, used as a camera pose
		/// for one player.
		/// </summary>
		static GameObject Anchor(string name, Quaternion view) {
			GameObject a = Obj(name, null);
			a.transform.position = new Vector3(0f, CameraHeight, 0f);
			a.transform.rotation = view;
			return a;
		}
	}

	/// <summary>
	/// Builds a progress bar. The slider sits on the bar object itself, and the fill sprite and the
	/// value and max labels are children named after it. A 0.5-long clip named name + "Shake" goes
	/// on its Animation.
	/// </summary>
	static GUIProgressBar Bar(string name, GameObject parent) {
		GUIProgressBar bar = Obj(name, parent).AddComponent<GUIProgressBar>();
		bar.bar = bar.gameObject.AddComponent<UISlider>();
		bar.barSprite = Obj(name + "Fill", bar.gameObject).AddComponent<UISprite>();
		bar.label = Label(name + "Value", bar.gameObject);
		bar.maxLabel = Label(name + "Max", bar.gameObject);
		bar.anim = bar.gameObject.AddComponent<Animation>();
		bar.anim.clip = new AnimationClip { name = name + "Shake", length = 0.5f };
		return bar;
	}

	/// <summary>
	/// Trackers are created inactive.
	/// </summary>
	static WaveTracker Tracker(string name, GameObject parent) {
		WaveTracker t = Obj(name, parent).AddComponent<WaveTracker>();
		t.text = Label(name + "Text", t.gameObject);
		t.gameObject.SetActive(false);
		return t;
	}

	// The end of a level, won or lost: results, stars, the player's level bar, and the ways out.
	static GUIVictoryScreen EndScreen(string prefix, GameObject parent, GameObject cam, GameObject pauseRoot) {
		// The finished screen is returned inactive. Its menu and retry buttons send ResetGame and
		// ResetLevel to the camera, and pauseMenu refers to the pause root.
		GameObject s = Obj(prefix + "Screen", parent);
		GUIVictoryScreen v = s.AddComponent<GUIVictoryScreen>();
		v.playerLevelTxt = Label(prefix + "PlayerLevel", s);
		v.levelHPPercentage = Label(prefix + "HPPercentage", s);
		v.levelName = Label(prefix + "LevelName", s);
		v.goldEarnedTxt = Label(prefix + "GoldEarned", s);
		v.starsWin = Stars(prefix + "StarsWin", s);
		v.starsFail = Stars(prefix + "StarsFail", s);
		v.levelProgress = Obj(prefix + "LevelProgress", s).AddComponent<UISlider>();
		v.pauseMenu = pauseRoot;
		s.AddComponent<Animation>().clip = new AnimationClip { name = prefix + "ScreenIn", length = 1f };
		Button(prefix + "MenuButton", s, cam, "ResetGame");
		Button(prefix + "RetryButton", s, cam, "ResetLevel");
		s.SetActive(false);
		return v;
	}

	/// <summary>
	/// Three sprites named name1, name2 and name3 under one parent; the parent's transform is
	/// returned.
	/// </summary>
	static Transform Stars(string name, GameObject parent) {
		GameObject stars = Obj(name, parent);
		for (int i = 1; i <= 3; i++) Obj(name + i, stars).AddComponent<UISprite>();
		return stars.transform;
	}

	static UIButtonMessage Button(string name, GameObject parent, GameObject target, string function) {
		return Prefabs.Button(Obj(name, parent), target, function);
	}

	static UILabel Label(string name, GameObject parent) { return Obj(name, parent).AddComponent<UILabel>(); }

	/// <summary>
	/// An AudioClip carrying only a name and a length.
	/// </summary>
	static AudioClip Clip(string name, float length) { return new AudioClip { name = name, length = length }; }

	/// <summary>
	/// Children are placed at their parent's origin and take its layer. Scene-root objects (null
	/// parent) keep whatever position and layer Prefabs.Obj gives them.
	/// </summary>
	static GameObject Obj(string name, GameObject parent) {
		GameObject g = Prefabs.Obj(name, parent);
		if (parent) g.transform.localPosition = Vector3.zero;
		if (parent) g.layer = parent.layer;
		return g;
	}
}
