/*
 * Holds the GameObject that UnitFormation spawns at this child's position.
 */
using UnityEngine;

public class UnitSpawnPoint : MonoBehaviour {

    public GameObject unitToSpawn;
}
