/*
 * Turns a formation's child spawn points into units: SpawnUnits asks unitSpawner to add each
 * child's unitToSpawn at that child's world position for owner, then destroys the formation.
 */
using UnityEngine;

public class UnitFormation : MonoBehaviour {

    public UnitSpawner unitSpawner;
    public int owner;

    public void SpawnUnits()
    {
        Transform trans = transform;
        if (unitSpawner)
        {
            for (int i = 0; i < trans.childCount; i ++)
            {
                if (trans && trans.GetChild(i))
                {
                    UnitSpawnPoint sp = trans.GetChild(i).gameObject.GetComponent<UnitSpawnPoint>();
                    if (sp)
                    {
                        unitSpawner.AddUnit(sp.unitToSpawn, sp.transform.position, owner);
                    }
                }
            }
        }
        // Runs even when unitSpawner is unset, so the formation is removed whether or not anything
        // spawned.
        Destroy(gameObject);
    }
	
}
