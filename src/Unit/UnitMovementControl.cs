/*
 * Moves a unit along a fixed world direction and halts it while it attacks or while another unit
 * sits in its front arc. Move may start the Wait coroutine for an ally or enemy found in the arc.
 * It then translates the unit if canMove is set and the sprite allows a new animation, or else
 * calls Stop. SetAttacking, Wait and Stop share canMove, waitingForObject, waitingForAttack and
 * waitTarget, and each can clear or restore movement.
 */
using UnityEngine;
using System.Collections;

[RequireComponent (typeof(Unit))]
public class UnitMovementControl : MonoBehaviour {

    public float moveSpeed = 0;
    public bool waitsWhileAttacking = true;
    public bool waitsForEnemies = false;
    public bool waitsForAllies = false;

    private Unit unit;
    private UnitTargetControl targetControl;
    private UnitSpriteControl spriteControl;
    /// <summary>
    /// Starts false, so nothing moves until SetAttacking(false) runs with waitsWhileAttacking set,
    /// or a Wait finishes.
    /// </summary>
    private bool canMove = false;
    private int enemyId;
    private int allyId;

    private float size;
    private Transform mTransform;
    private Vector3 forwardDir;

    public void SetSize(float s)
    {
        size = s;
    }

    public void SetAllyId(int id)
    {
        allyId = id;
    }

    public void SetEnemyId(int id)
    {
        enemyId = id;
    }

    bool waitingForObject = false;
    bool waitingForAttack = false;
    private Transform waitTarget;
    bool movementLocked = false;

    public void LockPosition(bool locked)
    {
        movementLocked = locked;
    }

    public bool HasWaitTarget()
    {
        return waitTarget != null;
    }

    public void SetZDir(float z)
    {
        // z sets both heading and speed, because Move translates by forwardDir times deltaTime.
        // For example, z = -2 moves 2 units per second toward -Z.
        forwardDir = Vector3.forward * z;
    }

    void Awake()
    {
        mTransform = transform;
        unit = GetComponent<Unit>();
        targetControl = GetComponent<UnitTargetControl>();
        spriteControl = GetComponent<UnitSpriteControl>();
    }

    public void SetAttacking(bool attacking)
    {
        if (waitsWhileAttacking)
        {
            waitingForAttack = attacking;
            // While a Wait runs, it owns canMove and checks waitingForAttack when it ends.
            if ( !waitingForObject)
            {
                canMove = !attacking;
            }

        }
    }


    public void Move()
    {
        if (movementLocked)
            return;

        targetControl.SetArc(size * 0.5f);

        //WAIT FOR ALLY UNITS IN FRONT ARC
        if (waitsForAllies && !waitTarget)
        {
            Unit ally = targetControl.FindUnitTarget(allyId, UnitTargetControl.UnitTargetRestriction.None, UnitTargetControl.DirectionTargetRestriction.Front_Arc);

            if (ally)
            {
                // StartCoroutine runs Wait up to its first yield at once, so waitTarget is already
                // set when the enemy check below tests it.
                StartCoroutine(Wait(ally.gameObject.transform));
            }
        }


        //WAIT FOR ENEMY UNITS TO BE IN ARC RANGE
        if (waitsForEnemies && !waitTarget)
        {
            Unit enemy = targetControl.FindUnitTarget(enemyId, UnitTargetControl.UnitTargetRestriction.None, UnitTargetControl.DirectionTargetRestriction.Front_Arc);

            if (enemy)
            {
                StartCoroutine(Wait(enemy.gameObject.transform));
            }
        }


        if (canMove)
        {
            // Movement also pauses while a non-interruptable animation has not finished.
            if (spriteControl.CanPlayNewAnim())
            {
                spriteControl.SetMoving(true);
                spriteControl.LookInDir(forwardDir);
                mTransform.Translate(forwardDir * Time.deltaTime, Space.World);
            }
        }
        else
        {
            Stop();
        }

    }

    public void Stop()
    {
        if (movementLocked)
            return;

        // Clearing waitTarget ends any running Wait at its next resume, and that Wait then
        // restores canMove unless an attack is in progress.
        waitTarget = null;
        if (spriteControl.CanPlayNewAnim())
        {
            spriteControl.LookInDir(forwardDir);
            waitingForObject = false;
            spriteControl.SetMoving(false);
        }
    }

    IEnumerator Wait(Transform target)
    {

        waitingForObject = true;
        canMove = false;
        waitTarget = target;
        while (waitTarget)
        {
            targetControl.SetArc(size * 0.5f);
            if (targetControl.MeetsDirectionalRequirements(waitTarget.position, UnitTargetControl.DirectionTargetRestriction.Front_Arc))
                yield return null;
            else
                break;
        }

        // waitTarget stays set here, so no new wait starts until Stop runs or the target is
        // destroyed.
        waitingForObject = false;
        if (!waitingForAttack) canMove = true;
    }

    private enum MoveState
    {
        Idle,
        Moving
    }

}
