/*
 * Shared data types for units: state, death and state-change enums, buff kinds, the
 * Inspector-edited UnitStats block, single buff entries, and a runtime record of the buffs granted
 * by one provider.
 */
using System;
using UnityEngine;
using System.Collections.Generic;


//Enums

public enum UnitState
{
	Idle = 0,
	Moving = 1,
	Attacking = 2,
}

public enum DeathType
{
	Immediate = 1,
	Lerp = 2,
	Animated = 3,
}

public enum StateChangeType
{
	None = 0,
	SwitchOwner = 1,
	Dizzy = 2,
	Freeze = 3,
	Heal = 4,
}

public enum BuffType
{
	None = -1,
	ReduceMoveSpeed = 1,
	IncreaseMoveSpeed = 2,
	ReduceAttackSpeed = 3,
	IncreaseAttackSpeed = 4,
	ReduceAttackDmg = 5,
	IncreaseAttackDmg = 6,
	Buff_Unit_HP = 0, Buff_Unit_AttackDamage = 1, Buff_Unit_AttackRange = 2, Buff_Unit_AttackSpeed = 3, Buff_Unit_MoveSpeed = 4,
}

[Serializable]
public class UnitStats
{
	public float spawnRate;
	public float size;
	public float moveSpeed;
	public float defenseDistance;
	public float horizontalRange = 999f; 
	public int maxHealth;
	public int attackDmg;
	public float attackSpeed;
	public float attackRange;
	public float minRange;
	public float aoeRange;
	public bool aoeOnImpact;
	public int damageToEnemyBase;
	public int killPaintReward;
	public int unitPaintCost;
	public int unitUnlockCost;
	public int unitStarAvailabilityThresh;
	public bool canHitBehind;
	public bool waitsForAll;
	public bool movesWhileAttacking;
	public float blotFadeTime = 0.75f;
	
	public GameObject projectile;
	public GameObject projectileFirePoint;
	public int projectileCount = 1;
	public float projectileSpeed;
	public float projectileLob;

	public UnitBuff[] buffsGiven;
	public GameObject buffParticle;
	public float buffTimeout;

	public GameObject attackEffect;
}

[Serializable]
public class UnitBuff
{
	public BuffType buffType = BuffType.None;
	public float buffPercentage;
	/// <summary>
	/// Private and without SerializeField, so Unity does not save it with the asset. It holds only
	/// what SetOriginalValue last stored at runtime, and is zero until then.
	/// </summary>
	private float originalValue;

	public void SetOriginalValue(float f) {
		originalValue = f;
	}

	public float GetOriginalValue() {
		return originalValue;
	}

}

/// <summary>
/// Plain class, not marked Serializable. It groups the buffs one Unit grants with that unit, a
/// particle object and two timing values.
/// </summary>
public class ActiveUnitBuff
{
	public List<UnitBuff> buffs;
	public Unit buffProvider;
	public float timeOut;
	public float setTime;
	public GameObject buffParticle;
}
