/*
 * Starts the game from LoadingScene with prepared PlayerPrefs and checks what it writes and which
 * scene it loads once waitSmoothTime has passed. Three paths are covered. With HasRunCheck unset,
 * it overwrites progress with defaults and loads World_1_Level_1. With it set, it resets the
 * loadout once and loads the menu. A LoadLevelName holder names the scene to load. The path
 * helpers and slot helpers come from MainMenuTests.
 */
using UnityEngine;
using Xunit;
using static MainMenuTests;

public class LoadingSceneTests : GameTest {
	// Starts the game at LoadingScene; returns its waitSmoothTime.
	static float Start() {
		Host.LoadScene("LoadingScene");
		// One step so LoadSceneAsyncOnStart's start logic runs before its values are read.
		Host.Step();
		return Obj("LoadSceneAsyncOnStart").GetComponent<LoadSceneAsyncOnStart>().waitSmoothTime;
	}

	/// <summary>
	/// Fails if the scene changes more than 0.1 s before or after wait.
	/// </summary>
	static void AssertLoads(float wait, string scene) {
		Host.Run(wait - 0.1f, 0.05f);
		Assert.Equal("LoadingScene", Application.loadedLevelName);
		Host.Run(0.2f, 0.05f);
		Assert.Equal(scene, Application.loadedLevelName);
	}

	[Fact]
	public void FirstRunWritesTheDefaultsThenLoadsWorld1Level1() {
		// These values are set only to show that a first run overwrites them.
		PlayerPrefs.SetInt("BattleBrushPlayerCoinTotal", 900);
		PlayerPrefs.SetInt("BattleBrushUnit5Unlocked", 1);
		PlayerPrefs.SetInt("BattleBrushCampaignWorld2Level4Rating", 3);
		SetSlots(3, 1, 4);
		float wait = Start();
		Assert.Equal(1, PlayerPrefs.GetInt("BattleBrush_HasRunCheck"));
		Assert.Equal(new[] { 0, -1, -1, -1, -1 }, Slots());
		foreach (string key in new[] { "BattleBrushSurvivalModeHighScore", "BattleBrushGUISlot_3_Unlocked", "BattleBrushGUISlot_4_Unlocked",
			"BattleBrushPlayerCoinTotal", "BattleBrushPlayerBonusStars", "BattleBrushLifetimeUnitsSlain", "BattleBrushCurrentPlayerLevel",
			"BattleBrushUnitsKilledUponLevelup" })
			Assert.Equal(0, PlayerPrefs.GetInt(key, -9));
		for (int i = 0; i < 18; i++) {
			Assert.Equal(0, PlayerPrefs.GetInt("BattleBrushUnit" + i + "Unlocked", -9));
			Assert.Equal(0, PlayerPrefs.GetInt("BattleBrushUnit" + i + "NewDisabled", -9));
		}
		for (int w = 1; w <= 3; w++) {
			Assert.Equal(0, PlayerPrefs.GetInt("BattleBrushCampaignWorld" + w + "CurrentLevel", -9));
			for (int l = 1; l <= 5; l++) Assert.Equal(0, PlayerPrefs.GetInt("BattleBrushCampaignWorld" + w + "Level" + l + "Rating", -9));
		}
		Assert.Equal(PlayerLevelConstants.playerStartingPaintTotal, PlayerPrefs.GetInt("BattleBrush_Player_PaintLimit"));
		AssertLoads(wait, "World_1_Level_1");
	}

	[Fact]
	public void LaterRunResetsTheLoadoutOnceThenLoadsTheMenu() {
		PlayerPrefs.SetInt("BattleBrush_HasRunCheck", 1);
		PlayerPrefs.SetInt("BattleBrushPlayerCoinTotal", 900);
		SetSlots(3, 1, 4);
		float wait = Start();
		Assert.Equal(new[] { 0, -1, -1, -1, -1 }, Slots());
		Assert.Equal(1, PlayerPrefs.GetInt("BattleBrushResetLoadout_UnitUpdate"));
		Assert.Equal(900, PlayerPrefs.GetInt("BattleBrushPlayerCoinTotal"));
		AssertLoads(wait, "MainMenu");

		SetSlots(3, 1, 4);
		AssertLoads(Start(), "MainMenu");
		Assert.Equal(new[] { 3, 1, 4, -1, -1 }, Slots());
	}

	[Fact]
	public void ALevelNameHolderIsLoadedAndRemoved() {
		Host.Build(() => ((GameObject)Object.Instantiate(Prefabs.LevelNameHolder())).GetComponent<LoadLevelNameHolder>().SetLevelName("World_2_Level_3"));
		float wait = Start();
		// The holder is consumed, and HasRunCheck stays unwritten, so this path skips the
		// first-run defaults.
		Assert.Null(GameObject.FindGameObjectWithTag("LoadLevelName"));
		Assert.Equal(0, PlayerPrefs.GetInt("BattleBrush_HasRunCheck"));
		AssertLoads(wait, "World_2_Level_3");
	}
}
