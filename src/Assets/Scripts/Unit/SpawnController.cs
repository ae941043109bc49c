/*
 * Turns points painted by the player into units. Awake may take unitData from a shared UnitList.
 * Start caches the current unit's size and spawn rate and the lowest paint cost of all units.
 * AddUnitSpawn receives each paint point. The first point of a stroke spawns directly. Later
 * points fill the gap back to the last recorded point in steps of a fifth of the unit size. Each
 * spawn is checked against the current player's units, paid for, marked with floating cost text,
 * reported to solo mode and passed to UnitSpawner.
 */
using System;
using UnityEngine;
using System.Collections.Generic;


[Serializable]
public class UnitData
{
	public GameObject prefab;
	public string name = "None";
}

[Serializable]
public class UnitSpawnInfo
{
	public int owner;
	public int unit;
	public Vector3 pos;
	public Vector2 textureCoord;
	public int drawColor;
	public float drawSize;
	public float unitSize;
	public bool newDraw;
}

public class SpawnController : MonoBehaviour
{
	public GameObject testUnit;
	public UnitData[] unitData;
	public int currentUnit;

	public GameObject testSpawn;

	public UnitSpawner spawner;

	public PlayerDataManager dataManager;

	public DrawController drawControl;
	
	public GameObject unitCostText;
	
	public UnitList unitList;

	/// <summary>
	/// Points already handled in the current stroke. Only the last entry is read, as the anchor for
	/// gap filling, and the list persists until ResetStoredData.
	/// </summary>
	private List<UnitSpawnInfo> prevUnitSpawns;
	private float curUnitSize;
	private float curUnitSpawnRate;

	private int lowestUnitPrice;

	private bool freePaint = false;
	
	private UnitManager unitManager;

	private SoloPlayVsAIMode soloPlayMode;
	
	public void SetFreePaint() {
		this.freePaint = true;
	}
	
	public int GetLowestUnitPrice() {
		return lowestUnitPrice;
	}

	public void ResetStoredData()
	{
		prevUnitSpawns.Clear();
	}
	
	void Awake() {
		if(unitList) {
			this.unitData = unitList.unitList;
		}
	}

	void Start()
	{
		prevUnitSpawns = new List<UnitSpawnInfo>();
		Unit u = unitData[currentUnit].prefab.GetComponent<Unit>();
		curUnitSize = u.stats.size;
		curUnitSpawnRate = u.stats.spawnRate;
		
		unitManager = gameObject.GetComponent<UnitManager>();
		
		// Seeded from the first entry, so unitData must hold at least one unit; the loop then
		// keeps the smallest unitPaintCost.
		Unit firstUnit = unitData[0].prefab.GetComponent<Unit>();
		lowestUnitPrice = firstUnit.stats.unitPaintCost;
		for(int i=0; i<unitData.Length; i++) {
			Unit checkUnit = unitData[i].prefab.GetComponent<Unit>();
			if(checkUnit.stats.unitPaintCost < lowestUnitPrice) {
				lowestUnitPrice = checkUnit.stats.unitPaintCost;
			}
		}
		
		soloPlayMode = gameObject.GetComponent<SoloPlayVsAIMode>();
	}

	public void SetCurrentUnit(int unit)
	{
		currentUnit = unit;
		Unit u = unitData[currentUnit].prefab.GetComponent<Unit>();
		curUnitSize = u.stats.size;
		curUnitSpawnRate = u.stats.spawnRate;
	}

	public bool SpawnPositionValid(Vector3 pos, float size)
	{
		bool canSpawn = true;
		
		GameObject[] units = this.unitManager.GetUnits(this.dataManager.currentPlayer);
		
		for(int i = 0; i < units.Length; i++)
		{
			// A spot is blocked when any unit of the current player lies closer than half the
			// size. With size 1, a unit 0.4 away blocks and one 0.5 away does not. No units means
			// the spot is valid.
			if(Vector3.Distance(pos, units[i].transform.position) - (size * 0.5f) < 0)
			{
				canSpawn = false;
				break;
			}
		}
		
		return canSpawn;
	}
	
	public bool CanAffordCurrentUnit() {
		int currentUnitCost = this.unitData[currentUnit].prefab.GetComponent<Unit>().stats.unitPaintCost;	
		int playerCurrency = this.dataManager.playerData[this.dataManager.currentPlayer].currency;
		return currentUnitCost <= playerCurrency;
	}

	public void AddUnitSpawn(Vector3 pos, PreviousDraw drawInfo)
	{
		UnitSpawnInfo newSpawn = new UnitSpawnInfo();
		newSpawn.owner = this.dataManager.currentPlayer;
		newSpawn.unit = currentUnit;
		newSpawn.pos = pos;
		newSpawn.textureCoord = drawInfo.pos;
		newSpawn.newDraw = drawInfo.newDraw;
		newSpawn.drawColor = currentUnit;
		newSpawn.unitSize = curUnitSize;
		if(prevUnitSpawns.Count == 0)
		{
			if(SpawnPositionValid(newSpawn.pos, newSpawn.unitSize))
			{
				// Recorded before payment, so a point the player cannot afford still becomes the
				// anchor for the next fill.
				prevUnitSpawns.Add(newSpawn);
				BeginUnitSpawning(newSpawn);
			}
		}
		else
		{
			Vector3 vecDist = prevUnitSpawns[prevUnitSpawns.Count - 1].pos - newSpawn.pos;
			float magDist = vecDist.magnitude;
			vecDist = vecDist.normalized;
			
			float dist = newSpawn.unitSize * 0.2f;
			
			// Example: unit size 1 gives a step of 0.2. If the last point is 1.0 away, steps is 5,
			// and candidates sit 1.0, 0.8, 0.6, 0.4 and 0.2 back from the new point, walking from
			// the old point forward. The new point itself (i = 0) is never placed here.
			int steps = Mathf.FloorToInt(magDist / dist);
			
			for(int i = steps; i > 0; i--)
			{
				Vector3 inbetweenPos = newSpawn.pos + vecDist * (dist * i);
				if(SpawnPositionValid(inbetweenPos, newSpawn.unitSize))
				{
					UnitSpawnInfo newUnitSpawnInfo = new UnitSpawnInfo();
					newUnitSpawnInfo.owner = newSpawn.owner;
					newUnitSpawnInfo.unit = currentUnit;
					newUnitSpawnInfo.pos = inbetweenPos;
					newUnitSpawnInfo.drawColor = drawInfo.color;
					newUnitSpawnInfo.newDraw = drawInfo.newDraw;
					newUnitSpawnInfo.unitSize = curUnitSize;
					prevUnitSpawns.Add(newUnitSpawnInfo);
					BeginUnitSpawning(newUnitSpawnInfo);
				}
			}
		}
	}
	
	private void BeginUnitSpawning(UnitSpawnInfo unitSpawn) {
		
		// Cost is checked and taken per unit, so a long stroke stops producing units once currency
		// drops below the cost, while later points are still recorded.
		if(this.dataManager.GetCurrentPlayerCurrency() >= this.GetCurrentUnitCost()) {
			this.dataManager.ModifyCurrentPlayerCurrency(-this.GetCurrentUnitCost());
			SpawnUnit(unitSpawn);
		}

	}
	
	private void SpawnUnit(UnitSpawnInfo unitSpawn) {
		GameObject textEffect = Instantiate(unitCostText, unitSpawn.pos, Quaternion.identity) as GameObject;
		FloatingText text = textEffect.GetComponent<FloatingText>();
		text.SetText((-unitData[unitSpawn.unit].prefab.GetComponent<Unit>().stats.unitPaintCost).ToString());
		text.Fire();
		
		if(soloPlayMode) soloPlayMode.UpdateUnitsUsed( this.GetPlayerUnitButtonValue(unitSpawn.unit) );
		AddUnit(unitSpawn.unit, unitSpawn.pos, unitSpawn.owner);
	}
	
	/// <summary>
	/// Returns the slot of the unit id in player 0's unit list, or 0 when it is not found.
	/// </summary>
	private int GetPlayerUnitButtonValue(int unit) {
		for(int i=0; i<dataManager.playerData[0].units.Length;i++) {
			if(dataManager.playerData[0].units[i] == unit) {
				return i;
			}
		}
		return 0;
	}
	
	public int GetCurrentUnitCost() {
		return this.unitData[currentUnit].prefab.GetComponent<Unit>().stats.unitPaintCost;
	}

	/// <summary>
	/// Each AddUnit overload ignores ids at or past the end of unitData. This one uses currentUnit
	/// and passes no owner.
	/// </summary>
	public void AddUnit(Vector3 pos)
	{
		if(currentUnit < unitData.Length)
		{
			spawner.AddUnit(unitData[currentUnit].prefab, pos);
		}
	}

	public void AddUnit(int unit, Vector3 pos)
	{
		if(unit < unitData.Length)
		{
			spawner.AddUnit(unitData[unit].prefab, pos);
		}
	}
	
	public void AddUnit(int unit, Vector3 pos, int owner)
	{
		if(unit < unitData.Length)
		{
			spawner.AddUnit(unitData[unit].prefab, pos, owner);
		}
	}
}
