/*
 * Plain serializable containers for a player's values, scene object references and items, with no
 * behavior; the Serializable attribute lets Unity serialize them when they are fields of a
 * component.
 */
using UnityEngine;

[System.Serializable]
public class PlayerData {
	public string name = "None";
	public int id = -1;
	public int currency = 0;
	public int maxCurrency = 0;
	public int totalHP = 100;
	public int currentHP = 100;

	public int zDir;
	public bool attacking = false;
	public GameObject combatCameraAnchor;
	public GameObject baseCollider;
	public GameObject unitPlacementAnchor;
	public GameObject viewAttackingUnitsCamera;

	public int[] units;
	public ItemData[] items;
}

[System.Serializable]
public class ItemData {
	public int itemId = 0;
	public bool itemUsed = false;
}
