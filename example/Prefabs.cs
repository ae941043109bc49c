/*
 * Builds the game's prefabs in code and hands them out through static fields and accessors. Build
 * runs once and is guarded by the field built. It makes the shared pieces first (indicator,
 * effects, splat, floating text, projectiles), because MakeUnit and the unit stats refer to them.
 * The player and AI units come after those. MakeUnitList, LevelNameHolder and Formation each call
 * Build first, so callers need no set-up order. Formations are cached by their row text. AiUnit
 * and AiUnitName turn a formation letter into an index through letters, which must stay aligned
 * with aiUnits and aiNames.
 */
using System.Collections.Generic;
using UnityEngine;

// The game's prefabs, built in code as the editor would hold them: objects outside the scene that the scripts
// Instantiate (units, formations, projectiles, effects, the level name holder). Art and sound are blank
// placeholders. Built once; rebuilt after Host.Reset destroys them.
public static class Prefabs {
	static GameObject built;	// the first prefab made: gone means all are gone
	/// <summary>
	/// Formation cache keyed by the exact row text. An entry can outlive its object, which
	/// Formation checks. It is cleared on every rebuild.
	/// </summary>
	static readonly Dictionary<string, GameObject> formations = new Dictionary<string, GameObject>();

	/// <summary>
	/// Set by Build; these fields are null until it has run.
	/// </summary>
	public static GameObject floatingText, paintMark, levelNameHolder, item;
	public static GameObject indicator, damagedEffect, healedEffect, spawnEffect, formingBlot, splat, splatSphere, buffParticle, debuffParticle,
		arrow, healOrb, buffOrb, boulder, blast, drumPulse, tarPuddle;

	// The player's units in UnitList order, then the units only the AI fields.
	public static GameObject[] palette;
	/// <summary>
	/// paletteNames[i] names palette[i] in MakeUnitList. It must have at least as many entries as
	/// palette (six), or that loop indexes past its end.
	/// </summary>
	public static readonly string[] paletteNames = { "Brawler", "Archer", "Bomber", "Smasher", "Healer", "Catapult" };
	public static GameObject grunt, tarGrunt, brute, volley, drummer, standard;

	/// <summary>
	/// Fills every public prefab field; calling it again while the prefabs exist does nothing.
	/// </summary>
	public static void Build() {
		// Unity's equality makes a destroyed object compare as null, so once the indicator is gone
		// this check fails and the whole set is built again.
		if (built != null) return;
		// Drops formations from an earlier build so that new ones point their spawn points at the
		// new unit prefabs.
		formations.Clear();
		// The indicator is made first so that built is set before anything else; MakeUnit later
		// gives it to every unit.
		built = indicator = Prefab("Indicator");
		Sprite("IndicatorRing", indicator);
		damagedEffect = Effect("DamagedEffect");
		spawnEffect = Effect("SpawnEffect");
		healedEffect = Prefab("HealedEffect");
		formingBlot = Prefab("FormingBlot");
		Sprite("BlotSprite", formingBlot);
		splat = Prefab("Splat");
		Sprite("SplatSprite", splat);
		splat.AddComponent<SplatControls>();
		floatingText = Prefab("FloatingText");
		// The label sits on a child object named "Text", and FloatingText writes to it.
		floatingText.AddComponent<FloatingText>().label = Obj("Text", floatingText).AddComponent<UILabel>();
		splatSphere = Prefab("SplatSphere");
		Obj("SphereMesh", splatSphere).AddComponent<MeshRenderer>();
		splatSphere.AddComponent<SphereControl>();
		buffParticle = Prefab("BuffParticle");
		Sprite("BuffGlow", buffParticle);
		debuffParticle = Prefab("DebuffParticle");
		Sprite("TarDrips", debuffParticle);
		paintMark = Prefab("PaintMark");
		paintMark.AddComponent<SpriteRenderer>();
		levelNameHolder = Prefab("LevelNameHolder");
		levelNameHolder.tag = "LoadLevelName";
		levelNameHolder.AddComponent<LoadLevelNameHolder>();
		item = Prefab("Item");
		item.AddComponent<Item>();

		// Projectiles come before the units because the stats below refer to them. Only the
		// boulder is a sky-drop shot; the others get SimpleProjectile.
		arrow = Projectile("Arrow", false);
		healOrb = Projectile("HealOrb", false);
		buffOrb = Projectile("BuffOrb", false);
		boulder = Projectile("Boulder", true);
		blast = Prefab("Blast");
		drumPulse = Prefab("DrumPulse");
		tarPuddle = Prefab("TarPuddle");
		// The tar puddle is the TarGrunt's attackEffect. It carries a move-speed buff of -0.4, the
		// opposite sign of the StandardBearer's +0.3, lasting 2 s within 1.2 units.
		UnitDebuffArea tar = tarPuddle.AddComponent<UnitDebuffArea>();
		tar.buffsGiven = new[] { Buff(BuffType.Buff_Unit_MoveSpeed, -0.4f) };
		tar.buffParticle = debuffParticle;
		tar.buffTimeout = 2f;
		tar.debuffRange = 1.2f;

		// Player units: cost in paint (a full brush holds PlayerLevelConstants.playerStartingPaintTotal),
		// stars and coins to unlock in the palette.
		palette = new GameObject[6];
		// Array index is the unit id. Unlock cost (0, 500, 750, 1500, 2000, 3000) and star
		// threshold (0, 2, 4, 7, 10, 13) rise with the index; only the Brawler needs neither.
		palette[0] = MakeUnit("Brawler", Unit.AttackStyle.Melee_Basic, new Color(0.2f, 0.45f, 1f), "Sturdy fighter, first into the fray.",
			new UnitStats { size = 1f, moveSpeed = 1.5f, defenseDistance = 4f, maxHealth = 40, attackDmg = 8, attackSpeed = 1f, attackRange = 1.6f,
				damageToEnemyBase = 10, killPaintReward = 10, unitPaintCost = 50, unitUnlockCost = 0, unitStarAvailabilityThresh = 0, spawnRate = 0.4f });
		// SimpleProjectile lifts a shot by lob*4*t*(1-t), so a lob of 1 gives an arc 1 unit high
		// at mid-flight (t = 0.5).
		palette[1] = MakeUnit("Archer", Unit.AttackStyle.Projectile_Basic, new Color(0.2f, 0.8f, 0.3f), "Shoots arrows from behind the lines.",
			new UnitStats { size = 1f, moveSpeed = 1.2f, defenseDistance = 6f, maxHealth = 25, attackDmg = 6, attackSpeed = 1.2f, attackRange = 6f, minRange = 1f,
				damageToEnemyBase = 10, killPaintReward = 10, unitPaintCost = 60, unitUnlockCost = 500, unitStarAvailabilityThresh = 2, spawnRate = 0.4f,
				projectile = arrow, projectileSpeed = 12f, projectileLob = 1f });
		// No projectile, so MakeUnit adds no FirePoint; blast is its attackEffect and aoeRange 2
		// is its burst reach.
		palette[2] = MakeUnit("Bomber", Unit.AttackStyle.Melee_Suicide, new Color(1f, 0.55f, 0.1f), "Runs in and bursts, hurting everything around.",
			new UnitStats { size = 1f, moveSpeed = 2.2f, defenseDistance = 5f, maxHealth = 20, attackDmg = 30, attackSpeed = 1f, attackRange = 1.4f, aoeRange = 2f,
				damageToEnemyBase = 15, killPaintReward = 10, unitPaintCost = 60, unitUnlockCost = 750, unitStarAvailabilityThresh = 4, spawnRate = 0.4f,
				attackEffect = blast });
		// Size 1.4 gives a body radius of 0.7 in MakeUnit.
		palette[3] = MakeUnit("Smasher", Unit.AttackStyle.Melee_AOE, new Color(0.6f, 0.25f, 0.85f), "Slow and tough; each swing hits all in front.",
			new UnitStats { size = 1.4f, moveSpeed = 1f, defenseDistance = 4f, maxHealth = 80, attackDmg = 10, attackSpeed = 1.5f, attackRange = 1.8f, aoeRange = 1.8f,
				damageToEnemyBase = 25, killPaintReward = 20, unitPaintCost = 120, unitUnlockCost = 1500, unitStarAvailabilityThresh = 7, spawnRate = 0.5f });
		// One of only two units with canHitBehind set; the other is the StandardBearer.
		palette[4] = MakeUnit("Healer", Unit.AttackStyle.Healer_Basic, new Color(1f, 0.95f, 0.5f), "Mends wounded allies, two at a time.",
			new UnitStats { size = 1f, moveSpeed = 1.2f, defenseDistance = 5f, maxHealth = 25, attackDmg = 6, attackSpeed = 1.5f, attackRange = 5f, aoeRange = 3f,
				canHitBehind = true, damageToEnemyBase = 5, killPaintReward = 10, unitPaintCost = 80, unitUnlockCost = 2000, unitStarAvailabilityThresh = 10,
				spawnRate = 0.4f, projectile = healOrb, projectileCount = 2, projectileSpeed = 10f, projectileLob = 0.5f });
		// The boulder is an AoeSkyDropProjectile. It hits units within aoeRange plus half their
		// size of the landing point: for a size-1 target, 1.5 + 0.5 = 2 units.
		palette[5] = MakeUnit("Catapult", Unit.AttackStyle.Projectile_SkyDropAOE, new Color(0.55f, 0.35f, 0.2f), "Drops boulders far away; slow to reload.",
			new UnitStats { size = 1.2f, moveSpeed = 0.8f, defenseDistance = 8f, maxHealth = 35, attackDmg = 12, attackSpeed = 2.5f, attackRange = 8f, minRange = 2f,
				aoeRange = 1.5f, aoeOnImpact = true, damageToEnemyBase = 20, killPaintReward = 15, unitPaintCost = 150, unitUnlockCost = 3000,
				unitStarAvailabilityThresh = 13, spawnRate = 0.5f, projectile = boulder, projectileSpeed = 14f });

		// AI units (the AI also fields the Archer, Bomber, Healer and Catapult above).
		grunt = MakeUnit("Grunt", Unit.AttackStyle.Melee_Basic, new Color(0.85f, 0.25f, 0.2f), "Plain foot soldier.",
			new UnitStats { size = 1f, moveSpeed = 1.3f, defenseDistance = 4f, maxHealth = 30, attackDmg = 6, attackSpeed = 1f, attackRange = 1.6f,
				damageToEnemyBase = 20, killPaintReward = 10, unitPaintCost = 40 });
		// AI units set no unlock cost or star threshold, so those fields keep their defaults.
		tarGrunt = MakeUnit("TarGrunt", Unit.AttackStyle.Melee_Basic, new Color(0.3f, 0.3f, 0.3f), "Each blow leaves tar that slows the enemy.",
			new UnitStats { size = 1f, moveSpeed = 1.3f, defenseDistance = 4f, maxHealth = 35, attackDmg = 6, attackSpeed = 1f, attackRange = 1.6f,
				damageToEnemyBase = 20, killPaintReward = 10, unitPaintCost = 50, attackEffect = tarPuddle });
		brute = MakeUnit("Brute", Unit.AttackStyle.Melee_AOE, new Color(0.6f, 0.1f, 0.1f), "Big, slow, hits everything in front.",
			new UnitStats { size = 1.4f, moveSpeed = 0.9f, defenseDistance = 4f, maxHealth = 70, attackDmg = 9, attackSpeed = 1.5f, attackRange = 1.8f, aoeRange = 1.6f,
				damageToEnemyBase = 30, killPaintReward = 20, unitPaintCost = 100 });
		// projectileCount 3 with the same arrow prefab the Archer uses.
		volley = MakeUnit("VolleyArcher", Unit.AttackStyle.Projectile_Multishot, new Color(0.9f, 0.5f, 0.6f), "Looses three arrows at once.",
			new UnitStats { size = 1f, moveSpeed = 1.1f, defenseDistance = 6f, maxHealth = 25, attackDmg = 4, attackSpeed = 1.5f, attackRange = 5.5f, minRange = 1f,
				aoeRange = 3f, damageToEnemyBase = 15, killPaintReward = 10, unitPaintCost = 80, projectile = arrow, projectileCount = 3, projectileSpeed = 12f, projectileLob = 1f });
		// It sets no attackDmg, attackSpeed or attackRange. Its effect is the drumPulse plus a
		// 0.25 attack-damage buff lasting 3 s.
		drummer = MakeUnit("Drummer", Unit.AttackStyle.Buffer_AoE, new Color(0.95f, 0.8f, 0.1f), "Its drum makes allies nearby hit harder.",
			new UnitStats { size = 1f, moveSpeed = 1.2f, defenseDistance = 4f, maxHealth = 30, aoeRange = 3f, damageToEnemyBase = 10, killPaintReward = 10,
				unitPaintCost = 70, attackEffect = drumPulse, buffParticle = buffParticle, buffTimeout = 3f,
				buffsGiven = new[] { Buff(BuffType.Buff_Unit_AttackDamage, 0.25f) } });
		// It gives two buffs at once: +0.3 move speed and +0.2 attack speed, each lasting 3 s.
		standard = MakeUnit("StandardBearer", Unit.AttackStyle.Buffer_Ranged, new Color(0.2f, 0.7f, 0.9f), "Its banner hurries allies on.",
			new UnitStats { size = 1f, moveSpeed = 1.2f, defenseDistance = 4f, maxHealth = 30, attackSpeed = 2f, attackRange = 4f, aoeRange = 3f, canHitBehind = true,
				damageToEnemyBase = 10, killPaintReward = 10, unitPaintCost = 70, projectile = buffOrb, projectileCount = 2, projectileSpeed = 10f,
				buffParticle = buffParticle, buffTimeout = 3f,
				buffsGiven = new[] { Buff(BuffType.Buff_Unit_MoveSpeed, 0.3f), Buff(BuffType.Buff_Unit_AttackSpeed, 0.2f) } });
		// Order must match the letters string "GTBASMCVDF". For example 'M' is index 5, so
		// palette[4], the Healer. The Brawler and Smasher have no letter.
		aiUnits = new[] { grunt, tarGrunt, brute, palette[1], palette[2], palette[4], palette[5], volley, drummer, standard };

		// The player's units form from a blot of paint.
		foreach (GameObject p in palette) {
			// Only palette units get the blot and spawn effect; the AI unit prefabs leave them
			// unset.
			p.GetComponent<Unit>().unitFormingBlot = formingBlot;
			p.GetComponent<Unit>().unitSpawningEffect = spawnEffect;
		}
	}

	// A new scene object "UnitList" holding the player's units, in id order (the ids PlayerPrefs store).
	public static UnitList MakeUnitList() {
		// Build first, so palette exists even when this is the first call into the class.
		Build();
		// A plain scene object, not a prefab; each call adds another one.
		UnitList list = new GameObject("UnitList").AddComponent<UnitList>();
		list.unitList = new UnitData[palette.Length];
		// The id stored for a unit is its palette index.
		for (int i = 0; i < palette.Length; i++) list.unitList[i] = new UnitData { prefab = palette[i], name = paletteNames[i] };
		return list;
	}

	public static GameObject LevelNameHolder() { Build(); return levelNameHolder; }

	// An AI formation: each row a line of one kind of unit, the first row in front (rows further back go up
	// the field, +z). A row is written "G4": a letter for the unit, then how many.
	public static GameObject Formation(string rows) {
		// Build first, because the spawn points need aiUnits.
		Build();
		GameObject form;
		// A cached formation whose object was destroyed is not returned; it is made again and
		// replaces the entry below.
		if (formations.TryGetValue(rows, out form) && form != null) return form;
		// The row text goes into the name, for example "Formation G4 A2".
		form = Prefab("Formation " + rows);
		// Owner 1 marks the formation as the AI's.
		form.AddComponent<UnitFormation>().owner = 1;
		// Rows must be separated by single spaces. An empty piece, such as from a double space,
		// makes Substring(1) throw.
		string[] row = rows.Split(' ');
		for (int r = 0; r < row.Length; r++) {
			// Everything after the letter is the count: "G4" gives 4, "A12" gives 12. A non-number
			// throws a FormatException.
			int count = int.Parse(row[r].Substring(1));
			for (int i = 0; i < count; i++) {
				// Centres the row on x = 0 with 1.4 between units and shifts odd rows by 0.7. With
				// a count of 4: row 0 is at -2.1, -0.7, 0.7, 2.1; row 1 is at -1.4, 0, 1.4, 2.8.
				// Rows are 1.2 apart in z.
				float x = (i - (count - 1) * 0.5f) * 1.4f + ((r % 2 == 1) ? 0.7f : 0f);
				Obj("SpawnPoint", form, new Vector3(x, 0f, r * 1.2f)).AddComponent<UnitSpawnPoint>().unitToSpawn = AiUnit(row[r][0]);
			}
		}
		return formations[rows] = form;
	}

	// The AI's units by formation letter.
	const string letters = "GTBASMCVDF";
	/// <summary>
	/// Same order as letters and aiUnits, so one IndexOf serves all three.
	/// </summary>
	static readonly string[] aiNames = { "Grunt", "Tar Grunt", "Brute", "Archer", "Bomber", "Medic", "Catapult", "Volley Archer", "Drummer", "Standard Bearer" };
	/// <summary>
	/// Filled by Build; null before it has run.
	/// </summary>
	static GameObject[] aiUnits;

	/// <summary>
	/// The match is case-sensitive. A letter not in letters gives index -1 and an out-of-range
	/// exception.
	/// </summary>
	public static GameObject AiUnit(char letter) { return aiUnits[letters.IndexOf(letter)]; }
	public static string AiUnitName(char letter, int count) {
		string n = aiNames[letters.IndexOf(letter)];
		// ('G', 1) gives "a Grunt" and ('A', 3) gives "3 Archers". Any count other than 1,
		// including 0, takes the plural form made by adding "s".
		return count == 1 ? "a " + n : count + " " + n + "s";
	}

	/// <summary>
	/// Assembles the components a unit needs and wires it to the shared prefabs, which must already
	/// exist when this runs.
	/// </summary>
	static GameObject MakeUnit(string name, Unit.AttackStyle style, Color color, string description, UnitStats stats) {
		GameObject u = Prefab(name);
		Unit unit = u.AddComponent<Unit>();
		u.AddComponent<UnitStateManager>();
		UnitHealthControl health = u.AddComponent<UnitHealthControl>();
		SphereCollider body = u.AddComponent<SphereCollider>();
		body.isTrigger = true;
		// Half the size, so a size-1.4 unit has radius 0.7; this is the same half-size reach
		// AoeSkyDropProjectile adds.
		body.radius = stats.size * 0.5f;
		u.AddComponent<Rigidbody>();
		GameObject spriteTrans = Obj("SpriteTrans", u);
		// The sprite sits 0.5 up inside SpriteTrans; its own transform becomes
		// spriteScaleModifier.
		GameObject sprite = Obj("Sprite", spriteTrans, new Vector3(0f, 0.5f, 0f));
		sprite.AddComponent<SpriteRenderer>();

		// Leaves an empty array rather than null, so buffsGiven can be looped over without a
		// check.
		if (stats.buffsGiven == null) stats.buffsGiven = new UnitBuff[0];
		// Only units with a projectile get a FirePoint, at local (0, 0.6, 0.3).
		if (stats.projectile) stats.projectileFirePoint = Obj("FirePoint", u, new Vector3(0f, 0.6f, 0.3f));
		unit.attackStyle = style;
		unit.stats = stats;
		unit.unitColor = color;
		unit.description = description;
		unit.indicator = indicator;
		unit.sprite = sprite.AddComponent<Animator>();
		unit.spriteTrans = spriteTrans;
		unit.spriteScaleModifier = sprite.transform;
		unit.splatSphere = splatSphere;
		unit.floatingText = floatingText;
		unit.attackAnimDelay = 0.2f;
		unit.spawnAnimLength = 0.5f;
		// A blank texture; only its name, the unit name plus "Icon", is set.
		unit.guiSprite = new Texture2D { name = name + "Icon" };
		health.damagedEffect = damagedEffect;
		health.healedEffect = healedEffect;
		health.splat = splat;
		return u;
	}

	/// <summary>
	/// skyDrop chooses between AoeSkyDropProjectile and SimpleProjectile.
	/// </summary>
	static GameObject Projectile(string name, bool skyDrop) {
		GameObject p = Prefab(name);
		Sprite(name + "Sprite", p);
		if (skyDrop) p.AddComponent<AoeSkyDropProjectile>();
		else p.AddComponent<SimpleProjectile>();
		return p;
	}

	// A particle burst the code colours (ColorEffect).
	static GameObject Effect(string name) {
		GameObject e = Prefab(name);
		// The ParticleAnimator is added to the same object and handed to ColorEffect.
		e.AddComponent<ColorEffect>().particleAnimator = e.AddComponent<ParticleAnimator>();
		return e;
	}

	static UnitBuff Buff(BuffType type, float percentage) { return new UnitBuff { buffType = type, buffPercentage = percentage }; }

	/// <summary>
	/// Every prefab of this class is created through this one call.
	/// </summary>
	static GameObject Prefab(string name) { return Host.NewPrefab(name); }

	static GameObject Sprite(string name, GameObject parent) {
		GameObject s = Obj(name, parent);
		s.AddComponent<SpriteRenderer>();
		return s;
	}

	// A tappable object: NGUI sends function to target when it is clicked.
	public static UIButtonMessage Button(GameObject g, GameObject target, string function) {
		// The BoxCollider is what lets the object be hit by NGUI's raycast click.
		g.AddComponent<BoxCollider>();
		UIButtonMessage msg = g.AddComponent<UIButtonMessage>();
		msg.target = target;
		msg.functionName = function;
		return msg;
	}

	public static GameObject Obj(string name, GameObject parent) {
		GameObject g = new GameObject(name);
		// With a null or destroyed parent, the object stays at the root.
		if (parent) g.transform.parent = parent.transform;
		return g;
	}

	public static GameObject Obj(string name, GameObject parent, Vector3 localPosition) {
		GameObject g = Obj(name, parent);
		// Set after parenting, so the position is relative to the parent.
		g.transform.localPosition = localPosition;
		return g;
	}
}
