/*
 * Applies a timed debuff once to each unit whose collider tag equals targetUnits and that comes
 * within debuffRange. Update scans a physics sphere at most every aoeBuffCheckThrottle seconds and
 * hands matching units to DebuffUnit. DebuffUnit records each unit in debuffedUnits so later
 * overlaps are ignored.
 */
using UnityEngine;
using System.Collections.Generic;

public class UnitDebuffArea : MonoBehaviour {

    public UnitBuff[] buffsGiven;
    public GameObject buffParticle;
    string targetUnits = string.Empty;
    public float buffTimeout;
    public float debuffRange;
    public float aoeBuffCheckThrottle = 0.75f;
    float lastAoEBuffCheck;

    Transform mTransform;

    List<Unit> debuffedUnits;

	void Awake () {
        mTransform = transform;
        debuffedUnits = new List<Unit>();
	}

    void SetTarget(string target)
    {
        targetUnits = target;
    }

    void Update()
    {
        // lastAoEBuffCheck starts at 0, so with the default throttle of 0.75 the first scan runs
        // once Time.time passes 0.75, then about every 0.75 s.
        if (aoeBuffCheckThrottle + lastAoEBuffCheck < Time.time)
        {
            Collider[] hitTargets = Physics.OverlapSphere(mTransform.position, debuffRange);
            foreach (Collider t in hitTargets)
            {
                if (t.tag == targetUnits)
                    DebuffUnit(t.gameObject.GetComponent<Unit>());
            }
            lastAoEBuffCheck = Time.time;
        }
    }

    void DebuffUnit(Unit unit)
    {
        if (unit)
        {
            if (UnitAlreadyDebuffed(unit))
                return;

            debuffedUnits.Add(unit);
            
            ActiveUnitBuff buff = new ActiveUnitBuff();

            buff.buffProvider = null;

            buff.buffParticle = buffParticle;

            // A new list is built for each unit, so no two applied buffs share one list object.
            buff.buffs = new List<UnitBuff>();
            for (int i = 0; i < buffsGiven.Length; i++)
            {
                buff.buffs.Add(buffsGiven[i]);
            }

            buff.setTime = Time.time;
            buff.timeOut = buffTimeout;

            unit.ApplyActiveUnitBuff(buff);
        }
    }

    bool UnitAlreadyDebuffed(Unit unit)
    {
        for (int i = 0; i < debuffedUnits.Count; i++)
        {
            // A destroyed unit compares equal to null under Unity's equality operator, so its
            // stale entry is skipped.
            if (debuffedUnits[i] != null && debuffedUnits[i] == unit)
                return true;
        }


        return false;
    }
}
