using System.Linq;
using UnityEngine;
using Xunit;

// Units spawned as the game does (UnitSpawner.AddUnit, or placed before UnitSpawner.Start) in the example's battle
// scenes. In PassnPlay (held at its coin-flip message) units stand idle with their paint reward; Drummers serve as
// targets: they neither attack nor charge.
public class UnitCombatTests : GameTest {
	UnitSpawner spawner; UnitManager units; PlayerDataManager data;

	void Field(string scene, System.Action placeUnits = null) {
		Host.LoadScene(scene);
		GameObject cam = GameObject.FindGameObjectWithTag("MainCamera");
		spawner = cam.GetComponent<UnitSpawner>(); units = cam.GetComponent<UnitManager>(); data = cam.GetComponent<PlayerDataManager>();
		placeUnits?.Invoke();
		Host.Step();
	}
	Unit Add(GameObject prefab, int owner, float x, float z) {
		spawner.AddUnit(prefab, new Vector3(x, 0f, z), owner);
		GameObject[] all = units.GetUnits(owner);
		// This relies on AddUnit appending the new unit to the end of its owner's list, so the
		// last entry is the one just placed.
		return all[all.Length - 1].GetComponent<Unit>();
	}
	static int Hp(Unit u) { return u.GetHealthController().curHealth; }
	static UnitStateManager.UnitState State(Unit u) { return u.GetComponent<UnitStateManager>().GetState(); }
	/// <summary>
	/// Instantiate names copies "&lt;prefab name&gt;(Clone)", which is what these counts match.
	/// </summary>
	static int Kids(Unit u, string name) { return u.GetComponentsInChildren<Transform>().Count(t => t.name == name + "(Clone)"); }
	static int Count(string name) { return Host.SceneObjects.Count(g => g.name == name + "(Clone)"); }
	static void Near(Color want, Color got) {
		// This sums the differences over r, g and b only; alpha is ignored.
		Assert.True(Mathf.Abs(want.r - got.r) + Mathf.Abs(want.g - got.g) + Mathf.Abs(want.b - got.b) < 0.001f, want + " != " + got);
	}
	const UnitStateManager.UnitState Dying = UnitStateManager.UnitState.UnitDying;

	[Fact]
	public void TwoSidesInALevelFightUntilTheLosersAreSlainSplattedAndRemoved() {
		Field("World_1_Level_1");
		for (int k = 0; k < 2; k++) { Host.Run(0.2f, 0.05f); Assert.True(Host.Click("MessageContinueButton")); }
		Host.Run(0.2f, 0.05f);
		Unit[] grunts = units.GetUnits(1).Select(g => g.GetComponent<Unit>()).ToArray();
		Assert.Equal(3, grunts.Length);
		for (int i = 0; i < 3; i++) Add(Prefabs.palette[0], 0, -1.6f + 1.6f * i, -4f);
		bool dying = false; int splats = 0;
		// This stops after 800 steps of 0.05 s (40 s of game time) if player 1 still has units, so
		// the asserts below fail instead of the loop hanging.
		for (int i = 0; i < 800 && units.GetUnits(1).Length > 0; i++) {
			Host.Step(0.05f);
			// The implicit bool of a Unity object is false once destroyed, which skips grunts
			// already removed.
			dying |= grunts.Any(g => g && State(g) == Dying);
			splats = System.Math.Max(splats, Object.FindObjectsOfType<SplatControls>().Length);
		}
		Assert.Empty(units.GetUnits(1));
		// Unity's overloaded == reports destroyed objects as null, so this checks that every
		// grunt's GameObject was destroyed, not just dropped from the list.
		Assert.All(grunts, g => Assert.True(g == null));
		Assert.True(dying);
		Assert.True(splats >= 3, "splats " + splats);
		Assert.Equal(3, units.GetTotalUnitsSlain());
		Assert.Equal(3, units.GetUnits(0).Length);
	}

	[Fact]
	public void MeleeStylesHitTheirTargetAndArea() {
		Field("PassnPlay");
		Unit dummy = Add(Prefabs.drummer, 1, 0f, 1f);
		Add(Prefabs.palette[0], 0, 0f, 0f);
		Add(Prefabs.palette[3], 0, 20f, 0f);
		Unit[] aoe = { Add(Prefabs.drummer, 1, 20f, 1f), Add(Prefabs.drummer, 1, 21f, 1f), Add(Prefabs.drummer, 1, 20f, -1f), Add(Prefabs.drummer, 1, 20f, 3f) };
		Unit bomber = Add(Prefabs.palette[2], 0, 40f, 0f);
		Unit[] blast = { Add(Prefabs.drummer, 1, 40f, 1f), Add(Prefabs.drummer, 1, 41.5f, 0f), Add(Prefabs.drummer, 1, 40f, 3f) };
		Host.Run(1.3f, 0.05f);
		// At 1.3 s no swing has landed yet; by 1.9 s one has: 30 - 22 = 8 attackDmg.
		Assert.Equal(30, Hp(dummy));
		Host.Run(0.6f, 0.05f);
		// Melee_Basic: attackDmg to its target
		Assert.Equal(22, Hp(dummy));
		// Melee_AOE: the target, then every enemy within aoeRange in front (the target among them: hit twice)
		Assert.Equal(new[] { 10, 20, 30, 30 }, aoe.Select(Hp));
		// Melee_Suicide: every enemy within aoeRange around it, then itself
		Assert.Equal(new[] { 0, 0, 30 }, blast.Select(Hp));
		Assert.Equal(0, Hp(bomber));
		Assert.Equal(Dying, State(bomber));
	}

	[Fact]
	public void AUnitPlacedInTheSceneWithoutASpriteHitsASpritelessTargetAgainAndAgain() {
		// a unit already in the scene, tagged Unit, is set up by UnitSpawner.Start on player 1's side (its owner is not "0");
		// this one is a 3D unit (no sprite animator), and its target has no sprite either
		Field("PassnPlay", () => {
			Prefabs.grunt.GetComponent<Unit>().sprite = null;
			Prefabs.drummer.GetComponent<Unit>().sprite = null;
			((GameObject)Object.Instantiate(Prefabs.grunt, new Vector3(0f, 0f, 1f), Quaternion.identity)).tag = "Unit";
		});
		Unit mark = Add(Prefabs.drummer, 0, 0f, 0f);
		Host.Run(3.5f, 0.05f);
		Assert.Equal(6, Hp(mark));
	}

	[Fact]
	public void RangedStylesHitOnArrivalAndHealersMendHurtAlliesOnly() {
		Field("PassnPlay");
		Add(Prefabs.palette[1], 0, 0f, 0f);
		Unit mark = Add(Prefabs.drummer, 1, 0f, 5f);
		Add(Prefabs.volley, 1, 20f, 0f);
		Unit[] volleyed = { Add(Prefabs.drummer, 0, 20f, -4.5f), Add(Prefabs.drummer, 0, 19f, -4.5f), Add(Prefabs.drummer, 0, 21f, -4.5f), Add(Prefabs.drummer, 0, 22f, -4.5f) };
		Add(Prefabs.palette[5], 0, 40f, 0f);
		Unit[] dropped = { Add(Prefabs.drummer, 1, 40f, 6f), Add(Prefabs.drummer, 1, 41f, 6f), Add(Prefabs.drummer, 1, 43f, 6f) };
		Add(Prefabs.palette[4], 0, 60f, 0f);
		// two hurt allies (one behind it), a full one, a hurt enemy
		Unit[] mended = { Add(Prefabs.palette[0], 0, 60f, -2f), Add(Prefabs.palette[0], 0, 62f, -2f), Add(Prefabs.palette[0], 0, 60f, 2f), Add(Prefabs.drummer, 1, 61f, -3f) };
		Host.Step();
		// A step first so health is set up; mended[2] stays full and should receive no heal.
		foreach (Unit u in new[] { mended[0], mended[1], mended[3] }) u.GetHealthController().ModifyHealth(-10);
		Host.Run(1.7f, 0.05f);
		// each shot counts when it lands
		Assert.True(Count("Arrow") > 0 && Count("Boulder") == 1);
		Assert.Equal(30, Hp(mark));
		Assert.Equal(new[] { 30, 30, 30 }, dropped.Select(Hp));
		// Projectile_Multishot: projectileCount shots, at the target and the enemies within aoeRange of it
		Assert.Equal(new[] { 26, 26, 26, 30 }, volleyed.Select(Hp).OrderBy(h => h));
		Host.Run(0.8f, 0.05f);
		// One arrow: 30 - 6 = 24, landing only after its flight.
		Assert.Equal(24, Hp(mark));
		// Projectile_SkyDropAOE: every enemy whose body is within aoeRange of where it lands
		Assert.Equal(new[] { 18, 18, 30 }, dropped.Select(Hp));
		// Healer_Basic with projectileCount 2: a hurt ally in range (behind: canHitBehind) and one more hurt ally near it
		Assert.Equal(new[] { 36, 36, 40, 20 }, mended.Select(Hp));
	}

	[Fact]
	public void TargetsAreInRangeInFrontAndBeyondMinRangeAndEnemiesWithinDefenseDistanceAreCharged() {
		Field("PassnPlay");
		Unit[] archers = new Unit[4], marks = new Unit[4];
		float[] markZ = { 5f, -3f, 0.5f, 7f };	// in range; behind; nearer than minRange; beyond range and defenseDistance
		for (int i = 0; i < 4; i++) { archers[i] = Add(Prefabs.palette[1], 0, 20f * i, 0f); marks[i] = Add(Prefabs.drummer, 1, 20f * i, markZ[i]); }
		Unit charger = Add(Prefabs.palette[0], 0, 80f, 0f), near = Add(Prefabs.drummer, 1, 80f, 3f);
		Unit stayer = Add(Prefabs.palette[0], 0, 100f, 0f), far = Add(Prefabs.drummer, 1, 100f, 4.5f);
		Host.Run(3f, 0.05f);
		Assert.Equal(new[] { 24, 30, 30, 30 }, marks.Select(Hp));
		Assert.Equal(new[] { 0f, 0f, 0f }, new[] { archers[1], archers[3], stayer }.Select(a => a.transform.position.z));
		Assert.True(archers[2].transform.position.z > 0.5f);	// charged past it without a shot
		Assert.True(charger.transform.position.z > 1f && Hp(near) < 30 && Hp(far) == 30);
	}

	[Fact]
	public void BuffsApplyWithTheirParticleStayWhileRefreshedAndTimeOut() {
		Field("PassnPlay");
		UnitStats drums = Prefabs.drummer.GetComponent<Unit>().stats;
		drums.buffsGiven = new[] { drums.buffsGiven[0], new UnitBuff { buffPercentage = 0.25f } };	// the second left at None
		Unit drummer = Add(Prefabs.drummer, 0, 0f, 0f), near = Add(Prefabs.palette[0], 0, 1f, 0f), away = Add(Prefabs.palette[0], 0, 5f, 0f);
		Add(Prefabs.standard, 0, 20f, 0f);
		Unit[] led = { Add(Prefabs.palette[0], 0, 20f, 2f), Add(Prefabs.palette[0], 0, 21f, 2f), Add(Prefabs.palette[0], 0, 20f, -2f) };
		Add(Prefabs.tarGrunt, 1, 40f, 1f);
		Unit slowed = Add(Prefabs.palette[0], 0, 40f, 0f);
		Host.Run(1.2f, 0.05f);
		// Buffer_AoE: +25% attackDmg to allies within aoeRange, with the buff particle
		Assert.Equal(new[] { 10, 8 }, new[] { near.stats.attackDmg, away.stats.attackDmg });
		Assert.Equal(new[] { 1, 0 }, new[] { Kids(near, "BuffParticle"), Kids(away, "BuffParticle") });
		Assert.Equal(new[] { 40, 40 }, new[] { near.GetHealthController().maxHealth, Hp(near) });	// None buffs nothing
		// Buffer_Ranged: moveSpeed +30%, attackSpeed -20% on projectileCount allies (the target and one near it)
		Assert.Equal(new[] { 195, 195, 150 }, led.Select(u => (int)System.Math.Round(u.stats.moveSpeed * 100)));
		Assert.Equal(new[] { 80, 80, 100 }, led.Select(u => (int)System.Math.Round(u.stats.attackSpeed * 100)));
		Assert.Equal(new[] { 1, 1, 0 }, led.Select(u => Kids(u, "BuffParticle")));
		// the TarGrunt's attack effect (UnitDebuffArea aimed by SetTarget): moveSpeed -40% on the enemy under it
		Assert.Equal(0.9f, slowed.stats.moveSpeed, 3);
		Assert.Equal(1, Kids(slowed, "DebuffParticle"));
		Host.Run(1.85f, 0.05f);
		Assert.Equal(1.95f, led[2].stats.moveSpeed, 3);	// next shot: the one behind (canHitBehind)
		// two puddles stack to -80%; the third, that would take moveSpeed to 0 or below, is refused
		Assert.Equal(3, Count("TarPuddle"));
		// 1.5 * (1 - 0.8) = 0.3; a third stack would give 1.5 * (1 - 1.2), below 0.
		Assert.Equal(0.3f, slowed.stats.moveSpeed, 3);
		Assert.Equal(2, Kids(slowed, "DebuffParticle"));
		Host.Run(0.45f, 0.05f);
		// a buff goes at the first check (every aoeBuffCheckThrottle) after setTime + buffTimeout, with its particle
		Assert.Equal(0.9f, slowed.stats.moveSpeed, 3);
		Assert.Equal(1, Kids(slowed, "DebuffParticle"));
		// the drummer's buff, refreshed at each of its pulses, outlasts buffTimeout...
		Assert.Equal(10, near.stats.attackDmg);
		drummer.GetHealthController().ModifyHealth(-1000);
		Host.Run(4.6f, 0.05f);
		// ...and times out once the drummer is gone
		Assert.Equal(8, near.stats.attackDmg);
		Assert.Equal(0, Kids(near, "BuffParticle"));
	}

	[Fact]
	public void HealthDarkensInStepsAndDeathAtZeroRewardsTheOtherPlayer() {
		Field("PassnPlay");
		Unit healer = Add(Prefabs.palette[4], 0, 0f, 0f), grunt = Add(Prefabs.grunt, 1, 20f, 0f);
		Host.Run(1.5f, 0.05f);
		UnitHealthControl h = healer.GetHealthController();
		Color c = Prefabs.palette[4].GetComponent<Unit>().unitColor;
		// a step of colorChangeInterval (25%) off each channel when HP first falls below the next quarter, one step a hit,
		// floored at minHPPercentage of the colour; a heal above the threshold steps back up, capped at maxHealth
		int[] hits = { -5, -4, -2, -11, 100 }, hp = { 20, 16, 14, 3, 25 };
		// From maxHealth 25: -5 gives 20 (80%, no step). -4 gives 16 (64%, one step). -2 gives 14
		// (56%, still above half). -11 gives 3 (one more step, with blue floored at 0.35 of its
		// start). +100 caps at 25 and steps up once: blue 0.175 + 0.25 = 0.425.
		Color step = new Color(0.75f, 0.7f, 0.25f);
		Color[] want = { c, step, step, new Color(0.5f, 0.45f, 0.5f * 0.35f), new Color(0.75f, 0.7f, 0.425f) };
		for (int i = 0; i < hits.Length; i++) {
			h.ModifyHealth(hits[i]);
			Assert.Equal(hp[i], h.curHealth);
			Near(want[i], healer.sprite.GetComponent<SpriteRenderer>().color);
		}
		int paint0 = data.playerData[0].currency, paint1 = data.playerData[1].currency;
		grunt.GetHealthController().ModifyHealth(-100);
		Host.Run(0.3f, 0.05f);
		h.ModifyHealth(-100);
		// A heal after death leaves health at 0.
		h.ModifyHealth(10);
		Assert.Equal(new[] { 0, 0 }, new[] { Hp(healer), Hp(grunt) });
		Assert.Equal(new[] { Dying, Dying }, new[] { State(healer), State(grunt) });
		// The healer's splat (x near 0) takes the unit's base colour, not the darkened one.
		SplatControls splat = Object.FindObjectsOfType<SplatControls>().Single(s => s.transform.position.x < 10f);
		Near(c, splat.GetComponentsInChildren<SpriteRenderer>()[0].color);
		Assert.Equal(2, Object.FindObjectsOfType<SplatControls>().Length);
		// after the dying animation: killPaintReward to the other player, the AI's losses counted, the unit gone
		Host.Run(0.3f, 0.05f);
		// The grunt died 0.3 s before the healer, so only its dying animation has finished.
		Assert.True(grunt == null && healer != null);
		Assert.Equal(new[] { 1, 0 }, new[] { units.GetUnits(0).Length, units.GetUnits(1).Length });
		// Player 0 gains killPaintReward (10) for the grunt.
		Assert.Equal(new[] { paint0 + 10, paint1 }, new[] { data.playerData[0].currency, data.playerData[1].currency });
		Host.Run(0.3f, 0.05f);
		Assert.True(healer == null);
		Assert.Empty(units.GetUnits(0));
		Assert.Equal(new[] { paint0 + 10, paint1 + 10 }, new[] { data.playerData[0].currency, data.playerData[1].currency });
		// Only player 1's loss counts as slain.
		Assert.Equal(1, units.GetTotalUnitsSlain());
	}
}
