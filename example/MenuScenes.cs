/*
 * Builds the two non-battle scenes. Loading is a single object that loads MainMenu asynchronously.
 * MainMenu makes one root carrying MainMenuControl, with the main buttons, level select, top bar,
 * two message boxes and palette beneath it. Most buttons send their message to that root, while
 * palette controls target the palette object. The store product list is a separate scene root.
 * Panels not shown at first are deactivated once built.
 */
using UnityEngine;

// LoadingScene and MainMenu, built in code as the editor would hold them. Every clickable object has its own
// name (the README lists them). Palette slot i sits where the palette camera's ray through screen point
// (SlotX(i), SlotY) hits it, so a finger released there drops the dragged unit into that slot.
public static class MenuScenes {
	/// <summary>
	/// For example, slot 0 sits under screen point (192, 96) and slot 4 under (832, 96), 160 pixels
	/// apart. These are public so other code can aim at a slot.
	/// </summary>
	public const float SlotY = 96f;
	public static float SlotX(int slot) { return 192f + 160f * slot; }
	/// <summary>
	/// Slots go on their own layer so that btnMask = 1 &lt;&lt; 8 = 256 lets the palette's raycasts
	/// hit only slots.
	/// </summary>
	const int SlotLayer = 8;

	public static void Loading() {
		LoadSceneAsyncOnStart load = Obj("LoadSceneAsyncOnStart", null).AddComponent<LoadSceneAsyncOnStart>();
		load.sceneName = "MainMenu";
		// The loader waits 1.5 before the switch.
		load.waitSmoothTime = 1.5f;
	}

	public static void MainMenu() {
		UnitList units = Prefabs.MakeUnitList();
		GameObject root = Obj("MainMenu", null);
		MainMenuControl menu = root.AddComponent<MainMenuControl>();
		menu.unitList = units;
		menu.levelNameHolder = Prefabs.LevelNameHolder();
		menu.preGameAnimTime = 1f;
		// Fifteen stars unlock survival, the same number as one world's maximum.
		menu.survivalModeStarUnlockThresh = 15;

		// Main buttons and the brush painting animation
		menu.mainMenuContainer = Obj("MainMenuContainer", root.transform);
		Transform main = menu.mainMenuContainer.transform;
		Button("CampaignButton", main, root, "OnCampaignClicked");
		menu.survivalButton = Button("SurvivalButton", main, root, "OnSurvivalClicked");
		menu.survivalLock = Obj("SurvivalLock", menu.survivalButton.transform);
		menu.survivalLockLabel = Label("SurvivalLockLabel", menu.survivalLock.transform);
		Button("PassAndPlayButton", main, root, "OnPassAndPlayClicked");
		BrushPainting brush = Obj("BrushPainting", main).AddComponent<BrushPainting>();
		brush.brush = Obj("Brush", brush.transform).transform;
		// The four brush anchors lie on one line at x = -2, -1, 1 and 2 under the brush object.
		brush.brushStartingAnchor = At("BrushStart", brush.transform, -2f, 0f);
		brush.startPaintingAnchor = At("PaintStart", brush.transform, -1f, 0f);
		brush.donePaintingAnchor = At("PaintDone", brush.transform, 1f, 0f);
		brush.brushEndingAnchor = At("BrushEnd", brush.transform, 2f, 0f);
		brush.uiSlider = Obj("BrushPaintSlider", brush.transform).AddComponent<UISlider>();
		menu.brushPaintingAnim = brush;

		// Level select: three worlds of five levels, and a selection button per world
		menu.levelSelectContainer = Obj("LevelSelect", root.transform);
		Transform select = menu.levelSelectContainer.transform;
		WorldButtonControl worlds = menu.levelSelectContainer.AddComponent<WorldButtonControl>();
		menu.worldButtonControl = worlds;
		Button("BackButton", select, root, "OnBackClicked");
		worlds.worlds = Obj("Worlds", select);
		worlds.worldSelectionButtons = Obj("WorldButtons", select);
		for (int w = 0; w < 3; w++) {
			string world = "World" + (w + 1);
			WorldContainer page = Obj(world + "Levels", worlds.worlds.transform).AddComponent<WorldContainer>();
			// Five levels at three stars each give at most 15 stars.
			page.maxStarsInWorld = 15;
			page.starCountTotalLabel = Label(world + "StarTotal", select);
			page.levelSelectButtons = page.gameObject;	// its children are exactly its level buttons
			for (int l = 1; l <= 5; l++) {
				// Each level button sends SelectLevel to the root with arg 1–5, so the level
				// number is 1-based while w stays 0-based.
				UIButtonMessageArg msg = ArgButton(world + "Level" + l, page.transform, root, "SelectLevel", l);
				LevelSelectButton level = msg.gameObject.AddComponent<LevelSelectButton>();
				level.passedBck = Obj("Passed", msg.transform);
				level.unPassedBck = Obj("NotPassed", msg.transform);
				level.enabledTxt = Label("Number", msg.transform);
				level.starsWin = Stars("StarsWin", msg.transform);
				level.starsFail = Stars("StarsFail", msg.transform);
			}
			// Only World 1's level page starts visible.
			page.gameObject.SetActive(w == 0);
			WorldSelectionContainer pick = Obj(world + "Button", worlds.worldSelectionButtons.transform).AddComponent<WorldSelectionContainer>();
			pick.gameObject.AddComponent<BoxCollider>();
			pick.buttonMsg = pick.gameObject.AddComponent<UIButtonMessageArg>();
			// World buttons send to the level select container, where WorldButtonControl sits,
			// with the 0-based world index. No functionName is set here.
			pick.buttonMsg.target = menu.levelSelectContainer;
			pick.buttonMsg.arg = w;
			// World 1 unlocks at 0 stars, World 2 at 12 and World 3 at 24.
			pick.starUnlockThreshold = w * 12;
			pick.lockedSprite = Obj(world + "Lock", pick.transform);
			pick.starCountTotalLabel = Label(world + "ButtonStars", pick.transform);
		}
		// Points the menu at World 1's page, the first child of Worlds.
		menu.levelSelectButtons = worlds.worlds.transform.GetChild(0);

		// Top bar and the two message boxes
		TopBarControl top = Obj("TopBar", root.transform).AddComponent<TopBarControl>();
		top.starCount = Label("TopBarStars", top.transform);
		top.storeButton = Button("StoreButton", top.transform, root, "OnPaletteClicked").gameObject;
		menu.topBar = top;
		menu.msgContainer = Message("MessageBox", root.transform);
		Button("MessageCloseButton", menu.msgContainer.transform, root, "CloseMessage");
		menu.purchaseContainer = Message("PurchaseBox", root.transform);
		menu.purchaseContainer.cost = Label("PurchaseCost", menu.purchaseContainer.transform);
		menu.purchaseContainer.purchaseSprite = Sprite("PurchaseSprite", menu.purchaseContainer.transform);
		Button("PurchaseCloseButton", menu.purchaseContainer.transform, root, "CloseMessage");

		// The palette: gallery, slots, description, buy and done buttons
		GameObject paletteObj = Obj("Palette", root.transform);
		Transform pal = paletteObj.transform;
		PaletteAndLoadOut palette = paletteObj.AddComponent<PaletteAndLoadOut>();
		paletteObj.AddComponent<AudioSource>().clip = Clip();
		menu.paletteLoadout = paletteObj;
		palette.mainMenuControl = menu;
		palette.unitList = units;
		palette.camera = Obj("PaletteCamera", pal).AddComponent<Camera>();
		palette.camera.orthographic = true;
		// Size 1 makes the palette camera's view 2 world units tall. Gallery and slot positions
		// below are in that scale.
		palette.camera.orthographicSize = 1f;
		palette.camera.transform.position = new Vector3(0f, 0f, -10f);
		palette.btnMask = 1 << SlotLayer;
		palette.galleryAnchorStart = At("GalleryAnchorStart", pal, 0f, 0.6f);
		palette.galleryAnchorEnd = At("GalleryAnchorEnd", pal, 0f, 0.3f);
		palette.galleryUnitBoxes = At("Gallery", pal, 0f, 0.3f);
		// One gallery box per unit in the list. The x spacing is -1.2 + 0.25·i: unit 0 at -1.2,
		// unit 4 at -0.2.
		for (int i = 0; i < units.unitList.Length; i++) {
			UIButtonMessageArg msg = ArgButton("GalleryUnit" + i, palette.galleryUnitBoxes, paletteObj, "GalleryButtonHit", i);
			msg.transform.localPosition = new Vector3(-1.2f + 0.25f * i, 0f, 0f);
			UnitGalleryIcon icon = msg.gameObject.AddComponent<UnitGalleryIcon>();
			icon.unitSprite = Sprite("UnitSprite", msg.transform);
			icon.grayScale = Sprite("GrayScale", msg.transform);
			icon.lockIcon = Sprite("Lock", msg.transform);
			icon.costCoin = Sprite("CostCoin", msg.transform);
			icon.unlockCost = Label("Cost", msg.transform);
			icon.unlockStarThresh = Obj("LevelNeeded", msg.transform);
			icon.unitReadyIcon = Sprite("Ready", msg.transform);
			icon.newSymbol = Obj("New", msg.transform);
			icon.btn = msg.gameObject.AddComponent<UIButton>();
			icon.galleryBoxAnimation = Anim(msg.gameObject);
		}
		palette.playerUnitButtons = Obj("Slots", pal).transform;
		for (int i = 0; i < 5; i++) {
			UIButtonMessageArg msg = ArgButton("Slot" + i, palette.playerUnitButtons, paletteObj, "DeselectUnit", i);
			// Obj here does not copy layers, so each slot's layer is set by hand to match btnMask.
			msg.gameObject.layer = SlotLayer;
			// The camera sits at z = -10 and keeps its default rotation, looking along +z. A depth
			// of 10 therefore lands each slot on the z = 0 plane, exactly under the screen point.
			// The pixel position is converted using the screen size when the scene is built.
			msg.transform.position = palette.camera.ScreenToWorldPoint(new Vector3(SlotX(i), SlotY, 10f));
			((BoxCollider)msg.collider).size = new Vector3(0.25f, 0.25f, 0.1f);
			msg.gameObject.AddComponent<AudioSource>().clip = Clip();
			DragOntoButton slot = msg.gameObject.AddComponent<DragOntoButton>();
			slot.btnId = i;
			slot.lockSprite = Sprite("Lock", msg.transform);
			slot.unitSprite = Sprite("UnitSprite", msg.transform);
			// Worked costs: slots 0–2 cost 0, slot 3 costs 1000·(3 - 2) = 1000 and slot 4 costs
			// 2000.
			UnlockableElement unlock = msg.gameObject.AddComponent<UnlockableElement>();
			unlock.unlockCost = i < 3 ? 0 : 1000 * (i - 2);	// slots 1 and 2 open with World 1's levels 2 and 3
			unlock.description = "One more unit slot for your palette.";
			unlock.sprite = Sprite("SlotIcon", msg.transform);
			unlock.sprite.spriteName = "slot";
		}
		palette.slider = Obj("GallerySlider", pal).AddComponent<UISlider>();
		// Slider events go to the palette object, not to the menu root.
		palette.slider.eventReceiver = paletteObj;
		palette.unitDescription = Description("UnitDescription", pal);
		palette.selectedPurchaseCost = Description("SelectedCost", pal);
		UIButtonMessage buy = Button("BuyButton", pal, paletteObj, "BuySelected");
		palette.buyButton = buy.gameObject;
		palette.buyAnimation = buy.gameObject.AddComponent<AnimatingMenuItem>();
		Anim(buy.gameObject);
		UIButtonMessage done = Button("PaletteDoneButton", pal, root, "DoneWithPalette");
		// The done button's label starts as "Ok"; it is the only label here given text at
		// creation.
		palette.doneBtnTxt = Label("PaletteDoneLabel", done.transform, "Ok");
		palette.continueButton = done.gameObject.AddComponent<AnimatingMenuItem>();
		Anim(done.gameObject);
		Button("PaletteBackButton", pal, root, "PaletteBackClicked");
		palette.currentCoinTxt = Label("CoinCount", pal);
		palette.currentStarCountTxt = Label("PlayerLevel", pal);
		palette.infoGraphic = Obj("InfoGraphic", pal);
		palette.infoGraphic.SetActive(false);
		Button("InfoButton", pal, paletteObj, "ToggleInfoGraphic");
		palette.unitDragBlobTop = Sprite("DragBlobTop", pal);
		palette.unitDragBlobBottom = Sprite("DragBlobBottom", pal);
		palette.unitDragBlobTop.gameObject.SetActive(false);
		palette.unitDragBlobBottom.gameObject.SetActive(false);
		palette.playerHPSlider = Obj("PlayerHPSlider", pal).AddComponent<UISlider>();
		// The IAP button sends arg 0 and the free stars button sends 5, to SendIAPPurchase and
		// AddFreeStars on the palette.
		ArgButton("IAPButton", pal, paletteObj, "SendIAPPurchase", 0);
		ArgButton("FreeStarsButton", pal, paletteObj, "AddFreeStars", 5);
		Button("FreeGoldButton", pal, paletteObj, "AddFreeGold");
		UIButtonMessage purchase = Button("PurchaseBuyButton", menu.purchaseContainer.transform, paletteObj, "BuySelected");
		UIButtonMessage close = purchase.gameObject.AddComponent<UIButtonMessage>();	// buys, then closes the box
		close.target = root;
		close.functionName = "CloseMessage";
		// The palette and both message boxes start hidden; they are deactivated only after all
		// their children are built.
		paletteObj.SetActive(false);
		menu.msgContainer.gameObject.SetActive(false);
		menu.purchaseContainer.gameObject.SetActive(false);

		// The store: its product list (found by tag) and the purchase front end beside it
		GameObject store = Obj("InAppPurchaseProductList", null);
		store.tag = "InAppPurchaseProductList";
		StoreItem coins = Obj("StoreItemCoins", store.transform).AddComponent<StoreItem>();
		coins.productKey = "coins";
		coins.productName = "Coin Pack";
		coins.googleProductId = "battlebrush_coins";
		coins.isConsumable = true;
		// The list holds one consumable product, with the coin pack's keys set above.
		store.AddComponent<InAppPurchaseProductList>().products = new StoreItem[] { coins };
		store.AddComponent<InAppPurchase>();
	}

	/// <summary>
	/// Unlike BattleScenes.Obj, this creates the GameObject directly, always zeroes its local
	/// position and leaves its layer alone.
	/// </summary>
	static GameObject Obj(string name, Transform parent) {
		GameObject g = new GameObject(name);
		if (parent) g.transform.parent = parent;
		g.transform.localPosition = Vector3.zero;
		return g;
	}

	/// <summary>
	/// A named child at (x, y, 0) in its parent's space, used as an anchor.
	/// </summary>
	static Transform At(string name, Transform parent, float x, float y) {
		Transform t = Obj(name, parent).transform;
		t.localPosition = new Vector3(x, y, 0f);
		return t;
	}

	/// <summary>
	/// The text defaults to empty; only the palette's done label passes one.
	/// </summary>
	static UILabel Label(string name, Transform parent, string text = "") {
		UILabel label = Obj(name, parent).AddComponent<UILabel>();
		label.text = text;
		return label;
	}

	static UISprite Sprite(string name, Transform parent) { return Obj(name, parent).AddComponent<UISprite>(); }

	static UIButtonMessage Button(string name, Transform parent, GameObject target, string function) {
		return Prefabs.Button(Obj(name, parent), target, function);
	}

	/// <summary>
	/// The BoxCollider gives the button something to hit. The slot setup casts msg.collider to
	/// BoxCollider, which relies on this exact component.
	/// </summary>
	static UIButtonMessageArg ArgButton(string name, Transform parent, GameObject target, string function, int arg) {
		GameObject g = Obj(name, parent);
		g.AddComponent<BoxCollider>();
		UIButtonMessageArg msg = g.AddComponent<UIButtonMessageArg>();
		msg.target = target;
		msg.functionName = function;
		msg.arg = arg;
		return msg;
	}

	/// <summary>
	/// Three sprites named Star0 to Star2, numbered from 0.
	/// </summary>
	static Transform Stars(string name, Transform parent) {
		Transform stars = Obj(name, parent).transform;
		for (int i = 0; i < 3; i++) Sprite("Star" + i, stars);
		return stars;
	}

	static GUIMessageContainer Message(string name, Transform parent) {
		GUIMessageContainer box = Obj(name, parent).AddComponent<GUIMessageContainer>();
		box.messageTitle = Label(name + "Title", box.transform);
		box.messageBody = Label(name + "Body", box.transform);
		return box;
	}

	static UnitDescription Description(string name, Transform parent) {
		UnitDescription d = Obj(name, parent).AddComponent<UnitDescription>();
		d.unitName = Label(name + "Name", d.transform);
		d.unitSprite = Sprite(name + "Sprite", d.transform);
		d.unitDescription = Label(name + "Text", d.transform);
		return d;
	}

	static Animation Anim(GameObject g) {
		Animation a = g.AddComponent<Animation>();
		a.clip = new AnimationClip { name = g.name, length = 1f };
		return a;
	}

	/// <summary>
	/// Every palette sound gets a new 0.5-long clip named "blank".
	/// </summary>
	static AudioClip Clip() { return new AudioClip { name = "blank", length = 0.5f }; }
}
