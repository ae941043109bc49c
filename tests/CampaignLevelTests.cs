using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

// World_W_Level_L scenes of the start, on the PlayerPrefs a first run writes (LoadSceneAsyncOnStart).
public class CampaignLevelTests : GameTest {
	/// <summary>
	/// Set by Level. Besides currency and HP, tests use it to reach sibling components such as
	/// UnitManager and SpawnController.
	/// </summary>
	PlayerDataManager data;

	/// <summary>
	/// Writes the loadout 0, slot1, -1, -1, -1. For example, Level(scene, 1) gives slots 0, 1, -1,
	/// -1, -1 and the default leaves only slot 0 filled. Marking HasRunCheck keeps these prefs from
	/// being treated as a first run.
	/// </summary>
	void Level(string scene, int slot1 = -1) {
		PlayerPrefs.SetInt("BattleBrush_HasRunCheck", 1);
		for (int i = 0; i < 5; i++) PlayerPrefs.SetInt("Player_0_UnitSlot_" + i + "_UnitId", i == 0 ? 0 : i == 1 ? slot1 : -1);
		PlayerPrefs.SetInt("BattleBrush_Player_PaintLimit", PlayerLevelConstants.playerStartingPaintTotal);
		Host.LoadScene(scene);
		// Looked up only after LoadScene, because the component lives in the loaded scene.
		data = GameObject.FindGameObjectWithTag("MainCamera").GetComponent<PlayerDataManager>();
	}
	/// <summary>
	/// Waits 0.2 s for the box to appear, asserts the continue click landed, then steps once so the
	/// click takes effect; a missing box fails the test here.
	/// </summary>
	static void Close() { Host.Run(0.2f, 0.05f); Assert.True(Host.Click("MessageContinueButton")); Host.Step(0.05f); }
	/// <summary>
	/// Holds the button 0.3 s at each x along row y, then releases at the last x, so a stroke of n
	/// points paints for about n × 0.3 s. It needs at least one x.
	/// </summary>
	static void Stroke(float y, params float[] xs) {
		foreach (float x in xs) { Host.SetMouse(x, y, true); Host.Run(0.3f, 0.05f); }
		Host.SetMouse(xs[xs.Length - 1], y, false); Host.Step(0.05f);
	}
	/// <summary>
	/// Five points, 60 apart, from 400 to 640 on row 280: about 1.5 s of painting.
	/// </summary>
	static void Line() { Stroke(280, 400, 460, 520, 580, 640); }
	/// <summary>
	/// False both for an object that exists but is inactive and for one that is absent.
	/// </summary>
	static bool Shown(string name) { return Host.SceneObjects.Any(g => g.name == name && g.activeInHierarchy); }
	static GameObject Get(string name) { return Host.SceneObjects.First(g => g.name == name); }
	static string Text(string name) { return Get(name).GetComponent<UILabel>().text; }
	/// <summary>
	/// Units are tagged with their team number, so "0" gives the player's units and "1" the
	/// enemies.
	/// </summary>
	static GameObject[] Units(int side) { return GameObject.FindGameObjectsWithTag(side.ToString()); }
	static int Prefs(string key) { return PlayerPrefs.GetInt(key); }
	static void RunToEnd(Action onMessage = null) {
		// Capped at 2000 steps of 0.05 s, i.e. 100 s of game time. It stops at either end screen;
		// if the cap is reached it returns silently and the caller's screen assertions fail
		// instead.
		for (int i = 0; i < 2000 && !Shown("VictoryScreen") && !Shown("LossScreen"); i++) {
			Host.Step(0.05f);
			// onMessage runs after each box is closed, which is how Win and the first test paint
			// the next wave.
			if (Shown("MessageContinueButton")) { Close(); onMessage?.Invoke(); }
		}
	}
	// Plays World 1 Level 1 (waves of 3 and 4 Grunts) with a line of Brawlers per wave; `last` runs once the last wave is painted.
	void Win(Action last = null) {
		Level("World_1_Level_1");
		// The first Close dismisses the level title, the second the wave 1 announcement, as the
		// next test spells out.
		Close(); Close();
		Line();
		RunToEnd(() => { Line(); last?.Invoke(); });
	}

	[Fact]
	public void AWonLevelRecordsItsProgressAndTheVictoryScreenLeadsToTheMenu() {
		Level("World_1_Level_1");
		// A single step is enough for the starting paint of 1000 to be in place before any message
		// shows.
		Host.Step(0.05f);
		Assert.Equal(1000, data.playerData[0].currency);
		Host.Run(0.2f, 0.05f);
		Assert.StartsWith("World 1 - Level 1", Text("MessageText"));
		Close();
		Assert.Equal("Wave 1 of 2: 3 Grunts!", Text("MessageText"));
		Close();
		Line();
		// One five-point line spawns more than five units, so units are placed along the stroke
		// rather than one per point.
		Assert.True(Units(0).Length > 5);
		RunToEnd(Line);
		Assert.True(Shown("VictoryScreen"));
		Assert.False(Shown("LossScreen"));
		// Full HP at the end gives "100%", a rating of 3 and 200 coins.
		Assert.Equal("100%", Text("VictoryHPPercentage"));
		Assert.Equal(1, Prefs("BattleBrushCampaignWorld1CurrentLevel"));
		Assert.Equal(3, Prefs("BattleBrushCampaignWorld1Level1Rating"));
		Assert.Equal(200, Prefs("BattleBrushPlayerCoinTotal"));
		// BaseMenuScreen 1 with CurrentMenuWorld 1 makes the next menu load open World 1's level
		// select.
		Assert.Equal(1, Prefs("BaseMenuScreen"));
		Assert.Equal(1, Prefs("BattleBrush_CurrentMenuWorld"));
		Assert.Contains("World_1_Level_1_End {StarCount=3, Wave=2/2}", log);
		Assert.Single(log, l => l.StartsWith("Unit_"));	// the painted unit only: empty slots report nothing
		Assert.StartsWith("Unit_Brawler_Used {NumberCreated=", log.Find(l => l.StartsWith("Unit_")));
		Assert.True(Host.Click("VictoryMenuButton"));
		Host.Step(0.05f);
		Assert.Equal("MainMenu", Application.loadedLevelName);
	}

	[Fact]
	public void OneUnitThenNothingLosesTheLevelAsEachEnemyAtTheBaseTakesItsDamage() {
		Level("World_1_Level_1");
		Close(); Close();
		// A single point gives exactly one unit, which cannot hold both waves back.
		Stroke(280, 500);
		Assert.Single(Units(0));
		UnitManager units = data.GetComponent<UnitManager>();
		int hp = 100, hits = 0;
		for (int i = 0; i < 2000 && !Shown("LossScreen") && !Shown("VictoryScreen"); i++) {
			// Counting enemies before each step lets a drop in HP be matched to the Grunts that
			// vanished in that same step; for example, two Grunts arriving together take 40.
			int before = units.GetUnits(1).Length;
			Host.Step(0.05f);
			if (data.playerData[0].currentHP != hp) {
				// each Grunt that reaches Base0 takes its damageToEnemyBase (20) and is gone
				Assert.Equal(20 * (before - units.GetUnits(1).Length), hp - data.playerData[0].currentHP);
				hp = data.playerData[0].currentHP; hits++;
			}
			if (Shown("MessageContinueButton")) Close();
		}
		// From 100 HP at 20 a Grunt, reaching 0 needs at least five Grunts, arriving over at least
		// two separate steps.
		Assert.True(hits >= 2 && hp <= 0);
		Assert.True(Shown("LossScreen"));
		Assert.False(Shown("VictoryScreen"));
		// A loss writes no progress, rating or coins, but still points the menu back at the level
		// select.
		Assert.Equal(0, Prefs("BattleBrushCampaignWorld1CurrentLevel"));
		Assert.Equal(0, Prefs("BattleBrushCampaignWorld1Level1Rating"));
		Assert.Equal(0, Prefs("BattleBrushPlayerCoinTotal"));
		Assert.Equal(1, Prefs("BaseMenuScreen"));
		Assert.Contains("World_1_Level_1_End {StarCount=0, Wave=2/2}", log);
		Assert.True(Host.Click("LossMenuButton"));
		Host.Step(0.05f);
		Assert.Equal("MainMenu", Application.loadedLevelName);
	}

	// Stars: 3 at full HP, 2 at half or more, 1 below; coins scaled by HP; a level passed before stays passed;
	// a level-up when the units slain since the last one pass its threshold (10 at level 0; the level kills 7 Grunts).
	[Theory]
	[InlineData(100, 0, 0, 3, 200, 0)]
	[InlineData(50, 4, 3, 2, 100, 1)]
	[InlineData(49, 3, 0, 1, 98, 0)]
	public void AWinRatesTheHpLeftAndCountsTheUnitsSlain(int hp, int slainBefore, int passed, int stars, int coins, int level) {
		// Rows: 0+7 = 7 and 3+7 = 10 stay at level 0, while 4+7 = 11 passes the threshold. Hence
		// only the middle row levels up, recording 11 in UnitsKilledUponLevelup. Coins are twice
		// the HP left: 200, 100, 98.
		PlayerPrefs.SetInt("BattleBrushLifetimeUnitsSlain", slainBefore);
		PlayerPrefs.SetInt("BattleBrushCampaignWorld1CurrentLevel", passed);
		// The HP is overwritten after the last wave is painted, so the rating reads the forced
		// value; the run itself loses none.
		Win(() => data.playerData[0].currentHP = hp);
		Assert.True(Shown("VictoryScreen"));
		Assert.Equal(hp + "%", Text("VictoryHPPercentage"));
		Assert.Equal(stars, Prefs("BattleBrushCampaignWorld1Level1Rating"));
		// VictoryStarsWin1 to VictoryStarsWin3 are shown exactly for i ≤ stars; for example, stars
		// 2 gives true, true, false.
		Assert.Equal(Enumerable.Range(1, 3).Select(i => i <= stars), Enumerable.Range(1, 3).Select(i => Shown("VictoryStarsWin" + i)));
		// A level already passed (3 in the middle row) is not lowered to 1.
		Assert.Equal(Math.Max(1, passed), Prefs("BattleBrushCampaignWorld1CurrentLevel"));
		Assert.Equal(coins, Prefs("BattleBrushPlayerCoinTotal"));
		Assert.Equal(slainBefore + 7, Prefs("BattleBrushLifetimeUnitsSlain"));
		Assert.Equal(level, Prefs("BattleBrushCurrentPlayerLevel"));
		// Both the saved limit and the live maxCurrency grow by playerPaintTotalPerLevel per level
		// gained.
		Assert.Equal(1000 + level * PlayerLevelConstants.playerPaintTotalPerLevel, Prefs("BattleBrush_Player_PaintLimit"));
		Assert.Equal(1000 + level * PlayerLevelConstants.playerPaintTotalPerLevel, data.playerData[0].maxCurrency);
		Assert.Equal(level == 1 ? 11 : 0, Prefs("BattleBrushUnitsKilledUponLevelup"));
		Assert.Equal(level == 1, log.Contains("PlayerLevelReached_1"));
	}

	[Fact]
	public void PaintingSpawnsTheChosenUnitAlongTheStrokeWhilePaintLasts() {
		Level("World_1_Level_1", 1);
		Close(); Close();
		SpawnController spawn = data.GetComponent<SpawnController>();
		// The third slot, given -1 by Level, shows "Locked".
		Assert.Equal("Locked", Text("UnitCost2"));
		GameObject[] enemies = Units(1);
		float z = enemies[0].transform.position.z;
		Host.Run(1f, 0.05f);
		// Enemies stand still through a second with nothing painted.
		Assert.Equal(z, enemies[0].transform.position.z);
		Assert.True(Host.Click("UnitButton1"));
		Assert.Equal(1, spawn.currentUnit);
		Assert.True(Shown("UnitSelection1"));
		// At 130 paint two Archers at 60 each fit, leaving 10, which is too little for a third.
		data.playerData[0].currency = 130;
		Host.SetMouse(400, 280, true);
		Host.Run(0.3f, 0.05f);
		Assert.Single(Units(0));
		Assert.Equal("Archer(Clone)", Units(0)[0].name);
		Assert.Equal("-60", Host.SceneObjects.Single(g => g.GetComponent<FloatingText>()).GetComponent<FloatingText>().label.text);
		// Proves the 60 was taken, with a margin of 5 over the remaining 70.
		Assert.True(data.playerData[0].currency < 130 - 60 + 5);
		Assert.False(data.GetComponent<PlayerGUI>().playerPaint.anim.isPlaying);
		Host.SetMouse(480, 280, true);
		Host.Run(0.3f, 0.05f);
		Assert.Equal(2, Units(0).Length);
		Host.SetMouse(560, 280, true);
		Host.Run(0.3f, 0.05f);
		Host.SetMouse(560, 280, false);
		Host.Step(0.05f);
		// The third point spawns nothing because only 10 paint is left; the paint bar's animation
		// starts once painting fails for lack of paint.
		Assert.Equal(2, Units(0).Length);
		Assert.True(data.GetComponent<PlayerGUI>().playerPaint.anim.isPlaying);
		// By now the enemy has started moving toward lower z.
		Assert.True(enemies[0].transform.position.z < z);
		Assert.True(Host.Click("UnitButton0"));
		Assert.Equal(0, spawn.currentUnit);
		Assert.False(Shown("UnitSelection1"));
	}

	[Fact]
	public void ThePauseMenuStopsTimeRestartsAndLeavesForTheLevelSelect() {
		Level("World_2_Level_1");
		Host.Step(0.05f);
		Assert.True(Host.Click("PauseButton"));
		// Pausing sets timeScale to 0, and the next step shows Time.time frozen through a second
		// of Host.Run.
		Assert.Equal(0f, Time.timeScale);
		Assert.True(Shown("PausePanel"));
		Assert.False(Shown("MessageBox"));
		Assert.Contains("PauseLevel {Level=World_2_Level_1}", log);
		float t = Time.time;
		Host.Run(1f, 0.05f);
		Assert.Equal(t, Time.time);
		Assert.True(Host.Click("PauseMuteSfxButton"));
		Assert.True(Host.Click("PauseMuteMusicButton"));
		Assert.True(Shown("SfxMutedIcon") && Shown("MusicMutedIcon"));
		Assert.True(Host.Click("PauseMuteSfxButton"));
		Assert.False(Shown("SfxMutedIcon"));
		Assert.True(Host.Click("PauseResumeButton"));
		Assert.Equal(1f, Time.timeScale);
		Assert.False(Shown("PausePanel"));
		// The message box hidden while paused comes back on resume.
		Assert.True(Shown("MessageBox"));

		PlayerDataManager first = data;
		Host.Click("PauseButton");
		Assert.True(Host.Click("PauseRestartButton"));
		Host.Step(0.05f);
		Assert.Equal(1f, Time.timeScale);
		Assert.Equal("World_2_Level_1", Application.loadedLevelName);
		Assert.Contains("RetryLevel {Level=World_2_Level_1}", log);
		Assert.True(first == null);

		// One step on the reloaded scene before pausing again.
		Host.Step(0.05f);
		Host.Click("PauseButton");
		Assert.True(Host.Click("PauseLevelSelectButton"));
		Host.Step(0.05f);
		Assert.Equal(1f, Time.timeScale);
		Assert.Equal("MainMenu", Application.loadedLevelName);
		// Leaving for the level select sets the same menu prefs a finished level does, pointing at
		// world 2.
		Assert.Equal(1, Prefs("BaseMenuScreen"));
		Assert.Equal(2, Prefs("BattleBrush_CurrentMenuWorld"));
		// Quitting mid-level logs an end event with 0 stars and 0 of 3 waves.
		Assert.Contains("World_2_Level_1_End {StarCount=0, Wave=0/3}", log);
	}
}
