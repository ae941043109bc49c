/*
 * Holds the unit objects of each player in per-player lists, plus a buff list and a running count
 * of slain units; Awake must run before AddUnit or GetUnits.
 */
using UnityEngine;
using System.Collections.Generic;

public class UnitManager : MonoBehaviour {

    public class Buff
    {
        public int hitsOwner;
        public int owner = -1;
        public ModifierType modifier = ModifierType.Invalid;
        public GameObject buffEffect;
    } 

    List<GameObject>[] units;
    PlayerDataManager playerData;

    void Awake()
    {
        playerData = gameObject.GetComponent<PlayerDataManager>();

        units = new List<GameObject>[playerData.playerData.Length];
        buffs = new List<Buff>();

        // Only players 0 and 1 get lists, so any other index in AddUnit, RemoveUnit or GetUnits
        // finds a null list.
        units[0] = new List<GameObject>();
        units[1] = new List<GameObject>();
    }

    int p1Units;
    int p0Units;

    int unitsSlain = 0;

    /// <summary>
    /// Returns a new array, so callers can't change the stored list through it.
    /// </summary>
    public GameObject[] GetUnits(int player)
    {
        return units[player].ToArray();
    }
    List<Buff> buffs;

    public void ClearBuffs()
    {
        buffs.Clear();
    }

    public void AddBuff(Buff buff)
    {
        buffs.Add(buff);
    }

    public void UnitSlain()
    {
        unitsSlain++;
    }

    public int GetTotalUnitsSlain()
    {
        return unitsSlain;
    }

    

    public void AddUnit(GameObject unit, int player)
    {
        units[player].Add(unit);

        // Any player other than 0 is counted under p1Units.
        if (player == 0)
            p0Units++;
        else
            p1Units++;
    }

    public void RemoveUnit(GameObject unit, int player)
    {
        units[player].Remove(unit);

        if (player == 0)
            p0Units--;
        else
            p1Units--;
    }



}
