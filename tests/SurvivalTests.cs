/*
 * Runs SurvivorMode from PlayerPrefs seeded as a first run leaves them, then steps until the
 * victory screen shows. The tests check rounds, coins, the high score, slain units and the logged
 * end event. Start writes the prefs, loads the scene, caches PlayerDataManager and dismisses the
 * opening message. RunToEnd steps up to 8000 times (400 s), calling an optional hook after each
 * step.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

// The SurvivorMode scene of the start, on the PlayerPrefs a first run writes (LoadSceneAsyncOnStart).
public class SurvivalTests : GameTest {
	PlayerDataManager data;

	void Start(int highScore, int coins) {
		PlayerPrefs.SetInt("BattleBrush_HasRunCheck", 1);
		// Unit slot 0 holds unit id 0, and slots 1 to 4 hold -1.
		for (int i = 0; i < 5; i++) PlayerPrefs.SetInt("Player_0_UnitSlot_" + i + "_UnitId", i == 0 ? 0 : -1);
		PlayerPrefs.SetInt("BattleBrush_Player_PaintLimit", PlayerLevelConstants.playerStartingPaintTotal);
		PlayerPrefs.SetInt("BattleBrushSurvivalModeHighScore", highScore);
		PlayerPrefs.SetInt("BattleBrushPlayerCoinTotal", coins);
		Host.LoadScene("SurvivorMode");
		data = GameObject.FindGameObjectWithTag("MainCamera").GetComponent<PlayerDataManager>();
		Host.Run(0.2f, 0.05f);
		Assert.True(Host.Click("MessageContinueButton"));
		Host.Step(0.05f);
	}
	/// <summary>
	/// A name counts as shown only when its object is active in the hierarchy, so an inactive
	/// parent hides it.
	/// </summary>
	static bool Shown(string name) { return Host.SceneObjects.Any(g => g.name == name && g.activeInHierarchy); }
	static string Text(string name) { return Host.SceneObjects.First(g => g.name == name).GetComponent<UILabel>().text; }
	static void RunToEnd(Action step = null) {
		for (int i = 0; i < 8000 && !Shown("VictoryScreen"); i++) { Host.Step(0.05f); step?.Invoke(); }
		Assert.True(Shown("VictoryScreen"));
	}

	[Fact]
	public void ARunEndsWhenTheBaseFallsWithRoundsSurvivedCoinsAndAHighScore() {
		// A high score of 0 means any run beats it. Coins start at 40 and gain 5 per round, so 3
		// rounds give 55.
		Start(0, 40);
		foreach (float x in new[] { 400f, 460f, 520f, 580f, 640f }) { Host.SetMouse(x, 280, true); Host.Run(0.3f, 0.05f); }
		Host.SetMouse(640, 280, false);
		RunToEnd();
		Assert.True(data.playerData[0].currentHP <= 0);
		int rounds = int.Parse(Text("VictoryLevelName"));
		Assert.True(rounds >= 2, "rounds " + rounds);
		Assert.Equal("You survived " + rounds + " Rounds!\n\nA new high score!", Text("VictoryHPPercentage"));
		Assert.Equal((5 * rounds).ToString(), Text("VictoryGoldEarned"));
		Assert.Equal(40 + 5 * rounds, PlayerPrefs.GetInt("BattleBrushPlayerCoinTotal"));
		Assert.Equal(rounds, PlayerPrefs.GetInt("BattleBrushSurvivalModeHighScore"));
		Assert.Equal(rounds.ToString(), Text("HighScoreTrackerText"));
		int slain = data.GetComponent<UnitManager>().GetTotalUnitsSlain();
		Assert.True(slain > 0);
		// The lifetime slain count saved to prefs equals the unit manager's count for this run.
		Assert.Equal(slain, PlayerPrefs.GetInt("BattleBrushLifetimeUnitsSlain"));
		Assert.Equal(0, PlayerPrefs.GetInt("BaseMenuScreen"));
		Assert.Contains(log, l => l.StartsWith("SurvivorModeEnd {WaveAchieved=1-4, TotalIncome=1-99, Quit=0}"));
		Assert.True(Host.Click("VictoryMenuButton"));
		Host.Step(0.05f);
		Assert.Equal("MainMenu", Application.loadedLevelName);
	}

	// Each easy formation once, then each medium one (in the order Start shuffled them), then hard ones at random.
	[Fact]
	public void WavesFieldEachEasyThenEachMediumFormationThenHardOnes() {
		Host.LoadScene("SurvivorMode");
		Host.Step();
		AiFormationSpawner ai = GameObject.FindGameObjectWithTag("MainCamera").GetComponent<AiFormationSpawner>();
		List<string> fielded = new List<string>();
		for (int i = 0; i < 11; i++) {
			ai.SpawnNextWave();
			fielded.Add(Host.SceneObjects.Last(g => g.name.StartsWith("Formation ")).name);
		}
		Assert.Equal(ai.easyFormations.Concat(ai.mediumFormations).Select(f => f.name + "(Clone)"), fielded.Take(10));
		Assert.Contains(fielded[10], ai.hardFormations.Select(f => f.name + "(Clone)"));
		Assert.Equal(new[] { 5, 5, 1 }, new[] { 0, 1, 2 }.Select(ai.GetWaveDifficultyCount));
	}

	// Waves 1-5 are easy (5 coins each), 6-10 medium (50), then hard (500); the high score is kept only when beaten.
	// The base holds until the wave counter reaches `rounds`; then the next Grunt at the base ends the run.
	[Theory]
	[InlineData(1, 0, 5, 1, true)]
	[InlineData(6, 6, 75, 6, false)]
	[InlineData(11, 10, 775, 11, true)]
	public void TheRewardCountsEachTierAndTheHighScoreIsKeptWhenBeaten(int rounds, int highScore, int reward, int kept, bool beaten) {
		// HP is made huge so the base holds. Once the wave counter shows rounds, each step cuts HP
		// to at most 1 so the next hit ends the run.
		Start(highScore, 100);
		data.playerData[0].currentHP = 100000;
		RunToEnd(() => { if (Text("WaveTrackerText") == rounds.ToString()) data.playerData[0].currentHP = Math.Min(1, data.playerData[0].currentHP); });
		Assert.Equal(rounds.ToString(), Text("VictoryLevelName"));
		// Rewards per tier: 11 rounds give 5×5 + 5×50 + 500 = 775, and 6 rounds give 25 + 50 = 75.
		// Six rounds against a high score of 6 do not beat it, so 6 is kept.
		Assert.Equal(100 + reward, PlayerPrefs.GetInt("BattleBrushPlayerCoinTotal"));
		Assert.Equal(kept, PlayerPrefs.GetInt("BattleBrushSurvivalModeHighScore"));
		Assert.EndsWith(beaten ? "A new high score!" : "Try again to beat your high score.", Text("VictoryHPPercentage"));
		Assert.Equal(beaten, Shown("VictoryStarsWin"));
		Assert.Equal(!beaten, Shown("VictoryStarsFail"));
		// Exactly one end event is logged per run.
		Assert.Single(log, l => l.StartsWith("SurvivorModeEnd {"));
	}
}
