/*
 * Loads MainMenu and drives it with clicks, checking the active UI, PlayerPrefs and the analytics
 * log. It also holds the helpers that LoadingSceneTests and PaletteTests import with using static.
 * Those helpers cover path lookup, text, clicks, loadout slots and loading the menu. Passed seeds
 * campaign progress before Menu loads, because the menu reads prefs when it loads. Level choices
 * hand their scene name through a LoadLevelName holder, which Holder reads.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class MainMenuTests : GameTest {

	// A scene object by its path of names, e.g. "Slot1/Lock".
	internal static GameObject Obj(string path) {
		string[] names = path.Split('/');
		// The first object with the root name anywhere in the scene; each later name must be a
		// direct child, otherwise First throws.
		Transform t = Host.SceneObjects.First(g => g.name == names[0]).transform;
		foreach (string n in names.Skip(1)) t = Enumerable.Range(0, t.childCount).Select(t.GetChild).First(c => c.name == n);
		return t.gameObject;
	}
	internal static bool Active(string path) { return Obj(path).activeInHierarchy; }
	internal static string Text(string path) { return Obj(path).GetComponent<UILabel>().text; }
	/// <summary>
	/// The button name is the assertion message, so a failed click names its button.
	/// </summary>
	internal static void Click(params string[] names) { foreach (string n in names) Assert.True(Host.Click(n), n); }
	/// <summary>
	/// Missing ids become -1; for example, SetSlots(3, 1, 4) gives 3, 1, 4, -1, -1.
	/// </summary>
	internal static void SetSlots(params int[] units) {
		for (int i = 0; i < 5; i++) PlayerPrefs.SetInt("Player_0_UnitSlot_" + i + "_UnitId", i < units.Length ? units[i] : -1);
	}
	/// <summary>
	/// -9 marks a slot never written.
	/// </summary>
	internal static int[] Slots() { return Enumerable.Range(0, 5).Select(i => PlayerPrefs.GetInt("Player_0_UnitSlot_" + i + "_UnitId", -9)).ToArray(); }
	/// <summary>
	/// Each call reloads the scene, so prefs changed between calls are read afresh.
	/// </summary>
	internal static MainMenuControl Menu() {
		Host.LoadScene("MainMenu");
		Host.Step();
		return Obj("MainMenu").GetComponent<MainMenuControl>();
	}
	/// <summary>
	/// Throws when no holder exists; tests that expect none check the tag for null instead.
	/// </summary>
	static string Holder() { return GameObject.FindGameObjectWithTag("LoadLevelName").GetComponent<LoadLevelNameHolder>().GetLevelName(); }

	// Each digit the rating of a passed level; the level after them is the current one.
	static void Passed(int world, string ratings) {
		// For example, Passed(1, "31") sets CurrentLevel 2, Level1Rating 3 and Level2Rating 1;
		// subtracting '0' turns each digit character into its number.
		PlayerPrefs.SetInt("BattleBrushCampaignWorld" + world + "CurrentLevel", ratings.Length);
		for (int l = 0; l < ratings.Length; l++) PlayerPrefs.SetInt("BattleBrushCampaignWorld" + world + "Level" + (l + 1) + "Rating", ratings[l] - '0');
	}

	[Fact]
	public void ChosenLevelLoadsThroughThePaletteAndTheLoadingScene() {
		SetSlots(0);
		// Level 1 passed makes level 2 the current one.
		Passed(1, "3");
		MainMenuControl menu = Menu();
		Click("CampaignButton", "World1Button", "World1Level2");
		Assert.True(Active("Palette"));
		Assert.Equal("PAINT!", Text("PaletteDoneLabel"));
		Click("PaletteDoneButton", "PaletteBackButton");	// buttons do nothing during the pre-game animation
		// The level loads even though both buttons were clicked, once the animation time has run.
		Host.Run(menu.preGameAnimTime - 0.1f, 0.05f);
		Assert.True(Active("Palette"));
		Host.Run(0.2f, 0.05f);
		Assert.Equal("LoadingScene", Application.loadedLevelName);
		Host.Run(Obj("LoadSceneAsyncOnStart").GetComponent<LoadSceneAsyncOnStart>().waitSmoothTime + 0.1f, 0.05f);
		Assert.Equal("World_1_Level_2", Application.loadedLevelName);
		Assert.Contains("World_1_Level_2_Start", log);
	}

	[Theory]
	[InlineData(2, "33233", "32", "3", 21, "14/15", "5/15", "24")]	// world 3 locked: its ratings don't count
	[InlineData(10, "33333", "", "21", 28, "15/15", "0/15", "3/15")]	// world 3 open: counted once
	public void TopBarTotalsBonusStarsAndUnlockedWorlds(int bonus, string w1, string w2, string w3, int total, string s1, string s2, string s3) {
		PlayerPrefs.SetInt("BattleBrushPlayerBonusStars", bonus);
		Passed(1, w1);
		Passed(2, w2);
		Passed(3, w3);
		Menu();
		Assert.Equal(total.ToString(), Text("TopBarStars"));
		Assert.Equal(new[] { s1, s2, s3 }, new[] { 1, 2, 3 }.Select(w => Text("World" + w + "ButtonStars")));
		Assert.Equal(s1, Text("World1StarTotal"));
	}

	[Theory]
	[InlineData(-1)]
	[InlineData(0)]
	public void WorldOpensAtItsStarThreshold(int offset) {
		// The first load only reads the threshold; the second sees the stars.
		Menu();
		int thresh = Obj("World2Button").GetComponent<WorldSelectionContainer>().starUnlockThreshold;
		PlayerPrefs.SetInt("BattleBrushPlayerBonusStars", thresh + offset);
		Menu();
		// Offset 0 opens the world, so the threshold itself is enough.
		bool open = offset >= 0;
		Click("CampaignButton");
		Assert.Equal(!open, Active("World2Lock"));
		Assert.Equal(open ? "0/15" : thresh.ToString(), Text("World2ButtonStars"));
		Click("World2Button");
		Assert.Equal(open, Active("World2Levels"));
		Assert.Equal(!open, Active("World1Levels"));
	}

	// Passed, NotPassed, Number, won stars 0-2, first lost star
	static string Shown(int level) {
		return string.Concat(new[] { "Passed", "NotPassed", "Number", "StarsWin/Star0", "StarsWin/Star1", "StarsWin/Star2", "StarsFail/Star0" }
			.Select(c => Active("World1Level" + level + "/" + c) ? "1" : "0"));
	}

	[Fact]
	public void LevelButtonsShowPassedCurrentAndLocked() {
		SetSlots(0);
		Passed(1, "31");
		Menu();
		Click("CampaignButton");
		// Level 2 rated 1 shows one won star. Level 3 is the current one: NotPassed, Number and
		// the first lost star. Level 4 is locked and shows NotPassed only, and clicking it does
		// nothing.
		Assert.Equal(new[] { "1011110", "1011000", "0110001", "0100000" }, new[] { 1, 2, 3, 4 }.Select(Shown));
		Click("World1Level4");
		Assert.False(Active("Palette"));
		Assert.Null(GameObject.FindGameObjectWithTag("LoadLevelName"));
		Click("World1Level1");
		Assert.True(Active("Palette"));
		Assert.Equal("World_1_Level_1", Holder());
	}

	[Theory]
	[InlineData(-1)]
	[InlineData(0)]
	public void SurvivalOpensAtItsStarThreshold(int offset) {
		SetSlots(0);
		int thresh = Menu().survivalModeStarUnlockThresh;
		PlayerPrefs.SetInt("BattleBrushPlayerBonusStars", thresh + offset);
		Menu();
		bool open = offset >= 0;
		Assert.Equal(!open, Active("SurvivalLock"));
		// A locked Survival button shows stars owned over stars needed, e.g. "11/12".
		if (!open) Assert.Equal((thresh + offset) + "/" + thresh, Text("SurvivalLockLabel"));
		// Host.Click fails on the locked button.
		Assert.Equal(open, Host.Click("SurvivalButton"));
		Assert.Equal(open, Active("Palette"));
		if (open) Assert.Equal("SurvivorMode", Holder());
	}

	[Fact]
	public void BaseMenuScreenOneOpensTheSavedWorldsLevelSelect() {
		SetSlots(0);
		PlayerPrefs.SetInt("BattleBrushPlayerBonusStars", 12);
		PlayerPrefs.SetInt("BaseMenuScreen", 1);
		PlayerPrefs.SetInt("BattleBrush_CurrentMenuWorld", 2);
		Menu();
		Assert.False(Active("MainMenuContainer"));
		Assert.True(Active("World2Levels"));
		Assert.False(Active("World1Levels"));
		// The value is cleared on use, so the second Menu call opens the main container.
		Assert.Equal(0, PlayerPrefs.GetInt("BaseMenuScreen"));
		Click("World2Level1");
		Assert.Equal("World_2_Level_1", Holder());

		Menu();
		Assert.True(Active("MainMenuContainer"));
		Assert.False(Active("LevelSelect"));
	}

	[Theory]
	[InlineData(false)]
	[InlineData(true)]
	public void World1Level1OnFirstPlayResetsTheLoadoutAndLoadsAtOnce(bool played) {
		if (played) Passed(1, "3");
		SetSlots(2, 1, 3);
		Menu();
		Click("CampaignButton", "World1Button", "World1Level1");
		// A first play of World 1 Level 1 resets the loadout to unit 0 alone and skips the
		// palette, loading at the next step.
		Assert.Equal(played ? new[] { 2, 1, 3, -1, -1 } : new[] { 0, -1, -1, -1, -1 }, Slots());
		Assert.Equal(played, Active("Palette"));
		Host.Step();
		Assert.Equal(played ? "MainMenu" : "LoadingScene", Application.loadedLevelName);
	}

	[Fact]
	public void Level3NeedsTheYellowShipEquippedAndAFullPalette() {
		SetSlots(0);
		Passed(1, "33");
		MainMenuControl menu = Menu();
		Click("CampaignButton", "World1Button", "World1Level3");
		Assert.Equal("Congratulations!", Text("MessageBoxTitle"));
		Click("MessageCloseButton");
		Assert.False(Active("MessageBox"));
		PlayerPrefs.SetInt("BattleBrushUnit1Unlocked", 1);
		// The loadouts go through the loop as the trailing comment lists them; each is refused
		// with "Not Prepared".
		foreach (int[] units in new[] { new[] { 0 }, new[] { 0, 2 }, new[] { 1 } }) {	// not full, no Yellow Ship (unit 1), not full
			SetSlots(units);
			Click("PaletteDoneButton");
			Assert.Equal("Not Prepared", Text("MessageBoxTitle"));
			Click("MessageCloseButton");
		}
		// None of the refused attempts started a load.
		Host.Run(menu.preGameAnimTime + 0.1f, 0.05f);
		Assert.Equal("MainMenu", Application.loadedLevelName);

		SetSlots(0, 1);
		Click("PaletteDoneButton");
		Host.Run(menu.preGameAnimTime + 0.1f, 0.05f);
		Assert.Equal("LoadingScene", Application.loadedLevelName);
	}

	[Fact]
	public void MenuLogsItsAnalyticsEvents() {
		SetSlots(0);
		Passed(1, "3");
		PlayerPrefs.SetInt("BattleBrushPlayerBonusStars", 99);
		Menu();
		Click("SurvivalButton", "PaletteBackButton", "CampaignButton", "World1Button", "World1Level2", "PaletteBackButton", "BackButton",
			"SurvivalButton", "PaletteDoneButton");
		// Leaving a palette logs the screen returned to. Survival logs the unit in slot 0 when it
		// starts.
		Assert.Equal(new[] { "Palette/StoreEnter", "MainMenuEnter", "WorldSelectEnter", "Palette/StoreEnter", "WorldSelectEnter",
			"Palette/StoreEnter", "PurchaseItem {UnitUsed_Survival=Brawler}", "SurvivalMode_Start" }, log);
	}
}
