/*
 * Drives the palette screen opened from the main menu: a gallery of units and five loadout slots
 * saved in PlayerPrefs. Stats builds the prefabs and reads unit stats, so costs and level
 * thresholds come from the units rather than fixed numbers. Drag picks up a gallery unit with a
 * click, then presses and releases at an x on the slot row from MenuScenes. The tests check
 * sprites, lock and cost icons, buttons and the saved slots and coins.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using static MainMenuTests;

public class PaletteTests : GameTest {
	/// <summary>
	/// Calls Prefabs.Build before each read of the palette array.
	/// </summary>
	static UnitStats Stats(int unit) { Prefabs.Build(); return Prefabs.palette[unit].GetComponent<Unit>().stats; }

	// Slot 0 holds unit 0; slot 1 is open (World 1 Level 2 rated); unit 1 is bought and within the player's level.
	static void Ready() {
		SetSlots(0);
		PlayerPrefs.SetInt("BattleBrushCampaignWorld1Level2Rating", 1);
		PlayerPrefs.SetInt("BattleBrushUnit1Unlocked", 1);
		// A player level equal to the threshold makes the unit available.
		PlayerPrefs.SetInt("BattleBrushCurrentPlayerLevel", Stats(1).unitStarAvailabilityThresh);
	}

	static void Palette() { Menu(); Click("StoreButton"); }

	static void Drag(int unit, float x) {
		// The click picks the unit up and the press and release drop it; each is followed by one
		// step.
		Click("GalleryUnit" + unit);
		Host.SetMouse(x, MenuScenes.SlotY, true);
		Host.Step();
		Host.SetMouse(x, MenuScenes.SlotY, false);
		Host.Step();
	}

	static string Sprite(string path) { return Obj(path).GetComponent<UISprite>().spriteName; }

	[Fact]
	public void DraggingAnAvailableUnitOntoAFreeSlotEquipsIt() {
		Ready();
		Palette();
		Drag(1, MenuScenes.SlotX(1));
		Assert.True(Active("Slot1/UnitSprite"));
		Assert.Equal(Sprite("GalleryUnit1/UnitSprite"), Sprite("Slot1/UnitSprite"));
		Assert.False(Active("GalleryUnit1/UnitSprite"));
		Assert.Equal(new[] { 0, 1, -1, -1, -1 }, Slots());
	}

	[Fact]
	public void UnitDroppedOffAFreeOpenSlotGoesBackOrTakesThatSlot() {
		Ready();
		Palette();
		// x = 10 is off every slot, so the unit goes back.
		Drag(1, 10f);
		Drag(1, MenuScenes.SlotX(3));	// locked
		Assert.True(Active("GalleryUnit1/UnitSprite"));
		Assert.Equal("", Sprite("Slot3/UnitSprite"));
		Assert.False(Active("DragBlobTop"));
		Assert.Equal(new[] { 0, -1, -1, -1, -1 }, Slots());
		Drag(1, MenuScenes.SlotX(0));	// filled: its unit goes back to the gallery
		Assert.Equal(new[] { 1, -1, -1, -1, -1 }, Slots());
		Assert.True(Active("GalleryUnit0/UnitSprite"));
	}

	// CostCoin, Lock, Cost, LevelNeeded
	static string Icon(int unit) {
		return string.Concat(new[] { "CostCoin", "Lock", "Cost", "LevelNeeded" }.Select(c => Active("GalleryUnit" + unit + "/" + c) ? "1" : "0"));
	}

	[Fact]
	public void GalleryShowsUnitsAvailablePurchasableOrLockedByLevel() {
		SetSlots(0);
		// Units 1 and 2 are within this level and are purchasable, showing coin and cost; unit 3
		// is not.
		PlayerPrefs.SetInt("BattleBrushCurrentPlayerLevel", Stats(2).unitStarAvailabilityThresh);
		// Coins exactly match unit 1's price, so its animation plays and unit 2's does not.
		PlayerPrefs.SetInt("BattleBrushPlayerCoinTotal", Stats(1).unitUnlockCost);
		Palette();
		Assert.Equal(new[] { "0000", "1010", "1010", "0111" }, new[] { 0, 1, 2, 3 }.Select(Icon));
		Assert.Equal(Stats(1).unitUnlockCost.ToString("n0"), Text("GalleryUnit1/Cost"));
		// A level-locked unit's cost label shows the level it needs.
		Assert.Equal(Stats(3).unitStarAvailabilityThresh.ToString("n0"), Text("GalleryUnit3/Cost"));
		Assert.True(Obj("GalleryUnit1").GetComponent<Animation>().isPlaying);	// affordable
		Assert.False(Obj("GalleryUnit2").GetComponent<Animation>().isPlaying);
		Assert.Equal(new[] { false, true, true, false }, new[] { 0, 1, 2, 3 }.Select(u => Active("GalleryUnit" + u + "/New")));
		Assert.Equal(Stats(1).unitUnlockCost.ToString("n0"), Text("CoinCount"));
		Click("GalleryUnit3");
		Assert.Equal("Level too Low", Text("MessageBoxTitle"));
		Assert.False(Active("BuyButton"));
	}

	[Theory]
	[InlineData(0)]
	[InlineData(-1)]
	public void BuyingAUnitTakesItsCoinsUnlocksAndEquipsIt(int coinsOver) {
		SetSlots(0);
		PlayerPrefs.SetInt("BattleBrushCampaignWorld1Level2Rating", 1);
		PlayerPrefs.SetInt("BattleBrushCurrentPlayerLevel", Stats(1).unitStarAvailabilityThresh);
		// Offset 0 means exactly enough coins and -1 means one short.
		int cost = Stats(1).unitUnlockCost, coins = cost + coinsOver;
		bool enough = coinsOver >= 0;
		PlayerPrefs.SetInt("BattleBrushPlayerCoinTotal", coins);
		Palette();
		Click("GalleryUnit1");
		Assert.True(Active("BuyButton"));
		// The purchase box opens only when the unit is affordable.
		Assert.Equal(enough, Active("PurchaseBox"));
		if (enough) Assert.Equal(cost.ToString(), Text("PurchaseCost"));
		// When short, only BuyButton is pressed, and coins, unlock and slots stay unchanged.
		Click(enough ? "PurchaseBuyButton" : "BuyButton");
		Assert.Equal(enough ? 0 : coins, PlayerPrefs.GetInt("BattleBrushPlayerCoinTotal"));
		Assert.Equal(enough ? 1 : 0, PlayerPrefs.GetInt("BattleBrushUnit1Unlocked"));
		// A bought unit goes straight into slot 1, which the Level2 rating opened.
		Assert.Equal(enough ? 1 : -1, Slots()[1]);
		Assert.Equal(enough ? Sprite("GalleryUnit1/UnitSprite") : "", Sprite("Slot1/UnitSprite"));
		Assert.False(Active("PurchaseBox"));
	}

	[Fact]
	public void TappingASlotEmptiesItOrOffersItForSale() {
		Ready();
		SetSlots(0, 1);
		Menu();
		// The menu is loaded first so slot 3's price can be read before the coins are set to match
		// it.
		int cost = Obj("Slot3").GetComponent<UnlockableElement>().unlockCost;
		PlayerPrefs.SetInt("BattleBrushPlayerCoinTotal", cost);
		// Tapping a filled slot empties it and returns its unit to the gallery.
		Click("StoreButton", "Slot1");
		Assert.False(Active("Slot1/UnitSprite"));
		Assert.True(Active("GalleryUnit1/UnitSprite"));
		Assert.Equal(new[] { 0, -1, -1, -1, -1 }, Slots());
		Click("Slot2");	// locked, no cost: not for sale
		Assert.False(Active("BuyButton"));
		Click("Slot3");
		Assert.True(Active("BuyButton"));
		Assert.Equal(cost.ToString(), Text("PurchaseCost"));
		Click("PurchaseBuyButton");
		Assert.Equal(0, PlayerPrefs.GetInt("BattleBrushPlayerCoinTotal"));
		Assert.Equal(1, PlayerPrefs.GetInt("BattleBrushGUISlot_3_Unlocked"));
		Assert.False(Active("Slot3/Lock"));
		// Buying a slot unlocks it but leaves it empty.
		Assert.Equal(new[] { 0, -1, -1, -1, -1 }, Slots());
		Drag(1, MenuScenes.SlotX(3));
		Assert.Equal(new[] { 0, -1, -1, 1, -1 }, Slots());
	}

	[Theory]
	[InlineData(0, 0, 0, 0, "01111")]
	[InlineData(1, 0, 0, 1, "00110")]
	[InlineData(2, 3, 1, 0, "00001")]
	public void SlotLocksFollowWorld1RatingsAndBoughtSlots(int level2, int level3, int slot3, int slot4, string locked) {
		SetSlots(0);
		PlayerPrefs.SetInt("BattleBrushCampaignWorld1Level2Rating", level2);
		PlayerPrefs.SetInt("BattleBrushCampaignWorld1Level3Rating", level3);
		PlayerPrefs.SetInt("BattleBrushGUISlot_3_Unlocked", slot3);
		PlayerPrefs.SetInt("BattleBrushGUISlot_4_Unlocked", slot4);
		Palette();
		Assert.Equal(locked, string.Concat(Enumerable.Range(0, 5).Select(i => Active("Slot" + i + "/Lock") ? "1" : "0")));
	}

	[Fact]
	public void ContinueButtonAnimatesWhileEveryOpenSlotIsFilled() {
		// Ready leaves slots 0 and 1 open, so filling slot 1 completes the loadout and emptying
		// slot 0 breaks it again.
		Ready();
		Palette();
		Animation done = Obj("PaletteDoneButton").GetComponent<Animation>();
		Assert.False(done.isPlaying);
		Drag(1, MenuScenes.SlotX(1));
		Assert.True(done.isPlaying);
		Click("Slot0");
		Assert.False(done.isPlaying);
	}
}
