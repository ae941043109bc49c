using UnityEngine;

// The state machine of a unit: Unit.Update acts on the current state.
public class UnitStateManager : MonoBehaviour
{
    public enum UnitState
    {
        GlobForming,
        GlobIdle,
        GlobSpawning,
        UnitIdle,
        UnitWaiting,
        UnitMoving,
        UnitAttackMoving,
        UnitAttacking,
        UnitFormingSphere,
        UnitDying,
        Invalid
    }

    public float dyingAnimLength = 0.5f;                // how long the "dying" animation runs before the unit is removed

    private UnitState curState = UnitState.Invalid;
    private UnitState prevState = UnitState.Invalid;
    private float stateSetTime;

    public UnitState GetState() { return curState; }

    public void SetState(UnitState state) {
        // A dying unit stays dying until it is destroyed.
        if(state == curState || curState == UnitState.UnitDying) {
            return;
        }
        prevState = curState;
        curState = state;
        stateSetTime = Time.time;
    }

    // Back to the state before the last change.
    public void RevertState() { SetState(prevState); }

    // A unit that can fight and be targeted: formed, spawned and not dying.
    public bool InActiveState() {
        switch(curState) {
            case UnitState.UnitIdle:
            case UnitState.UnitWaiting:
            case UnitState.UnitMoving:
            case UnitState.UnitAttackMoving:
            case UnitState.UnitAttacking:
                return true;
            default:
                return false;
        }
    }

    public bool IsAnimPlaying(string animName) {
        return animName == "dying" && curState == UnitState.UnitDying && stateSetTime + dyingAnimLength > Time.time;
    }
}
