/*
 * Builds bare units from their components instead of prefabs and drives them by hand. Make
 * assembles a team-tagged object with health, target, sprite, movement and attack parts and fixed
 * stats. Ready lets the units pass their spawn, disables Unit and sets team ids, direction and
 * size on the parts. RunTo then calls target search, attack and movement on one unit each frame
 * until a given time. The tests read positions, health and the sprite animator's flags; the other
 * units only stand still as targets or blockers.
 */
using System.Linq;
using UnityEngine;
using Xunit;

// Units built from parts; the test is their owner (ids, direction, size, and the calls each frame).
public class ComponentUnitTests : GameTest {
	/// <summary>
	/// Static because Make is static. The constructor replaces it each test with a new prefab,
	/// whose clones the healer test counts.
	/// </summary>
	static GameObject healed;
	public ComponentUnitTests() { healed = Host.NewPrefab("Healed"); }

	static GameObject Make(int team, float x, float z, UnitAttackControl.AttackStyle style = UnitAttackControl.AttackStyle.None) {
		GameObject g = null;
		// g is assigned inside the Host.Build callback and read after it returns.
		Host.Build(() => {
			g = new GameObject("Unit" + team);
			g.tag = team.ToString();
			g.transform.position = new Vector3(x, 0f, z);
			Unit u = g.AddComponent<Unit>();
			g.AddComponent<UnitStateManager>();
			g.AddComponent<UnitHealthControl>().healedEffect = healed;
			g.AddComponent<UnitTargetControl>();
			GameObject st = new GameObject("SpriteTrans"), sp = new GameObject("Sprite");
			st.transform.parent = g.transform;
			st.transform.localPosition = Vector3.zero;
			sp.transform.parent = st.transform;
			sp.transform.localPosition = Vector3.zero;
			// Every unit gets 100 max health and size 1.
			u.stats = new UnitStats { maxHealth = 100, size = 1f };
			u.sprite = sp.AddComponent<Animator>();
			u.spriteTrans = st;
			u.spriteScaleModifier = sp.transform;
			u.spawnAnimLength = 0f;
			UnitSpriteControl sc = g.AddComponent<UnitSpriteControl>();
			sc.animator = u.sprite;
			sc.sprite = sp.AddComponent<SpriteRenderer>();
			sc.spriteTrans = st.transform;
			sc.spriteScaleModifier = sp.transform;
			// Only the third entry is non-interruptable, with a length of 0.3 s.
			sc.animInfo = new[] { new AnimInfo { isInterruptable = true }, new AnimInfo { isInterruptable = true }, new AnimInfo { animLen = 0.3f }, new AnimInfo { isInterruptable = true } };
			g.AddComponent<UnitMovementControl>();
			UnitAttackControl a = g.AddComponent<UnitAttackControl>();
			a.attackStyle = style;
			// 10 damage per hit and one attack per second landing 0.3 s after it starts, within 1
			// sideways, 2 forward and an arc of 3.
			a.stats = new AttackStats { attackDmg = 10, attackSpeed = 1f, attackDelay = 0.3f, horiAttackRange = 1f, vertiAttackRange = 2f, attackArcRange = 3f };
		});
		return g;
	}

	// Unit's own state machine needs a battle's managers: after it has spawned, the parts drive the unit.
	static void Ready(float zDir, float size, params GameObject[] units) {
		// Three 0.05 s steps, so units built with spawnAnimLength 0 are past spawning before Unit
		// is disabled.
		Host.Run(0.15f, 0.05f);
		foreach (GameObject g in units) {
			int team = int.Parse(g.tag);
			// With Unit disabled its state machine no longer drives the parts; the state is set to
			// idle here instead.
			g.GetComponent<Unit>().enabled = false;
			g.GetComponent<UnitStateManager>().SetState(UnitStateManager.UnitState.UnitIdle);
			UnitMovementControl m = g.GetComponent<UnitMovementControl>();
			// The enemy id is 1 - team, so only teams 0 and 1 work here.
			m.SetAllyId(team); m.SetEnemyId(1 - team); m.SetZDir(zDir); m.SetSize(size);
			g.GetComponent<UnitAttackControl>().SetAllyId(team);
			g.GetComponent<UnitAttackControl>().SetEnemyId(1 - team);
		}
	}

	/// <summary>
	/// The 0.01 s slack stops float drift in Time.time from adding a step; for example, from 0.15
	/// to 0.65 it runs ten steps.
	/// </summary>
	static void RunTo(float t, GameObject g) {
		UnitAttackControl a = g.GetComponent<UnitAttackControl>();
		UnitMovementControl m = g.GetComponent<UnitMovementControl>();
		while (Time.time < t - 0.01f) {
			a.FindAttackTarget();
			a.Attack();
			// The target is found before SetAttacking, so the unit stops moving in the same frame
			// it finds one.
			m.SetAttacking(a.HasAttackTarget());
			m.Move();
			Host.Step(0.05f);
		}
	}

	static int Hp(GameObject g) { return g.GetComponent<UnitHealthControl>().GetCurHealth(); }
	static bool Moving(GameObject g) { return g.GetComponent<UnitSpriteControl>().animator.GetBool("Moving"); }

	[Fact]
	public void WalksForwardWaitsForAllyInFrontArcAndWalksOnWhenItLeaves() {
		GameObject walker = Make(0, 0f, 0f), behind = Make(0, 0f, -0.8f), ahead = Make(0, 0f, 2.5f);
		walker.GetComponent<UnitMovementControl>().waitsForAllies = true;
		Ready(1f, 2f, walker, behind, ahead);
		RunTo(0.65f, walker);
		// Ten steps moved it 0.5 along +z, i.e. one unit per second with zDir 1.
		Assert.Equal(0.5f, walker.transform.position.z, 2);
		Assert.True(Moving(walker));
		RunTo(3f, walker);
		// It halts short of the ally at 2.5; the ally behind at -0.8 does not hold it back.
		Assert.InRange(walker.transform.position.z, 1.45f, 1.56f);
		Assert.False(Moving(walker));
		// Moving the ally sideways to x = 3 takes it out of the front arc.
		ahead.transform.position = new Vector3(3f, 0f, 2.5f);
		RunTo(3.5f, walker);
		Assert.InRange(walker.transform.position.z, 1.85f, 2.06f);
		Assert.True(Moving(walker));
	}

	[Fact]
	public void AttacksEnemyInFrontColumnAfterDelayEveryAttackSpeedAndStandsStill() {
		GameObject attacker = Make(0, 0f, 0f, UnitAttackControl.AttackStyle.Melee_Basic);
		// foe is 0.5 sideways and 1.5 ahead, within both ranges; wide is 1.3 sideways, past the
		// range of 1; behind is on the wrong side.
		GameObject foe = Make(1, 0.5f, 1.5f), wide = Make(1, 1.3f, 0.3f), behind = Make(1, 0f, -0.5f);
		Ready(1f, 1f, attacker, foe, wide, behind);
		RunTo(1.2f, attacker);
		// No damage yet even though the unit is already attacking: the first hit lands between 1.2
		// s and 1.45 s, then one per second.
		Assert.Equal(100, Hp(foe));
		Assert.True(attacker.GetComponent<UnitSpriteControl>().animator.GetBool("Attacking"));
		RunTo(1.45f, attacker);
		Assert.Equal(90, Hp(foe));
		RunTo(2.2f, attacker);
		Assert.Equal(90, Hp(foe));
		RunTo(2.45f, attacker);
		Assert.Equal(80, Hp(foe));
		RunTo(4.5f, attacker);
		// Four hits by 4.5 s: 100 - 4 × 10.
		Assert.Equal(60, Hp(foe));
		Assert.Equal(100, Hp(wide));
		Assert.Equal(100, Hp(behind));
		Assert.Equal(0f, attacker.transform.position.z, 3);
	}

	[Fact]
	public void HealerHealsHurtAllyAnywhereInArcAndIgnoresFullOnesAndEnemies() {
		GameObject healer = Make(0, 0f, 0f, UnitAttackControl.AttackStyle.Heal_Basic);
		GameObject full = Make(0, 0.5f, 0.5f), hurt = Make(0, -1f, -1f), foe = Make(1, 0f, 1f);
		// zDir 0 keeps the healer where it is.
		Ready(0f, 1f, healer, full, hurt, foe);
		hurt.GetComponent<UnitHealthControl>().ModifyHealth(-25);
		foe.GetComponent<UnitHealthControl>().ModifyHealth(-25);
		RunTo(1.5f, healer);
		// One heal of attackDmg 10 restores 75 to 85.
		Assert.Equal(85, Hp(hurt));
		RunTo(5.5f, healer);
		// Three heals would reach 105, but health stops at the max of 100; the three Healed clones
		// match these three heals.
		Assert.Equal(100, Hp(hurt));
		Assert.Equal(75, Hp(foe));
		Assert.False(healer.GetComponent<UnitAttackControl>().HasAttackTarget());
		Assert.Equal(3, Host.SceneObjects.Count(o => o.name == "Healed(Clone)"));
	}
}
