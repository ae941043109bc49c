/*
 * Plays the PassnPlay scene end to end through simulated clicks, mouse strokes and fixed time
 * steps, checking messages, turn hand-overs, lighting fades, combat damage and end-of-game
 * outcomes. Every test calls ToAttackPainting first, because it fills the shared component fields
 * the other helpers read. Until polls a condition while stepping time, and Continue waits for a
 * message and then presses its continue button. Attack and Defend chain these into one painting
 * phase each. Tests either play whole turns or overwrite HP and paint once combat empties, to
 * force a chosen ending.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

// The PassnPlay scene of the start: Blue (player 0) and Red (player 1), 600 paint each per turn; Random.seed 1 makes Blue attack first.
public class PassAndPlayTests : GameTest {
	/// <summary>
	/// These stay null until ToAttackPainting reads them off the main camera of the loaded scene.
	/// </summary>
	PlayerDataManager data; PlayerGUI gui; GameManager game; GameStateController state; ItemManager items;
	/// <summary>
	/// Gives an empty string when no message is showing, so a Contains check cannot match text left
	/// over from an earlier message.
	/// </summary>
	string Msg { get { return gui.GetDisplayingMessage() ? gui.GetMessageText() : ""; } }
	GameStateController.GameState State { get { return state.GetState(); } }
	/// <summary>
	/// Units are tagged with their owner's index as text, so player 0's units carry the tag "0".
	/// </summary>
	static int Units(int p) { return GameObject.FindGameObjectsWithTag(p.ToString()).Length; }
	static int Count<T>() where T : Component { return UnityEngine.Object.FindObjectsOfType<T>().Length; }

	/// <summary>
	/// Steps the host 0.05 s at a time until done holds or max seconds of game time pass, which is
	/// at most 800 steps with the default 40 s. The final assertion checks done once more and
	/// reports the current message when it fails.
	/// </summary>
	void Until(Func<bool> done, string what, float max = 40f) {
		for (float t = 0; t < max && !done(); t += 0.05f) Host.Step(0.05f);
		Assert.True(done(), what + " (message: " + Msg + ")");
	}
	/// <summary>
	/// Fails if the message never shows or if the continue button cannot be clicked.
	/// </summary>
	void Continue(string part) {
		Until(() => Msg.Contains(part), part);
		Assert.True(Host.Click("MessageContinueButton"));
	}
	/// <summary>
	/// Holds the mouse down for 0.3 s at each x along row y so the drag paints, then releases at
	/// the last x and steps once so the release registers. A single x gives one dab.
	/// </summary>
	void Stroke(float y, params float[] xs) {
		foreach (float x in xs) { Host.SetMouse(x, y, true); Host.Run(0.3f); }
		Host.SetMouse(xs[xs.Length - 1], y, false); Host.Step();
	}
	/// <summary>
	/// The extra step lets the button's handler run before callers read messages or state.
	/// </summary>
	void Done() { Assert.True(Host.Click("DonePaintingButton")); Host.Step(); }
	/// <summary>
	/// Clicks through the coin flip, the winner and Blue's painting prompt in that order, then
	/// waits until drawing is enabled.
	/// </summary>
	void ToAttackPainting() {
		Host.LoadScene("PassnPlay");
		GameObject cam = GameObject.FindGameObjectWithTag("MainCamera");
		data = cam.GetComponent<PlayerDataManager>(); gui = cam.GetComponent<PlayerGUI>(); game = cam.GetComponent<GameManager>();
		state = cam.GetComponent<GameStateController>(); items = cam.GetComponent<ItemManager>();
		Continue("Flip a coin to decide");
		Continue("Congratulations: Blue!\nYou get to attack first!");
		Continue("Hello Blue\nPaint in an Attacking Army!");
		Until(game.GetCanDraw, "attack painting");
	}
	/// <summary>
	/// Paints a stroke from x 380 to 660 and waits for at least one unit, because Done refuses
	/// while nothing is painted.
	/// </summary>
	void Attack(int p) {
		Stroke(500, 380, 450, 520, 590, 660);
		Until(() => Units(p) > 0, "attackers painted");
		Done();
	}
	/// <summary>
	/// Waits through the three hand-over messages that name the defender, then paints a single dab
	/// at (500, 200).
	/// </summary>
	void Defend(string name) {
		Continue("Give the device to " + name + ".\nSo that he can Defend!");
		Continue("Hello " + name + " You are defending");
		Continue("Position your units to defend");
		Until(game.GetCanDraw, "defence painting");
		Stroke(200, 500);
		Done();
	}

	[Fact]
	public void TwoPlayersPlayTurnsThroughClicksAndStrokesToAWinnerWhoseMessageReturnsToTheMenu() {
		ToAttackPainting();
		// The starting intensity is the reference for the fade-out and fade-in checks below.
		Light light = Host.SceneObjects.First(g => g.name == "DirectionalLight").GetComponent<Light>();
		float bright = light.intensity;
		Assert.True(bright > 0f);
		Assert.Equal(new[] { 600, 600 }, data.playerData.Select(d => d.currency));
		string[] names = { "Blue", "Red" };
		int attacker = 0, spheres = 0;
		// Up to six turns, with the roles swapping each turn; the loop stops as soon as a WINS!
		// message is showing.
		for (int turn = 0; turn < 6 && !Msg.Contains("WINS!"); turn++) {
			if (turn > 0) {
				Continue("Hello " + names[attacker] + "\nPaint in an Attacking Army!");
				Until(game.GetCanDraw, "attack painting");
			}
			// At the start of each attack the camera faces the same way as the attacker's
			// placement anchor.
			Transform cam = Camera.main.transform, anchor = data.playerData[attacker].unitPlacementAnchor.transform;
			Assert.Equal(anchor.rotation, cam.rotation);
			Attack(attacker);
			// The defender's HP is read before combat so the damage taken can be measured
			// afterwards.
			int defender = 1 - attacker, hp = data.playerData[defender].currentHP;
			Until(() => Msg.Contains("So that he can Defend!"), "switch");
			Assert.Equal(defender, data.currentPlayer);
			Color amb = RenderSettings.ambientLight;
			// During the hand-over the light is below 20% of its starting intensity and the
			// ambient channels sum to less than 0.2.
			Assert.True(light.intensity < 0.2f * bright && amb.r + amb.g + amb.b < 0.2f, "faded out");
			Defend(names[defender]);
			Assert.True(light.intensity > 0.8f * bright, "faded in");
			Until(() => State == GameStateController.GameState.Combat, "combat");
			// Combat is bounded to 1200 steps (60 s). The highest sphere count seen shows that
			// spheres were fired at some point.
			for (int i = 0; i < 1200 && State == GameStateController.GameState.Combat; i++) {
				Host.Step(0.05f);
				spheres = Math.Max(spheres, Count<SphereControl>());
			}
			// spheres of the attackers hit the defender's base; the attacker's base is untouched
			Assert.True(data.playerData[defender].currentHP < hp);
			// HP is lost only in multiples of 10.
			Assert.Equal(0, (hp - data.playerData[defender].currentHP) % 10);
			Until(() => Msg.Contains("WINS!") || Msg.Contains("Turn to attack"), "end of turn");
			if (Msg.Contains("WINS!")) break;
			// The exact hand-over text, with its line breaks, names the next attacker twice.
			Assert.Equal("It is now " + names[defender] + "'s\n Turn to attack\n\nPlease give the device to " + names[defender], Msg);
			Assert.True(Host.Click("MessageContinueButton"));
			attacker = defender;
		}
		Assert.True(spheres > 0);
		// The winner is whichever player still has HP above 0; the next line checks that the other
		// player is at or below 0.
		int winner = data.playerData[0].currentHP > 0 ? 0 : 1;
		Assert.True(data.playerData[1 - winner].currentHP <= 0);
		Assert.Equal(names[winner] + " Has\nDefeated " + names[1 - winner] + "!\n\n" + names[winner] + " WINS!", Msg);
		Assert.True(Host.Click("MessageContinueButton"));
		// Two steps let the menu scene load before its name is checked.
		Host.Step(); Host.Step();
		Assert.Equal("MainMenu", Application.loadedLevelName);
	}

	[Fact]
	public void DonePaintingRefusesWithAMessageWhileNoUnitIsPainted() {
		// Pressing Done with no units shows a refusal. Two seconds later the phase and drawing are
		// unchanged, in attack and then again in defence.
		ToAttackPainting();
		Done();
		Assert.Equal("You have not placed any units!\nPaint in an Attacking Army", Msg);
		Host.Run(2f, 0.05f);
		Assert.Equal(GameStateController.GameState.Attack, State);
		Assert.True(game.GetCanDraw());
		Attack(0);
		Continue("So that he can Defend!");
		Continue("You are defending");
		Continue("Position your units to defend");
		// Blue, now defending, is shown the incoming attackers through player 0's
		// viewAttackingUnitsCamera before drawing is enabled.
		Until(() => data.playerData[0].viewAttackingUnitsCamera.activeSelf, "incoming attack camera");
		Until(game.GetCanDraw, "defence painting");
		Done();
		Assert.Equal("You have not placed any units!\nPaint in a Defending Army", Msg);
		Host.Run(2f, 0.05f);
		Assert.Equal(GameStateController.GameState.Defense, State);
		Assert.True(game.GetCanDraw());
	}

	// Set at the end of combat (no unit nor sphere left), read by the mode's EndCombatPhase.
	[Theory]
	[InlineData(0, 100, 600, 600, "Red Has\nDefeated Blue!\n\nRed WINS!")]
	[InlineData(100, -10, 600, 600, "Blue Has\nDefeated Red!\n\nBlue WINS!")]
	[InlineData(100, 100, 600, 49, "Blue Has\nDefeated Red!\n\nBlue WINS!")]
	[InlineData(100, 100, 0, 600, "Red Has\nDefeated Blue!\n\nRed WINS!")]
	[InlineData(0, 0, 600, 600, "Blue and Red\nHave defeated each other!\n\n TIE GAME!!")]
	[InlineData(100, 100, 10, 40, "Blue and Red\nHave defeated each other!\n\n TIE GAME!!")]
	[InlineData(100, 100, 50, 600, "It is now Red's\n Turn to attack\n\nPlease give the device to Red")]
	public void EndOfTurnGivesAWinnerATieOrTheNextTurnOnAClearedCanvas(int hp0, int hp1, int paint0, int paint1, string message) {
		// The rows fix HP and paint at the end of combat. Paint 49 loses while 50 carries on, and
		// both players out gives a tie, as with paint 10 and 40.
		ToAttackPainting();
		Stroke(500, 500);
		Until(() => Units(0) > 0, "attacker painted");
		Done();
		Defend("Red");
		Until(() => State == GameStateController.GameState.Combat, "combat");
		// Canvas marks are counted at the start of combat. They remain when the game ends, and
		// none are left when a next turn begins.
		int marks = GameObject.FindGameObjectsWithTag("CanvasEffect").Length;
		Assert.True(marks > 0);
		while (State == GameStateController.GameState.Combat) {
			// The values are written only once no unit or sphere remains, and again on each step
			// until the state leaves Combat, so nothing in between can change them.
			if (Units(0) + Units(1) + Count<SphereControl>() == 0) {
				data.playerData[0].currentHP = hp0; data.playerData[1].currentHP = hp1;
				data.playerData[0].currency = paint0; data.playerData[1].currency = paint1;
			}
			Host.Step(0.05f);
		}
		Until(() => Msg != "", "end of turn message");
		Assert.Equal(message, Msg);
		bool next = message.StartsWith("It is now");
		Assert.Equal(next ? 0 : marks, GameObject.FindGameObjectsWithTag("CanvasEffect").Length);
		Assert.True(Host.Click("MessageContinueButton"));
		Host.Step(); Host.Step();
		if (next) {
			Assert.Equal(GameStateController.GameState.Attack, State);
			// A new turn adds 600 paint to each player on top of the forced amounts, so 50 becomes
			// 650.
			Assert.Equal(new[] { paint0 + 600, paint1 + 600 }, data.playerData.Select(d => d.currency));
		} else Assert.Equal("MainMenu", Application.loadedLevelName);
	}

	[Theory]
	[InlineData(ModifierType.Player_Paint, true, 50f, 60, 900, 60)]
	[InlineData(ModifierType.Player_Paint, false, 120f, 60, 720, 60)]
	[InlineData(ModifierType.Player_Hp, false, 20f, 60, 600, 80)]
	[InlineData(ModifierType.Player_Hp, true, 50f, 60, 600, 90)]
	[InlineData(ModifierType.Player_Hp, false, 20f, 90, 600, 100)]
	public void AnItemTappedOnTheFieldAppliesItsOneShotModifierToTheCurrentPlayer(ModifierType type, bool percentage, float value, int hp, int paintAfter, int hpAfter) {
		// Item 1 is given one modifier, and a press and release at one point taps it for player 0
		// with no unit painted and the item removed. The rows: 600 paint +50% = 900, +120 = 720;
		// 60 HP +20 = 80, +50% = 90; 90 +20 stops at 100.
		ToAttackPainting();
		items.itemInfo[items.currentItem = 1].modifiers = new[] { new Modifier { type = type, percentage = percentage, value = value } };
		data.playerData[0].currentHP = hp;
		gui.showingUnits = false;
		Host.SetMouse(500, 500, true); Host.Step();
		Host.SetMouse(500, 500, false); Host.Step();
		Assert.Equal(paintAfter, data.playerData[0].currency);
		Assert.Equal(hpAfter, data.playerData[0].currentHP);
		// Player 1 keeps 600 paint and 100 HP.
		Assert.Equal(new[] { 600, 100 }, new[] { data.playerData[1].currency, data.playerData[1].currentHP });
		Assert.Equal(0, Units(0));
		Assert.Equal(0, Count<Item>());
	}
}
