/*
 * Runs one battlefield unit as a per-frame state machine: Update reads the state held by
 * UnitStateManager and then moves, waits, charges, attacks, turns into a splat sphere or dies.
 * Update relies on the owner and enemy ids, the managers and the travel direction that SetupUnit
 * stores, and Start begins the SpawnUnit coroutine that locks the unit until its spawn animation
 * ends. Target, blocking-unit and charge searches are throttled by timestamps and read unit lists
 * from UnitManager by owner id. Buffs pass from a provider's BuffUnit into the receiver's
 * activeBuffs list and the per-stat table appliedBuffs, and SetBuffableStat turns that table back
 * into stats values.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Unit : MonoBehaviour
{
    /// <summary>
    /// The numeric order matters: FindAttackTarget and CanAttackUnit compare styles with &lt;,
    /// which splits them into enemy-targeting styles (0 to 5), the healer (6) and buffers (7 and
    /// 8), and leaves None (9) doing nothing.
    /// </summary>
    public enum AttackStyle
    {
        Melee_Basic     = 0,
        Melee_AOE       = 1,
        Melee_Suicide   = 2,
        Projectile_Basic= 3,
        Projectile_SkyDropAOE = 4,
        Projectile_Multishot = 5,
        Healer_Basic    = 6,
        Buffer_AoE      = 7,
        Buffer_Ranged   = 8,
        None            = 9
    }

    /// <summary>
    /// With None, CanAttackUnit always resets the unit and FindAttackTarget returns without
    /// searching.
    /// </summary>
    public AttackStyle attackStyle = AttackStyle.None;
    public UnitStats stats;
    public GameObject indicator;                        // allied indicator
    public Animator sprite;                             // unit sprite's animator to flip the animations
    public string owner = "None";                       // player/AI
    public float searchThrottle = 0.1f;                 // seconds between searches
    public float aoeBuffCheckThrottle = 1.5f;           // seconds between aoe buff searches

    public string description;

    public bool rotateUponFire = false;
    public Color unitColor = Color.black;
    public GameObject splatSphere;                      // sphere generated when unit reaches end zone
    public float maxSplatSphereWaitTime = 2f;           // max amount of time between firing a splat sphere
    public float splatSphereTravelSpeed = 250f;         // speed of splatSphere
    public GameObject spriteTrans;
    public Transform spriteScaleModifier;
    public GameObject floatingText;
    public float attackAnimDelay = 0f;                  // delay before attack is carried out

    /// <summary>
    /// Seconds that SpawnUnit keeps the unit locked, with the Spawning animator flag set, after the
    /// sprite is shown.
    /// </summary>
    public float spawnAnimLength = 0.778f;              
    /// <summary>
    /// Optional; when it is null, SpawnUnit skips the blot grow and shrink phase and the spawn
    /// particle.
    /// </summary>
    public GameObject unitFormingBlot;
    public GameObject unitSpawningEffect;

    public bool colorGUiSprite = true;                  // Color the UI sprite using the unitColor
    public Texture2D guiSprite;
    /// <summary>
    /// Enemy owner id as a string; OnTriggerEnter compares "Base" plus this value with the tags of
    /// colliders it touches.
    /// </summary>
    private string targetTag = "None";
    private string allyTag = "None";
    /// <summary>
    /// Fallback state used by ResetAndRevert and CheckStopCharging; SetupUnit, SetCurrentState and
    /// SetAttackMove overwrite it.
    /// </summary>
    private UnitStateManager.UnitState baseState = UnitStateManager.UnitState.Invalid;

    /// <summary>
    /// When true, CheckStopCharging returns at once, so the unit never drops out of a charge on its
    /// own.
    /// </summary>
    private bool attacking;
    /// <summary>
    /// The last*Search and last*Check fields hold the Time.time of the latest search; each search
    /// is skipped until its throttle has passed, and Start sets them negative so the first search
    /// runs at once.
    /// </summary>
    private float lastAttackTargetSearch;
    private float lastChargeTargetSearch;
    private float lastWaitAllySearch;
    private float lastEnemySearch;
    private float lastAoEBuffCheck;
    private float lastBuffRemovalCheck;
    private PlayerDataManager dataManager;
    private UnitStateManager state;
    private UnitHealthControl health;
    private Unit target;                                //unit target
    private Unit waitTarget;                            //unit waiting for 
    private Unit chargeTarget;                          //unit charging at target
    private Unit lastAttackedBy;                        //unit last attacked by
    private Transform mTransform;
    private Rigidbody mRigidbody;
    /// <summary>
    /// Index into dataManager.playerData and the key passed to UnitManager.GetUnits to fetch
    /// allies.
    /// </summary>
    private int ownerID;
    /// <summary>
    /// Enemy owner id, passed to UnitManager.GetUnits to fetch enemies and sent to melee attack
    /// effects.
    /// </summary>
    private int targetID;
    private UnitManager unitManager;
    private bool animatingAttack;
    /// <summary>
    /// Rotation restored by ResetAndRevert for units without a sprite animator.
    /// </summary>
    private Quaternion originalFacing;
    /// <summary>
    /// Target position at the last range check; CanAttackUnit checks range again only when the
    /// target has moved away from it.
    /// </summary>
    private Vector3 targetPrevPosition;
    /// <summary>
    /// World direction of travel along z, taken from the owner's zDir in playerData; Move
    /// translates along it and LookInDir faces it.
    /// </summary>
    private Vector3 originalForward;
    /// <summary>
    /// Time at which DelayAttack last started an attack; the next attack is allowed once
    /// stats.attackSpeed seconds have passed.
    /// </summary>
    private float lastAttack;
    /// <summary>
    /// Its sign decides what CheckInFront treats as ahead: positive means larger z, negative means
    /// smaller z, and zero accepts every point.
    /// </summary>
    private int dir;
    private GameObject ind;
    /// <summary>
    /// True while SpawnUnit runs; it blocks Move and the start of attacks.
    /// </summary>
    private bool lockUnit = false;
    /// <summary>
    /// Set by RestrictSplatSphereDist; when true, a unit not owned by the local player skips the
    /// enemies-ahead check while attack-moving, so that branch never turns it into a splat sphere.
    /// </summary>
    private bool restrictingSplatSphereDist = false;
    /// <summary>
    /// Indexed by (int)BuffType; SetupBuffLists adds the entries in the order HP, attack damage,
    /// attack range, attack speed, move speed, and each entry keeps the stat's original value and
    /// the summed buff percentage.
    /// </summary>
    private List<UnitBuff> appliedBuffs;
    /// <summary>
    /// One entry per provider currently buffing this unit, holding its start time, timeout and the
    /// attached particle instance.
    /// </summary>
    private List<ActiveUnitBuff> activeBuffs;
    /// <summary>
    /// Applied to spriteScaleModifier to mirror the sprite horizontally when the facing angle is
    /// 180 or more.
    /// </summary>
    private Vector3 invertedSpriteScale;
    private Vector3 baseSpriteScale;

    public void SetBaseState(UnitStateManager.UnitState state) { baseState = state; }
    public void RestrictSplatSphereDist() { restrictingSplatSphereDist = true; }
    public UnitHealthControl GetHealthController() { return health; }
    /// <summary>
    /// Returns false while no UnitStateManager has been found yet; otherwise it defers to the state
    /// manager's own check.
    /// </summary>
    public bool IsActive() { 
        if(state) {
            return state.InActiveState();
        }
        else {
            return false;
        }
    }
    public void ShowIndicator() { ind.SetActive(true); }

    /// <summary>
    /// Gives the unit a new ActiveUnitBuff with a new list of the stats.buffsGiven entries. If this
    /// unit already buffs it, only that buff's timer is restarted, so one provider never stacks its
    /// percentages twice. A null unit is ignored.
    /// </summary>
    public void BuffUnit(Unit unit) {
        if(unit) {
            if(!unit.IsBeingBuffedBy(this)) {
                // create the new active unit buff to be applied.
                ActiveUnitBuff toSend = new ActiveUnitBuff();
                toSend.buffProvider = this;
                toSend.buffParticle = stats.buffParticle;
                toSend.buffs = new List<UnitBuff>();
                for(int i=0;i<stats.buffsGiven.Length;i++) {
                    toSend.buffs.Add(stats.buffsGiven[i]);
                }
                // setTime plus timeOut is the expiry that the receiving unit's Update checks.
                toSend.setTime = Time.time;
                toSend.timeOut = stats.buffTimeout;

                unit.ApplyActiveUnitBuff(toSend);
            }
            else {
                unit.UpdateActiveUnitBuffTimer(this);
            }
        }
    }

    /// <summary>
    /// Sets setTime to now on every active buff from this provider, which pushes back the expiry
    /// that Update checks.
    /// </summary>
    public void UpdateActiveUnitBuffTimer(Unit provider) {
        foreach(ActiveUnitBuff buff in activeBuffs) {
            if(buff.buffProvider != null && buff.buffProvider == provider) {
                buff.setTime = Time.time;
            }
        }
    }

    /// <summary>
    /// All or nothing: if any contained buff fails CanApplyBuff, the method returns with no stat
    /// changed and no particle or list entry created. Otherwise each percentage is added and its
    /// stat recomputed. Then the prefab is instantiated as a child and the buff's field is replaced
    /// with that instance, so TimeoutActiveUnitBuff later destroys the instance and not the prefab.
    /// </summary>
    public void ApplyActiveUnitBuff(ActiveUnitBuff buff) {
        // Makes sure the per-stat table and the active list exist before AddBuff indexes the table
        // and the entry is added.
        if(appliedBuffs == null || appliedBuffs.Count == 0) {
            SetupBuffLists();
        }

        foreach(UnitBuff appliedBuff in buff.buffs) {
            if(!CanApplyBuff(appliedBuff)) {
                return;
            }
        }

        foreach(UnitBuff appliedBuff in buff.buffs) {
            AddBuff(appliedBuff);
        }

        GameObject particle = Instantiate(buff.buffParticle, transform.position, transform.rotation) as GameObject;
        buff.buffParticle = particle;
        buff.buffParticle.transform.parent = transform;
        activeBuffs.Add(buff);
    }

    /// <summary>
    /// Only move-speed buffs are checked: the combined percentage must leave a positive speed.
    /// Example: original 2, existing -0.5 and incoming -0.6 give 2 + 2*(-1.1) = -0.2, so the buff
    /// is refused. Every other buff type passes.
    /// </summary>
    private bool CanApplyBuff(UnitBuff buff) {
        bool canApplyBuff = true;
        if(buff != null && buff.buffType == BuffType.Buff_Unit_MoveSpeed) {
            if(appliedBuffs == null) {
                SetupBuffLists();
            }
            if(appliedBuffs.Count > (int)buff.buffType
                && appliedBuffs.Count > 0
                && appliedBuffs[(int)buff.buffType] != null) {
                float originalValue = appliedBuffs[(int)buff.buffType].GetOriginalValue();
                float value = originalValue + (originalValue*(appliedBuffs[(int)buff.buffType].buffPercentage+buff.buffPercentage));
                if(value <= 0f) {
                    canApplyBuff = false;
                }
            }
        }
        return canApplyBuff;
    }

    /// <summary>
    /// Subtracts each contained percentage and recomputes the stats, destroys the particle instance
    /// and drops the entry; because this removes from activeBuffs, the loop in Update breaks right
    /// after calling it.
    /// </summary>
    public void TimeoutActiveUnitBuff(ActiveUnitBuff buff) {
        foreach(UnitBuff appliedBuff in buff.buffs ) {
            RemoveBuff(appliedBuff);
        }
        Destroy(buff.buffParticle);
        activeBuffs.Remove(buff);
    }

    /// <summary>
    /// True when any active buff comes from this provider; false for a null provider or while the
    /// list does not exist yet.
    /// </summary>
    public bool IsBeingBuffedBy(Unit provider) {
        bool buffed = false;
        if(activeBuffs != null && provider!=null) {
            foreach(ActiveUnitBuff buff in activeBuffs) {
                if(provider && buff.buffProvider!=null && buff.buffProvider == provider) {
                    buffed = true;
                    break;
                }
            }
        }
        return buffed;
    }

    /// <summary>
    /// Adds the percentage to the entry for its type, skipping types outside the table, and then
    /// recomputes that stat from its original value.
    /// </summary>
    public void AddBuff(UnitBuff buff) {
        BuffType buffType = buff.buffType;
        if(appliedBuffs == null) {
            SetupBuffLists();
        }
        if((int)buffType < appliedBuffs.Count && (int)buffType >= 0) {
            appliedBuffs[(int)buffType].buffPercentage += buff.buffPercentage;
        }

        SetBuffableStat(buff.buffType);
    }

    /// <summary>
    /// Recomputes a stat as original times (1 + summed percentage), so repeated buffs never
    /// compound on an already buffed value. Attack speed is an interval between attacks, so its
    /// percentage is subtracted: 1.0 s with +0.25 becomes 0.75 s. HP and damage results are
    /// truncated to int.
    /// </summary>
    public void SetBuffableStat(BuffType buff) {
        switch(buff) {
            case BuffType.Buff_Unit_HP:
            // Current health moves by the change in max health. Example: max 100 with +0.2 becomes
            // 120, so a current health of 50 becomes 70; removing the buff takes the 20 back
            // before CheckOutOfHP runs.
            float oldHealth = health.maxHealth;
            health.maxHealth = (int)appliedBuffs[(int)buff].GetOriginalValue();
            health.maxHealth = (int)(health.maxHealth + health.maxHealth*appliedBuffs[(int)buff].buffPercentage);
            health.curHealth += health.maxHealth - (int)oldHealth;
            health.CheckOutOfHP();
            break;
            case BuffType.Buff_Unit_AttackDamage:
            stats.attackDmg = (int)appliedBuffs[(int)buff].GetOriginalValue();
            stats.attackDmg = (int)(stats.attackDmg + stats.attackDmg*appliedBuffs[(int)buff].buffPercentage);
            break;
            case BuffType.Buff_Unit_AttackRange:
            stats.attackRange = appliedBuffs[(int)buff].GetOriginalValue();
            stats.attackRange = (stats.attackRange + stats.attackRange*appliedBuffs[(int)buff].buffPercentage);
            break;
            case BuffType.Buff_Unit_AttackSpeed:
            if(appliedBuffs.Count>(int)buff) {
                stats.attackSpeed = appliedBuffs[(int)buff].GetOriginalValue();
                stats.attackSpeed = (stats.attackSpeed - stats.attackSpeed*appliedBuffs[(int)buff].buffPercentage);
            }
            break;
            case BuffType.Buff_Unit_MoveSpeed:
            stats.moveSpeed = appliedBuffs[(int)buff].GetOriginalValue();
            stats.moveSpeed = (stats.moveSpeed + stats.moveSpeed*appliedBuffs[(int)buff].buffPercentage);
            break;
        }
    }

    /// <summary>
    /// Mirror of AddBuff: subtracts the percentage and recomputes, so a stat returns to its
    /// original value once every matching percentage has been removed.
    /// </summary>
    public void RemoveBuff(UnitBuff buff) {
        if(appliedBuffs.Count == 0) {
            SetupBuffLists();
        }
        BuffType buffType = buff.buffType;
        if((int)buffType < appliedBuffs.Count && (int)buffType >= 0) {
            appliedBuffs[(int)buffType].buffPercentage -= buff.buffPercentage;
        }

        SetBuffableStat(buff.buffType);
    }

    /// <summary>
    /// Stores the owner and enemy ids, the managers and the travel direction. It tags the collider
    /// with the owner id so that tag comparisons elsewhere tell allies from enemies, builds the
    /// indicator and prepares the sprite. Owner 1 gets a darker unitColor.
    /// </summary>
    public void SetupUnit(int ownerName, int enemyId, int unitDir, bool attack, UnitStateManager.UnitState initialState, PlayerDataManager dataMan, UnitManager unitMan) {
        if(ownerName == 1) {
            // Each channel is scaled to 70%, e.g. (1.0, 0.5, 0) becomes (0.7, 0.35, 0); the new
            // Color has full alpha.
            float r = Mathf.Clamp(unitColor.r*0.7f, 0f, 1f);
            float g = Mathf.Clamp(unitColor.g*0.7f, 0f, 1f);
            float b = Mathf.Clamp(unitColor.b*0.7f, 0f, 1f);
            unitColor = new Color(r, g, b);
        }
        state = GetComponent<UnitStateManager>();
        // baseState still holds its value from before this call here (whatever SetBaseState last
        // set); it is replaced below by initialState and applied again further down.
        state.SetState(baseState);
        ownerID = ownerName;
        dir = unitDir;
        attacking = attack;
        baseState = initialState;
        owner = ownerName.ToString();
        targetTag = enemyId.ToString();
        targetID = enemyId;
        dataManager = dataMan;
        unitManager = unitMan;
        string tag = ownerName.ToString();
        invertedSpriteScale = new Vector3(-1f, 1f, 1f);
        baseSpriteScale = new Vector3(1f, 1f, 1f);
        // rotate unit based on whose side it's on
        if(!sprite) {
            // Without an animator the whole transform turns 180 degrees when dir is negative.
            transform.rotation = Quaternion.Euler(new Vector3(0f, ( (dir<0)?180f : 0), 0f));
            originalFacing = transform.rotation;
        }
        else {
            // With an animator, spriteTrans is turned only when the local player is 1.
            if(dataManager.currentPlayer == 1) {
                spriteTrans.transform.rotation = Quaternion.Euler(new Vector3(0f, ( (dir<0)?180f : 0), 0f));
            }
        }

        originalForward = new Vector3(0f, 0f, dataManager.playerData[ownerID].zDir);

        GetComponent<UnitStateManager>().SetState(baseState);

        collider.tag = tag;
        allyTag = tag;

        ind = Instantiate(indicator,transform.position, transform.rotation) as GameObject;
        ind.transform.parent = transform;   
        // The indicator is scaled by stats.size in x and z only.
        ind.transform.localScale = new Vector3(stats.size, 1, stats.size);
        ind.transform.GetChild(0).renderer.sortingLayerName = "BelowUnitEffects";
        // Hidden on the local player's own units and shown on everyone else's.
        if(dataMan.currentPlayer.ToString()==ownerName.ToString()) {
            ind.SetActive(false);
        }
        else {
            ind.SetActive(true);
        }

        if(sprite) {
            sprite = sprite.GetComponent<Animator>();
            sprite.GetComponent<SpriteRenderer>().sortingLayerName = "Units";
            LookInDir(originalForward);
            sprite.SetBool("Moving", false);
            sprite.GetComponent<SpriteRenderer>().color = unitColor;
        } 
    }

    /// <summary>
    /// Hides the sprite and locks the unit. The optional blot grows over spawnRate, starts
    /// shrinking over blotFadeTime, spawns the colored particle a quarter of that time later and
    /// waits another quarter. Then the sprite is shown with the health color and the Spawning flag
    /// holds for spawnAnimLength. Example: spawnRate 1, blotFadeTime 0.8 and 0.778 unlock about
    /// 2.178 s after the start.
    /// </summary>
    private IEnumerator SpawnUnit() {
        sprite.gameObject.SetActive(false);
        lockUnit = true;
        if(unitFormingBlot) {
            GameObject paintBlot = Instantiate(unitFormingBlot, transform.position, transform.rotation) as GameObject;
            SpriteRenderer formingSprite = paintBlot.transform.GetChild(0).GetComponent<SpriteRenderer>();
            paintBlot.transform.parent = transform;
            formingSprite.color = unitColor;
            // Hands the blot's renderer to the health controller while it stands in for the unit
            // sprite; the sprite's own renderer is handed back once the blot phase ends.
            health.SetSprite(formingSprite);

            StartCoroutine(GrowBlot(paintBlot, stats.spawnRate));
            yield return new WaitForSeconds(stats.spawnRate);
            StartCoroutine(ShrinkAndDestroyBlot(paintBlot, stats.blotFadeTime));
            yield return new WaitForSeconds(stats.blotFadeTime*0.25f);

            GameObject particle = Instantiate(unitSpawningEffect, transform.position, transform.rotation) as GameObject;
            particle.GetComponent<ColorEffect>().SetParticleColor(unitColor);
           
            yield return new WaitForSeconds(stats.blotFadeTime*0.25f);
        }
        // Reached with or without a blot; the shrink coroutine keeps running and destroys the blot
        // on its own.
        sprite.gameObject.SetActive(true);
        SpriteRenderer unitSprite = sprite.GetComponent<SpriteRenderer>();
        health.SetSprite(unitSprite);
        unitSprite.color = health.GetCurrentUnitColor();
        sprite.SetBool("Spawning", true);
        yield return new WaitForSeconds(spawnAnimLength);
        lockUnit = false;
        sprite.SetBool("Spawning", false);
    }

    /// <summary>
    /// Scales x and z linearly from the current value to 1.25 times it over shrinkTime seconds, one
    /// step per frame, and leaves y as it is. The loop ends once the time is up, so the last frame
    /// may stop just short of 1.25.
    /// </summary>
    public IEnumerator GrowBlot(GameObject blot, float shrinkTime) {
        Transform blotTrans = blot.transform;
        float scaleStart = blotTrans.localScale.x;
        float scaleEnd = scaleStart*1.25f;
        float growTime = shrinkTime;
        float growStartTime = Time.time;

        while(growStartTime + growTime > Time.time) {
            // T is the elapsed fraction: with 0.5 s left of 2 s, T = 1 - 0.5/2 = 0.75.
            float T = 1f - (growStartTime + growTime - Time.time)/growTime;
            T = Mathf.Clamp(T, 0.0f, 1.0f);
            float blotScale = Mathf.Lerp(scaleStart, scaleEnd, T);
            blotTrans.localScale = new Vector3(blotScale, blotTrans.localScale.y, blotScale);
            yield return null;
        }

        yield break;
    }

    /// <summary>
    /// Same per-frame interpolation down to 10% of the starting x scale, then the blot is
    /// destroyed.
    /// </summary>
    public IEnumerator ShrinkAndDestroyBlot(GameObject blot, float shrinkTime) {
        float shrinkStartTime = Time.time;
        Transform blotTrans = blot.transform;
        float scaleStart = blotTrans.localScale.x;
        float scaleEnd = scaleStart*0.1f;

        while(shrinkStartTime + shrinkTime > Time.time) {
            float T = 1f - (shrinkStartTime + shrinkTime - Time.time)/shrinkTime;
            T = Mathf.Clamp(T, 0.0f, 1.0f);
            float blotScale = Mathf.Lerp(scaleStart, scaleEnd, T);
            blotTrans.localScale = new Vector3(blotScale, blotTrans.localScale.y, blotScale);
            yield return null;
        }

        Destroy(blot);
        yield break;
    }

    /// <summary>
    /// Turns spriteTrans to 0 or 180 degrees about y and then recomputes facing, because
    /// GetAngleToPos measures against spriteTrans.forward.
    /// </summary>
    public void SetInvertAnims(bool invert) {
        if(sprite) {
            float rotationY = 0;
            if(invert) {
                rotationY = 180;
            }
            else {
                rotationY = 0;
            }
            spriteTrans.transform.rotation = Quaternion.Euler(new Vector3(0f, rotationY, 0f));
            LookInDir(originalForward);
        }
    }

    public int GetOwnerId() {
        return ownerID;
    }

    /// <summary>
    /// Animator units face by setting the Direction parameter and mirroring the sprite instead of
    /// rotating: angles below 180 use the normal scale and angles of 180 or more use the mirrored
    /// one. Other units turn their transform toward a point 5 units ahead along dir.
    /// </summary>
    private void LookInDir(Vector3 dir) {
        if(sprite) {
            float angle = GetAngleToDir(dir);
            if(angle < 180f) {
                spriteScaleModifier.localScale = baseSpriteScale;
            }
            else {
                spriteScaleModifier.localScale = invertedSpriteScale;
            }
            sprite.SetFloat("Direction",angle);
        }
        else {
            Vector3 lookPos = transform.position + dir.normalized*5.0f;
            mTransform.LookAt( lookPos );
        }
    }

    /// <summary>
    /// Same facing rules as LookInDir, but for a world position instead of a direction.
    /// </summary>
    private void LookAtPos(Vector3 pos) {
        if(sprite) {
            float angle = GetAngleToPos(pos);
            if(angle < 180f) {
                spriteScaleModifier.localScale = baseSpriteScale;
            }
            else {
                spriteScaleModifier.localScale = invertedSpriteScale;
            }
            sprite.SetFloat("Direction",angle);
        }
        else {
            mTransform.LookAt( pos );
        }
    }

    /// <summary>
    /// Returns an angle from 0 to 360. Vector3.Angle between the vector from pos back to this unit
    /// and spriteTrans.forward gives 0 to 180, and points on one x side are mapped into 180 to 360.
    /// When spriteTrans is within 10 degrees of 180 about y, that side test flips. Example:
    /// unflipped, 30 degrees to a point with larger x becomes 180 - 30 + 180 = 330.
    /// </summary>
    private float GetAngleToPos(Vector3 pos) {
        Vector3 toTarget = transform.position - pos;
        toTarget.Normalize();
        float angle = Vector3.Angle(toTarget, spriteTrans.transform.forward);
        bool xNeg = Mathf.Abs(spriteTrans.transform.rotation.eulerAngles.y - 180f)<10f ?
             pos.x < transform.position.x 
            : pos.x > transform.position.x;

            if(xNeg) {
                angle = 180f - angle + 180f;
            }
        return angle;
    }

    /// <summary>
    /// Turns a direction into a point 2 units ahead and reuses GetAngleToPos.
    /// </summary>
    private float GetAngleToDir(Vector3 dir) {
        dir.Normalize();
        float angle = GetAngleToPos(transform.position+dir*2);
        return angle;
    }

    public void SetIndicator(bool onOff) { ind.SetActive(onOff); }

    /// <summary>
    /// Initialises health from stats and tints every child renderer. It seeds the timers negative
    /// so the first attack and searches are available at once, builds the buff table from the
    /// current stats and starts the spawn coroutine.
    /// </summary>
    void Start() {
	    state = GetComponent<UnitStateManager>();
        state.SetState(baseState);
        health = GetComponent<UnitHealthControl>();
        health.SetMaxHealth(stats.maxHealth);
        health.SetColor(unitColor);
        health.SetSplatSize(stats.size);
        health.Reset();
        mTransform = transform;
        mRigidbody = rigidbody;
        Renderer[] rends = mTransform.GetComponentsInChildren<Renderer>();
        foreach(Renderer r in rends) {
            r.material.color = unitColor;
        }
        originalFacing = mTransform.rotation;
        // Setting it to -attackSpeed makes lastAttack + attackSpeed equal 0, so the first attack
        // is not delayed.
        lastAttack = -stats.attackSpeed;
        target = null;
        waitTarget = null;
        lastAttackedBy = null;
        if(sprite) {
            health.SetSprite(sprite.gameObject.GetComponent<SpriteRenderer>());
        }
        lastAttackTargetSearch = -searchThrottle;
        lastChargeTargetSearch = -searchThrottle;
        lastWaitAllySearch = -searchThrottle;
        lastEnemySearch = -searchThrottle;
        lastAoEBuffCheck = -aoeBuffCheckThrottle;
        lastBuffRemovalCheck = -aoeBuffCheckThrottle;
        // The original values buffs scale from are captured here, unless an earlier buff call
        // already built the table.
        SetupBuffLists();

        StartCoroutine(SpawnUnit());
    }

    /// <summary>
    /// Creates the active list and, when the table is missing, the five per-stat entries recording
    /// the stat values at that moment.
    /// </summary>
    private void SetupBuffLists() {
        if(activeBuffs == null) {
            activeBuffs = new List<ActiveUnitBuff>();
        }
        if(appliedBuffs == null) {
            appliedBuffs = new List<UnitBuff>();
            UnitBuff buff = new UnitBuff();
            buff.buffType = BuffType.Buff_Unit_HP;
            buff.SetOriginalValue(stats.maxHealth);
            appliedBuffs.Add(buff);
            buff = new UnitBuff();
            buff.buffType = BuffType.Buff_Unit_AttackDamage;
            buff.SetOriginalValue(stats.attackDmg);
            appliedBuffs.Add(buff);
            buff = new UnitBuff();
            buff.buffType = BuffType.Buff_Unit_AttackRange;
            buff.SetOriginalValue(stats.attackRange);
            appliedBuffs.Add(buff);
            buff = new UnitBuff();
            buff.buffType = BuffType.Buff_Unit_AttackSpeed;
            buff.SetOriginalValue(stats.attackSpeed);
            appliedBuffs.Add(buff);
            buff = new UnitBuff();
            buff.buffType = BuffType.Buff_Unit_MoveSpeed;
            buff.SetOriginalValue(stats.moveSpeed);
            appliedBuffs.Add(buff);
        }
    }

    /// <summary>
    /// ResetAndRevert first applies the old baseState and clears the target, then the new state is
    /// set and becomes the fallback.
    /// </summary>
    public void SetCurrentState(UnitStateManager.UnitState tarState) {
        ResetAndRevert();
        state.SetState(tarState);
        baseState = tarState;
    }

    /// <summary>
    /// Same as SetCurrentState with UnitAttackMoving, which makes attack-moving the fallback state.
    /// </summary>
    public void SetAttackMove() {
        ResetAndRevert();
        state.SetState(UnitStateManager.UnitState.UnitAttackMoving);
        baseState = UnitStateManager.UnitState.UnitAttackMoving;
    }

    /// <summary>
    /// True when any enemy object still present lies ahead in z; it also stamps lastEnemySearch,
    /// which restarts the attack-moving throttle.
    /// </summary>
    private bool CheckEnemyUnitsInFront() {
        GameObject[] allUnits = unitManager.GetUnits(targetID);
        bool unitInFront = false;
        foreach(GameObject unit in allUnits) {
            if(unit && CheckInFront(unit.transform.position)) {
                unitInFront = true;
                break;
            }
        }
        lastEnemySearch = Time.time;
        return unitInFront;
    }  

    // update the state machine
	void Update () 
    {   
        // Pulse buffer: every aoeBuffCheckThrottle seconds it plays the attack effect and buffs,
        // or refreshes, every collider within aoeRange that carries this unit's tag.
        if(attackStyle == AttackStyle.Buffer_AoE 
            && aoeBuffCheckThrottle + lastAoEBuffCheck < Time.time) {
            Collider[] colliders = Physics.OverlapSphere(mTransform.position, stats.aoeRange);
            Instantiate( stats.attackEffect, transform.position, transform.rotation );
            foreach(Collider col in colliders) { 
                if(col.tag == tag) {
                    BuffUnit(col.gameObject.GetComponent<Unit>());
                }
            }
            lastAoEBuffCheck = Time.time;
        }
        // Expiry sweep: at most one expired buff is removed per sweep because removing it ends the
        // foreach; any others wait for the next sweep.
        if(lastBuffRemovalCheck + aoeBuffCheckThrottle < Time.time) {
                foreach(ActiveUnitBuff buff in activeBuffs) {                    
                    if(buff.setTime + buff.timeOut < Time.time) {
                        TimeoutActiveUnitBuff(buff);
                        break;
                    }                
                }
                lastBuffRemovalCheck = Time.time;
            }

	    switch(state.GetState()) {
            case UnitStateManager.UnitState.GlobForming:
		        Stop();
                break;
            case UnitStateManager.UnitState.GlobIdle:
                Stop();
                break;
            case UnitStateManager.UnitState.GlobSpawning:
                Stop();
                break;
            case UnitStateManager.UnitState.UnitIdle:
                LookInDir(originalForward);
                if(sprite) {
                    sprite.SetBool("Attacking", false);
                    sprite.SetBool("Moving", false);
                }
                Stop();
                // A charge target or a recent attacker switches an idle unit to attack-moving.
                if(chargeTarget || lastAttackedBy) {
                    state.SetState(UnitStateManager.UnitState.UnitAttackMoving);
                }
                // The target search runs first; if it sets UnitAttacking, CheckStartCharging then
                // returns early.
                FindAttackTarget();
                CheckStartCharging();
                break;
            case UnitStateManager.UnitState.UnitWaiting:
            if(sprite) {
                    sprite.SetBool("Attacking", false);
                    sprite.SetBool("Moving", false);
                }
                Stop();
                // Clears waitTarget and reverts the state once the blocking unit is gone or no
                // longer in the path.
                CheckDoneWaiting();
                FindAttackTarget();
                LookInDir(originalForward);
                break;
            case UnitStateManager.UnitState.UnitMoving:
                LookInDir(originalForward);
                if(sprite) {
                    sprite.SetBool("Attacking", false);
                    sprite.SetBool("Moving", true);
                }
                Move();
                CheckStartWaiting();
                break;
            case UnitStateManager.UnitState.UnitAttackMoving:
                LookInDir(originalForward);  
                if(sprite) {
                    sprite.SetBool("Attacking", false);
                    sprite.SetBool("Moving", true);
                }
                // Throttled check. The local player's units drop back to baseState when no enemy
                // is ahead. Other units, unless restricted, become a splat sphere when no enemy is
                // ahead and a splatSphere prefab is set; either way they skip the rest of this
                // frame.
                if(lastEnemySearch + searchThrottle < Time.time) {
                    if(dataManager.currentPlayer == ownerID) {
                        if(!CheckEnemyUnitsInFront()) {
                            state.SetState(baseState);
                            break;
                        }
                    }
                    else {
                        if(!restrictingSplatSphereDist) {
                            if(!CheckEnemyUnitsInFront()) {
                                if(splatSphere) {
                                    state.SetState(UnitStateManager.UnitState.UnitFormingSphere);
                                }
                            break;
                        }
                       }
                    }   
                }
                // The unit moves only when it has neither an attack target nor a blocking unit.
                FindAttackTarget();
                if(!target && !waitTarget) {
                    Move();
                    CheckStopCharging();
                    CheckStartWaiting();
                }
                else if(waitTarget) {
                    CheckDoneWaiting();
                }
                break;
            case UnitStateManager.UnitState.UnitAttacking:
            if(sprite) {
                sprite.SetBool("Moving", false);
            }
            // Units that move while attacking keep walking and still stop for blocking units; all
            // others stand still.
            if(stats.movesWhileAttacking) {
                if(!waitTarget) {
                    Move();
                    CheckStartWaiting();
                }
                else if(waitTarget) {
                    CheckDoneWaiting();
                }
            }
            else {
                Stop();
            }
            // CanAttackUnit also turns the unit toward the target and may reset it out of
            // UnitAttacking; DelayAttack checks the cooldown again and plays the attack.
            if(CanAttackUnit(target) && !lockUnit) {
                StartCoroutine(DelayAttack(target));
            }
                break;
            case UnitStateManager.UnitState.UnitFormingSphere:
                if(sprite) {
                    sprite.SetBool("Attacking", false);
                    sprite.SetBool("Moving", false);
                }
                // Spawns a sphere at the unit's position, colored and scaled like the unit and
                // given a random wait between 0 and maxSplatSphereWaitTime, then removes and
                // destroys this unit.
                GameObject tempSphere = Instantiate(splatSphere, mTransform.position, Quaternion.Euler(originalForward)) as GameObject;
                SphereControl control = tempSphere.GetComponent<SphereControl>();
                tempSphere.transform.GetChild(0).gameObject.renderer.material.color = unitColor;
                tempSphere.transform.localScale = new Vector3(stats.size, stats.size, stats.size);
                control.Setup(splatSphereTravelSpeed, Random.Range(0f, maxSplatSphereWaitTime), stats.damageToEnemyBase, ownerID, health.splat, dataManager, stats.size);
                unitManager.RemoveUnit(gameObject, ownerID);
                Destroy(gameObject);
                break;
            case UnitStateManager.UnitState.UnitDying:
                if(sprite) {
                    sprite.SetBool("Attacking", false);
                    sprite.SetBool("Moving", false);
                }
                Stop();
                // Once the dying animation ends, every player entry whose id differs from the
                // owner gets killPaintReward, deaths of owner 1's units are reported to
                // UnitManager, and the unit is removed.
                if(!state.IsAnimPlaying("dying")) {
                    for(int i=0; i<dataManager.playerData.Length; i++) {
                        if(dataManager.playerData[i].id != ownerID) {
                            dataManager.playerData[i].currency += stats.killPaintReward;
                        }
                    }
                    if(ownerID == 1) {
                        unitManager.UnitSlain();
                    }
                    unitManager.RemoveUnit(gameObject, ownerID);
                    Destroy(gameObject);
                }
                break;
            case UnitStateManager.UnitState.Invalid:
                break;
            default:
                break;
	    }
	}
    /// <summary>
    /// Stamps lastAttack and sets animatingAttack before waiting attackAnimDelay, so coroutines
    /// started on later frames skip. The hit lands only if the target still exists after the delay.
    /// </summary>
    private IEnumerator DelayAttack(Unit target) {
        if(!animatingAttack && lastAttack+stats.attackSpeed < Time.time) {
            lastAttack = Time.time;
            animatingAttack = true;
            if(sprite) {
                sprite.SetBool("Attacking", true);
                sprite.SetBool("Moving", false);
                sprite.SetTrigger("Attack");
            }
            yield return new WaitForSeconds(attackAnimDelay);
            if(target) {
                Attack(target);
            }
            animatingAttack = false;
        }
        yield break;
    }

    /// <summary>
    /// Throttled. While moving, it looks for an ally, and with waitsForAll also an enemy, that
    /// overlaps the path ahead, and switches to UnitWaiting with that unit as waitTarget. An enemy
    /// match found after an ally match replaces the ally as waitTarget.
    /// </summary>
    private void CheckStartWaiting() {
        if((state.GetState() == UnitStateManager.UnitState.UnitAttackMoving || 
            state.GetState() == UnitStateManager.UnitState.UnitMoving) && 
            lastWaitAllySearch + searchThrottle <= Time.time) {
            
            //check allies
            GameObject[] allUnits = unitManager.GetUnits(ownerID);
            for(int i=0;i<allUnits.Length;i++) {
                if(allUnits[i] && allUnits[i]!=gameObject) {
                    Unit unit = allUnits[i].GetComponent<Unit>();
                    if(unit && IsObjectInPath(unit.transform.position, unit.stats.size)) {
                        waitTarget = unit;
                        state.SetState(UnitStateManager.UnitState.UnitWaiting);
                        break;
                    }
                }
            }

            //check all enemies
            if(stats.waitsForAll) {
                GameObject[] allUnits2 = unitManager.GetUnits(targetID);
                for(int i=0;i<allUnits2.Length;i++) {
                    if(allUnits2[i] && allUnits2[i]!=gameObject) {
                        Unit unit = allUnits2[i].GetComponent<Unit>();
                        if(unit && IsObjectInPath(unit.transform.position, unit.stats.size)) {
                            waitTarget = unit;
                            state.SetState(UnitStateManager.UnitState.UnitWaiting);
                            break;
                        }
                    }
                }
            }
            lastWaitAllySearch = Time.time;
        }
    }

    /// <summary>
    /// A unit is in the path when it is ahead in z and within half its own size in both x and z, a
    /// square test: with size 2 it blocks only when both offsets are under 1.
    /// </summary>
    private bool IsObjectInPath(Vector3 pos, float size) {
        bool inPath = false;
        if(CheckInFront(pos)) {
            float distZ = Mathf.Abs(pos.z - (mTransform.position.z));
            float distX = Mathf.Abs(pos.x - (mTransform.position.x));            
            if(distX < size*0.5f && distZ < size*0.5f) {
                inPath = true;
            }
        }
        return inPath;
    }

    /// <summary>
    /// A destroyed wait target also ends the wait.
    /// </summary>
    private void CheckDoneWaiting() {
        if(!waitTarget || !IsObjectInPath(waitTarget.transform.position, waitTarget.stats.size)) {
            waitTarget = null;
            state.RevertState();
        }
    }

    public void SetOwner(string ownerName) {
        owner = ownerName;
    }

    private void Stop() {
    }

    /// <summary>
    /// Steps moveSpeed per second along originalForward in world space; nothing moves while the
    /// spawn lock is on.
    /// </summary>
    private void Move() {
        if(!lockUnit ) {
            LookInDir(originalForward);
            mTransform.Translate(originalForward*stats.moveSpeed*Time.deltaTime, Space.World);
        }
    }

    /// <summary>
    /// Drops the attack target and returns to baseState and the original facing; it is called
    /// whenever an attack check fails.
    /// </summary>
    private void ResetAndRevert() {
        state.SetState(baseState);
        target = null;
        if(sprite) {
            LookInDir(originalForward);
        }
        else {
            mTransform.rotation = originalFacing;
        }
    }

    /// <summary>
    /// Caches the transform when it is missing, so other units can read the position before this
    /// unit's Start has run.
    /// </summary>
    public Vector3 GetPosition() {
        if(!mTransform) { mTransform = transform; }
        return mTransform.position;
    }

    /// <summary>
    /// Points level with this unit in z count as ahead for either direction.
    /// </summary>
    private bool CheckInFront(Vector3 point) {
        bool inFront = true;
        if(dir>0) {
            if(point.z < mTransform.position.z) {
                inFront = false;
            }
        }
        else if(dir<0) {
            if(point.z > mTransform.position.z) {
                inFront = false;
            }
        }
        return inFront;
    }

    /// <summary>
    /// Checks run in order: a target that is present and active with a style other than None, then
    /// for healers a target below full HP, then for buffers a target not already buffed by this
    /// unit, then range (only after the target moves), then the cooldown. Every failure except the
    /// cooldown also resets the unit.
    /// </summary>
    private bool CanAttackUnit(Unit target) {
        bool canAttack = true;
        if(target && (attackStyle!=AttackStyle.None) && target.IsActive()) {
            if(!stats.movesWhileAttacking) {
                LookAtPos(target.GetPosition());
                if(rotateUponFire) {
                    transform.Rotate(transform.up, 90.0f);
                }
            }
        }
        else {
            ResetAndRevert();
            canAttack = false;
            return canAttack;
        }

        // These checks are already done when searching for an attack target in the Update function
        if(attackStyle < AttackStyle.Healer_Basic) {
            //Enemy units do not require checks
        }
        // Healer check if target is fully healed
        else if(attackStyle < AttackStyle.Buffer_AoE) {
            if(target.GetHealthController().IsFullHP()) {
                ResetAndRevert();
                canAttack = false;
                return canAttack;
            }
        }
        else if(attackStyle < AttackStyle.None) {
            if(target.IsBeingBuffedBy(this)){
                ResetAndRevert();
                canAttack = false;
                return canAttack;
            }
        }

        // Check if we're supposed to update our distance to the target
        if(target.GetPosition() != targetPrevPosition) {
            targetPrevPosition = target.GetPosition();
            float distance = CheckDistance(targetPrevPosition);
            if( (!stats.canHitBehind && !CheckInFront(targetPrevPosition)) 
                || (distance > stats.attackRange)
                || (distance < stats.minRange)) {
                ResetAndRevert();
                canAttack = false;
            }
        }

       // Finally, check the attack speed
        if((lastAttack + stats.attackSpeed) > Time.time ) {
            canAttack = false;
        }

        return canAttack;
    }

    /// <summary>
    /// Carries out one attack by style. Damage is a negative health change, healers pass a positive
    /// attackDmg and buffers pass 0. Melee styles hit at once and notify the victim, so an idle
    /// victim starts attack-moving; projectile styles leave the hit to the projectile.
    /// </summary>
    private void Attack(Unit unit) {
        switch (attackStyle) {
            case AttackStyle.Melee_Basic:
            if(stats.attackEffect) {
                GameObject attack = Instantiate( stats.attackEffect, unit.transform.position, Quaternion.identity ) as GameObject;
                // Sends the enemy id string to the effect, if anything on it receives SetTarget.
                attack.SendMessageUpwards("SetTarget", targetID.ToString(), SendMessageOptions.DontRequireReceiver);
            }
                unit.GetHealthController().ModifyHealth( -stats.attackDmg );
                unit.NotifyAttack(this);
            break;
            case AttackStyle.Projectile_Basic:
            if(stats.projectile && stats.projectileFirePoint) {
                GameObject projectile = Instantiate(stats.projectile, stats.projectileFirePoint.transform.position, mTransform.rotation) as GameObject;
                SimpleProjectile proj = projectile.GetComponent<SimpleProjectile>();
                proj.Setup(-stats.attackDmg, unit.GetPosition(), stats.projectileSpeed, stats.projectileLob, unit, this, stats.aoeRange);
            }
            break;
            case AttackStyle.Projectile_SkyDropAOE:
                // The drop starts 10 units above the target along this unit's up axis; a splash
                // radius is passed only when aoeOnImpact is set.
                GameObject projectile2 = Instantiate(stats.projectile, unit.transform.position+mTransform.up*10f, Quaternion.identity ) as GameObject;
                AoeSkyDropProjectile proj2 = projectile2.GetComponent<AoeSkyDropProjectile>();
                proj2.Setup(-stats.attackDmg, unit.GetPosition(), stats.projectileSpeed, this, (stats.aoeOnImpact)?stats.aoeRange:0f);
            break;
            case AttackStyle.Melee_AOE:
                unit.GetHealthController().ModifyHealth( -stats.attackDmg );
                unit.NotifyAttack(this);
                // Splash: every collider with a different tag that is ahead and within aoeRange of
                // this unit also takes attackDmg and is notified.
                Collider[] colliders = Physics.OverlapSphere(mTransform.position, stats.aoeRange);
                foreach(Collider col in colliders) { 
                    if(col.tag != tag && CheckInFront(col.transform.position)) {
                        Unit unit1 = col.gameObject.GetComponent<Unit>();
                        if(unit1 && Vector3.Distance(col.transform.position, mTransform.position)<stats.aoeRange) {
                            unit1.GetHealthController().ModifyHealth( -stats.attackDmg );
                            unit1.NotifyAttack(this);
                        }
                    }
                }
            break;
            case AttackStyle.Melee_Suicide:
                if(stats.attackEffect) {
                    Instantiate( stats.attackEffect, transform.position, transform.rotation );
                }
                // Hits every collider with a different tag within aoeRange in any direction, then
                // sets this unit's own health to zero.
                Collider[] colliders2 = Physics.OverlapSphere(mTransform.position, stats.aoeRange);
                foreach(Collider col in colliders2) { 
                    if(col.tag != tag) {
                        Unit unit1 = col.gameObject.GetComponent<Unit>();
                        if(unit1 && Vector3.Distance(col.transform.position, mTransform.position)<stats.aoeRange) {
                            unit1.GetHealthController().ModifyHealth( -stats.attackDmg );
                            unit1.NotifyAttack(this);
                        }
                    }
                }
                health.ModifyHealth(-health.curHealth);
            break;
            case AttackStyle.Projectile_Multishot:
                // shooted counts the first projectile. Extra shots go to other enemies near the
                // main target that are ahead of this unit, until projectileCount shots exist: with
                // projectileCount 3, the main shot plus at most two.
                int shooted = 1;
                GameObject projectile3 = Instantiate(stats.projectile, stats.projectileFirePoint.transform.position, mTransform.rotation) as GameObject;
                SimpleProjectile proj3 = projectile3.GetComponent<SimpleProjectile>();
                proj3.Setup(-stats.attackDmg, unit.GetPosition(), stats.projectileSpeed, stats.projectileLob, unit, this, (stats.aoeOnImpact)?stats.aoeRange:0f);
                colliders = Physics.OverlapSphere(unit.transform.position, stats.aoeRange);
                foreach(Collider col in colliders) { 
                    if(shooted<stats.projectileCount && col.tag != tag && CheckInFront(col.transform.position)) {
                        Unit unit1 = col.gameObject.GetComponent<Unit>();
                        if(unit1 && unit!=unit1) {
                            projectile3 = Instantiate(stats.projectile, stats.projectileFirePoint.transform.position, mTransform.rotation) as GameObject;
                            proj3 = projectile3.GetComponent<SimpleProjectile>();
                            proj3.Setup(-stats.attackDmg, unit1.GetPosition(), stats.projectileSpeed, stats.projectileLob, unit1, this, (stats.aoeOnImpact)?stats.aoeRange:0f);
                            shooted++;
                        }
                    }
                }
                break;
            case AttackStyle.Healer_Basic:                
                // With projectileCount above 1, it heals the target and up to projectileCount - 1
                // other wounded allies near it by projectile, never itself. With 1 or less, the
                // target is healed at once with no projectile.
                if(stats.projectileCount>1) {
                    GameObject projectile4 = Instantiate(stats.projectile, stats.projectileFirePoint.transform.position, mTransform.rotation) as GameObject;
                    SimpleProjectile proj4 = projectile4.GetComponent<SimpleProjectile>();
                    proj4.Setup(stats.attackDmg, unit.GetPosition(), stats.projectileSpeed, stats.projectileLob, unit, this, (stats.aoeOnImpact)?stats.aoeRange:0f);
                    int shooted2 = 1;
                    colliders = Physics.OverlapSphere(unit.transform.position, stats.aoeRange);
                    foreach(Collider col in colliders) { 
                        if(shooted2<stats.projectileCount && col.tag == tag) {
                            Unit unit2 = col.gameObject.GetComponent<Unit>();
                            if(unit2 && unit!=unit2 && unit2.GetHealthController().curHealth < unit2.GetHealthController().maxHealth
                                && unit2!=this) {
                                projectile4 = Instantiate(stats.projectile, stats.projectileFirePoint.transform.position, mTransform.rotation) as GameObject;
                                proj4 = projectile4.GetComponent<SimpleProjectile>();
                                proj4.Setup(stats.attackDmg, unit2.GetPosition(), stats.projectileSpeed, stats.projectileLob, unit2, this, (stats.aoeOnImpact)?stats.aoeRange:0f);
                                shooted2++;
                            }
                        }
                    }
                }
                else {
                    unit.GetHealthController().ModifyHealth(stats.attackDmg);
                }
            break;
            case AttackStyle.Buffer_Ranged:                
            // Buffs the target directly and fires a zero-damage projectile at it, then does the
            // same for up to projectileCount - 1 allies near the target that this unit does not
            // buff yet.
            BuffUnit(unit);
            GameObject projectile5 = Instantiate(stats.projectile, stats.projectileFirePoint.transform.position, mTransform.rotation) as GameObject;
            SimpleProjectile proj5 = projectile5.GetComponent<SimpleProjectile>();
            proj5.Setup(0, unit.GetPosition(), stats.projectileSpeed, stats.projectileLob, unit, this, (stats.aoeOnImpact)?stats.aoeRange:0f);
            int shooted3 = 1;
            colliders = Physics.OverlapSphere(unit.transform.position, stats.aoeRange);
            foreach(Collider col in colliders) { 
            if(shooted3<stats.projectileCount && col.tag == tag) {
                    Unit unit2 = col.gameObject.GetComponent<Unit>();
                    if(unit2 && unit!=unit2 && !unit2.IsBeingBuffedBy(this)
                        && unit2!=this) {
                            BuffUnit(unit2);
                            projectile5 = Instantiate(stats.projectile, stats.projectileFirePoint.transform.position, mTransform.rotation) as GameObject;
                            proj5 = projectile5.GetComponent<SimpleProjectile>();
                            proj5.Setup(0, unit2.GetPosition(), stats.projectileSpeed, stats.projectileLob, unit2, this, (stats.aoeOnImpact)?stats.aoeRange:0f);
                            shooted3++;
                        }
                    }
                }                
             break;
        }
    }

    /// <summary>
    /// Throttled, and skipped while a target exists or for the pulse buffer. It picks the first
    /// unit in list order, not the nearest, that passes all filters: ahead unless canHitBehind, in
    /// range, active, past the healer or buffer filter and within horizontalRange in x. The unit
    /// then switches to UnitAttacking.
    /// </summary>
    private void FindAttackTarget() {
        if(target || lastAttackTargetSearch + searchThrottle > Time.time
            || attackStyle == AttackStyle.Buffer_AoE 
            ) {
            return;
        }
        GameObject[] allUnits = new GameObject[0];
        bool healerCheck = false;
        bool buffCheck = false;
        if(attackStyle < AttackStyle.Healer_Basic) {
            // Basic/aoe/suicide/projectile/multi/skybomb
            allUnits = unitManager.GetUnits(targetID);
        }
        // HEALER - Search for allies that need it
        else if(attackStyle < AttackStyle.Buffer_AoE) {
            allUnits = unitManager.GetUnits(ownerID);
            healerCheck = true;
        }
        else if(attackStyle < AttackStyle.None) {
            allUnits = unitManager.GetUnits(ownerID);
            buffCheck = true;
        }
        else {
            return;
        }
       
        for(int i=0; i<allUnits.Length; i++) {
            if(allUnits[i] && allUnits[i].gameObject != gameObject) {
                Vector3 tarPos = allUnits[i].transform.position;
                if(!stats.canHitBehind && !CheckInFront(tarPos)) {
                    continue;
                }
                float dist = CheckDistance(tarPos);
                Unit attackTarget = allUnits[i].GetComponent<Unit>();
                // A unit exactly at attackRange qualifies and one exactly at minRange does not,
                // while CanAttackUnit later rejects only distances below minRange.
                if(dist <= stats.attackRange && dist > stats.minRange && attackTarget.IsActive()) {
                    if(healerCheck?attackTarget.GetHealthController().IsFullHP()==false:
                        buffCheck?attackTarget.IsBeingBuffedBy(this)==false:true) {
                        if(Mathf.Abs(tarPos.x - mTransform.position.x) < stats.horizontalRange) {
                        target = attackTarget;
                        targetPrevPosition = target.GetPosition();
                        state.SetState(UnitStateManager.UnitState.UnitAttacking);
                        break;
                        }
                    }
                }
            }
        }
        lastAttackTargetSearch = Time.time;
    }

    /// <summary>
    /// Defensive charge from idle: the first active enemy ahead closer than attackRange in x and
    /// defenseDistance in z becomes chargeTarget, and the unit starts attack-moving. Skipped while
    /// attacking, attack-moving, waiting, charging, retaliating or within the throttle.
    /// </summary>
    private void CheckStartCharging() {
        if(state.GetState() == UnitStateManager.UnitState.UnitAttacking
                || state.GetState() == UnitStateManager.UnitState.UnitAttackMoving
                || lastAttackedBy 
                || waitTarget 
                || chargeTarget 
                || lastChargeTargetSearch + searchThrottle > Time.time) {
            return;
        }
        GameObject[] allUnits = unitManager.GetUnits(targetID);
        for(int i=0;i<allUnits.Length;i++) {
            if(allUnits[i]) {
                Vector3 tarPos = allUnits[i].transform.position;
                if(!CheckInFront(tarPos)) {
                    continue;
                }
                Unit tar = allUnits[i].GetComponent<Unit>();
                if(tar.IsActive()) {
                    float deltaX = Mathf.Abs((mTransform.position.x - tarPos.x));
                    float deltaZ = Mathf.Abs((mTransform.position.z - tarPos.z));
                    // Example: attackRange 3 and defenseDistance 8 charge an enemy 2 across and 6
                    // ahead, but not one 3 across.
                    if(deltaX < stats.attackRange && deltaZ < stats.defenseDistance) {   
                        chargeTarget = tar;
                        state.SetState(UnitStateManager.UnitState.UnitAttackMoving);
                        break;
                    }
                }
            }
        }
        lastChargeTargetSearch = Time.time;
    }

    /// <summary>
    /// Keeps charging while the charge target or the last attacker is still ahead, where a
    /// destroyed reference counts as gone; otherwise clears both and returns to baseState.
    /// </summary>
    void CheckStopCharging() {
        if(attacking) return;
        if(chargeTarget && (CheckInFront(chargeTarget.GetPosition()))) {
            return;    
        }        
        if(lastAttackedBy && (CheckInFront(lastAttackedBy.GetPosition()))) {
            return;
        }
        state.SetState(baseState);
        lastAttackedBy = null;
        chargeTarget = null;
    }

	/// <summary>
	/// Only idle units react; they remember the attacker, so Update keeps them attack-moving and
	/// CheckStopCharging keeps them going while the attacker is ahead.
	/// </summary>
	public void NotifyAttack (Unit attackedBy) {
		if(state.GetState() == UnitStateManager.UnitState.UnitIdle) {
			state.SetState(UnitStateManager.UnitState.UnitAttackMoving);
			lastAttackedBy = attackedBy;
		}
	}
    
    /// <summary>
    /// Manhattan distance in x and z that ignores y: a unit 3 across and 4 ahead is 7 away, not 5.
    /// </summary>
    float CheckDistance(Vector3 point) {
        return Mathf.Abs(point.x - mTransform.position.x) 
            + Mathf.Abs(point.z - mTransform.position.z);
    }

    /// <summary>
    /// Fires on the enemy base collider. When the local player is the enemy, the opposite player
    /// slot loses damageToEnemyBase and the unit dies with an effect and floating text: tag "1"
    /// hits playerData[0] and tag "0" hits playerData[1]. The unit is removed and destroyed either
    /// way.
    /// </summary>
    private void OnTriggerEnter(Collider col) {
        if(col.tag == "Base" + targetTag) {
            if(collider.tag == "1") {
                if(dataManager.currentPlayer.ToString() == targetTag) {
                    Instantiate( health.damagedEffect, transform.position, transform.rotation );
                    dataManager.playerData[0].currentHP -= stats.damageToEnemyBase;
                    health.ModifyHealth(-100000);
                    FloatingText ft = (Instantiate(floatingText, transform.position+Vector3.up, Quaternion.identity) as GameObject).GetComponent<FloatingText>();
                    ft.SetText((-stats.damageToEnemyBase).ToString());
                    ft.Fire();
                }
                unitManager.RemoveUnit(gameObject, ownerID);
                Destroy(gameObject);
            }
            if(collider.tag == "0") {         
                if(dataManager.currentPlayer.ToString() == targetTag) {
                    Instantiate( health.damagedEffect, transform.position, transform.rotation );
                    dataManager.playerData[1].currentHP -= stats.damageToEnemyBase;
                    health.ModifyHealth(-100000);
                    FloatingText ft = (Instantiate(floatingText, transform.position+Vector3.up, Quaternion.identity) as GameObject).GetComponent<FloatingText>();
                    ft.SetText((-stats.damageToEnemyBase).ToString());
                    ft.Fire();
                }
                unitManager.RemoveUnit(gameObject, ownerID);
                Destroy(gameObject);
            }
        }
    }
}
