using UnityEngine;
using System.Collections;
using System;

	[System.Serializable]
    public class AttackStats
    {
        //How much damage the unit does per attack 
        public int attackDmg;
        //How much time in between attacks the unit has
        public float attackSpeed;
        //How much time before each attack should be executed
        public float attackDelay;
        //The range of AOE attacks
        public float attackAoERange;
        //The horizontal range the unit can attack
        public float horiAttackRange;
        //The vertical range the unit can attack
        public float vertiAttackRange;
        //The unit won't attack unless the enemy is withtin this range (to prevent ranged units from attacking at near-melee range);
        public float minAttackRange;
        //The arc range used when searching for heal targets
        public float attackArcRange;
        //Attacks can hit behind the unit
        public bool canHitBehind;
        //How fast projectiles move from unit to enemy
        public float projectileSpeed;
        //How should the projectile arch over
        public float projectileLob;
        //Projectiles the unit will fire
        public GameObject projectile;
        //Firepoint where projectiles will come from
        public GameObject projectileFirePoint;
        //How many projectiles will be spawned per attack.
        public int projectileCount = 1;
    }
	
	/// <summary>
	/// Drives one unit's attacks against a single target. Heal_Basic searches allies whose HP is
	/// not full, inside an arc; every other style searches enemies in a front column.
	/// </summary>
	public class UnitAttackControl : MonoBehaviour {

    public enum AttackStyle
    {
        Melee_Basic,
        Projectile_Basic,
        Projectile_SkyDropAOE,
        Heal_Basic,

        None
    }

    public AttackStats stats;
    public AttackStyle attackStyle;

    private Unit attackTarget;
    private Unit unit;
    private UnitTargetControl targetControl;
    private UnitSpriteControl spriteControl;
    private int enemyId;
    private int allyId;
    private float lastAttack;

    public void SetAllyId(int id)
    {
        allyId = id;
    }

    public void SetEnemyId(int id)
    {
        enemyId = id;
    }

    public bool HasAttackTarget()
    {
        return attackTarget != null;
    }

    void Awake()
    {
        unit = GetComponent<Unit>();
        targetControl = GetComponent<UnitTargetControl>();
        spriteControl = GetComponent<UnitSpriteControl>();
    }

    public void FindAttackTarget()
    {
        // An existing target is kept, except with AttackStyle.None, where a new search runs on
        // every call.
        if (attackTarget && attackStyle != AttackStyle.None)
            return;

        // The search shape is set from this unit's ranges before every search. Heal also sets an
        // arc.
        targetControl.SetColumn(stats.horiAttackRange, stats.vertiAttackRange);

        int team = enemyId;
        UnitTargetControl.UnitTargetRestriction restrict = UnitTargetControl.UnitTargetRestriction.None;
        UnitTargetControl.DirectionTargetRestriction direction = UnitTargetControl.DirectionTargetRestriction.Front_Column;

        if (attackStyle == AttackStyle.Heal_Basic)
        {
            team = allyId;
            restrict = UnitTargetControl.UnitTargetRestriction.Hp_NotFull;
            direction = UnitTargetControl.DirectionTargetRestriction.None;
            targetControl.SetArc(stats.attackArcRange);
        }


        attackTarget = targetControl.FindUnitTarget(team, restrict, direction);
    }

    public void Attack()
    {
        if (!attackTarget)
            return;

        // The target is checked again on every call. If it leaves the column or arc, reaches full
        // HP (heal) or comes closer than minAttackRange, it is dropped so FindAttackTarget can
        // choose another.
        if (AttackTargetIsValid())
        {
            spriteControl.LookAtPos(attackTarget.transform.position);
            if (CanAttack())
                StartCoroutine(AttackTarget());
        }
        else
        {
            attackTarget = null;
        }
    }

    IEnumerator AttackTarget()
    {
        spriteControl.SetAttacking(true);

        // The cooldown starts when the attack starts, not when it lands. With attackSpeed 1 and
        // attackDelay 0.3, the next attack can begin just over 1s after this one began.
        lastAttack = Time.time;
        Vector3 targetPos = attackTarget.transform.position;

        if (stats.attackDelay != 0)
            yield return new WaitForSeconds(stats.attackDelay);


        // The target may be destroyed during the delay. Unity's bool check on the object catches
        // this.
        if (attackTarget)
        {
            attackTarget.NotifyAttack(unit);
            switch (attackStyle)
            {
                //MELEE ATTACK
                case AttackStyle.Melee_Basic:
                    // Damage is passed as a negative amount and healing as a positive one.
                    // ModifyHealth uses the sign to choose the effect.
                    attackTarget.GetHealthController().ModifyHealth(-stats.attackDmg);
                    break;

                //PROJECTILE ATTACK
                case AttackStyle.Projectile_Basic:
                    SimpleProjectile proj = ((GameObject)Instantiate(stats.projectile, stats.projectileFirePoint.transform.position, unit.transform.rotation)).GetComponent<SimpleProjectile>();
                    proj.Setup(-stats.attackDmg, attackTarget.GetPosition(), stats.projectileSpeed, stats.projectileLob, attackTarget, unit, 0f);
                    break;

                //SKY-FALL-AOE ATTACK
                case AttackStyle.Projectile_SkyDropAOE:
                    // The projectile spawns 10 units above the target, along this unit's up axis,
                    // and falls onto the target position.
                    AoeSkyDropProjectile proj2 = ((GameObject)Instantiate(stats.projectile, attackTarget.transform.position + unit.transform.up * 10, Quaternion.identity)).GetComponent<AoeSkyDropProjectile>();
                    proj2.Setup(-stats.attackDmg, attackTarget.GetPosition(), stats.projectileSpeed, unit, stats.attackAoERange);
                    break;

                case AttackStyle.Heal_Basic:
                    attackTarget.GetHealthController().ModifyHealth(stats.attackDmg);
                    break;

               default:
                    break;
            }
        }
    }

    private bool CanAttack()
    {
        bool canAtk = false;

        // Both the cooldown and the sprite's readiness must pass. The comparison is strict, so an
        // attack at exactly lastAttack + attackSpeed waits one more call.
        if (lastAttack + stats.attackSpeed < Time.time && spriteControl.CanPlayNewAnim())
            canAtk = true;

        return canAtk;
    }

    private bool AttackTargetIsValid()
    {
        bool canAtk = false;
        
        targetControl.SetColumn(stats.horiAttackRange, stats.vertiAttackRange);

        UnitTargetControl.UnitTargetRestriction restrict = UnitTargetControl.UnitTargetRestriction.None;
        UnitTargetControl.DirectionTargetRestriction direction = UnitTargetControl.DirectionTargetRestriction.Front_Column;

        if (attackStyle == AttackStyle.Heal_Basic)
        {
            restrict = UnitTargetControl.UnitTargetRestriction.Hp_NotFull;
            direction = UnitTargetControl.DirectionTargetRestriction.None;
            targetControl.SetArc(stats.attackArcRange);
        }

        // minAttackRange is a straight-line distance from this unit to the target.
        if (targetControl.MeetsDirectionalRequirements(attackTarget.transform.position, direction) && targetControl.MeetsUnitRequirements(attackTarget, restrict)
            && Vector3.Distance(transform.position, attackTarget.transform.position) >= stats.minAttackRange)
            canAtk = true;

        return canAtk;
    }

}
