/*
 * Spawns waves of enemy formations from prefabs in one of three modes: stepping through the
 * formations list in order, picking from it at random, or drawing from shuffled easy, medium and
 * hard pools as the wave count grows. Awake caches the UnitSpawner and UnitManager on the same
 * GameObject. When difficulty levels are on, Start shuffles the pools and sets the thresholds.
 * Each SpawnNextWave call instantiates one formation at spawnTrans, then sets every unit of the
 * owner to attack-move.
 */
using System;
using UnityEngine;

public class AiFormationSpawner : MonoBehaviour
{
	[Serializable]
	public class Formation
	{
		public string formationName;
		public string formationDescription;
		public GameObject formation;
	}
	
	public int owner = 1;

	public GameObject[] easyFormations;
	public GameObject[] mediumFormations;
	public GameObject[] hardFormations;

	public Formation[] formations;

	public Transform spawnTrans;

	public bool randomlySelect;
	
	public bool useDifficultyLevels;
	
	public GameObject emptyFormation;

	private int mediumThresh = 6;
	private int hardThresh = 12;

	private int nextSpawn = 0;

	private UnitSpawner spawner;
	private UnitManager unitManager;
	
	private bool doneSpawning;
	
	private int[] waveDifficultyCount;
	
	public int GetWaveDifficultyCount(int difficulty) {	
		return waveDifficultyCount[difficulty];
	}
	
	public int GetWaveCount() {
		return GetNonEmptyFormationCount();
	}
	
	public int GetNextSpawn() {
		return nextSpawn;
	}
	
	public string GetFormationDescription() {
		return useDifficultyLevels ? string.Empty : formations[nextSpawn].formationDescription;
	}
	
	public bool IsDoneSpawning() {
		return doneSpawning;
	}
	
	/// <summary>
	/// Counts entries whose prefab is not the emptyFormation placeholder, so placeholder slots stay
	/// out of the wave count.
	/// </summary>
	private int GetNonEmptyFormationCount() {
		int count = 0;
		foreach(Formation form in formations) {
			if(form.formation != emptyFormation) {
				count++;	
			}
		}
		return count;
	}
	
	void Awake() {
		spawner = gameObject.GetComponent<UnitSpawner>();
		unitManager = gameObject.GetComponent<UnitManager>();
	}
	
	void Start() {
		if(useDifficultyLevels) {
			RandomizeGameObjectArray(easyFormations);
			RandomizeGameObjectArray(mediumFormations);
			RandomizeGameObjectArray(hardFormations);
			mediumThresh = easyFormations.Length;
			hardThresh = mediumFormations.Length + mediumThresh;
			waveDifficultyCount = new int[3];
			waveDifficultyCount[0] = 0;
			waveDifficultyCount[1] = 0;
			waveDifficultyCount[2] = 0;
		}	
	}
	
	/// <summary>
	/// Shuffles in place with one swap per element, each between two different random positions.
	/// Arrays of zero or one element are left untouched, so the inner loop always has a second
	/// index to find.
	/// </summary>
	private void RandomizeGameObjectArray(GameObject[] arr) {
		if(arr != null && arr.Length > 1) {
			for(int i = 0; i < arr.Length; i++) {
				int r = UnityEngine.Random.Range(0, arr.Length);
				int r2 = r;
				while(r2 == r) {
					r2 = UnityEngine.Random.Range(0, arr.Length);		
				}
				GameObject temp = arr[r];
				arr[r] = arr[r2];	
				arr[r2] = temp;
			}	
		}
	}

	public bool SpawnNextWave() {
		int index;
		GameObject form;
			
			if(formations.Length>0) {
				form = formations[0].formation;	
			}
			
			if(useDifficultyLevels) {
				index = nextSpawn++;
				// Example with 4 easy and 3 medium prefabs, giving thresholds 4 and 7. After the
				// increment, waves 1 to 4 use easy[0..3]. Waves 5 to 7 use medium[0..2], found by
				// subtracting 4 from the old count. Wave 8 onward picks a random hard prefab.
				GameObject[] wave = nextSpawn > hardThresh ? hardFormations : nextSpawn > mediumThresh ? mediumFormations : easyFormations;
				int difficulty = nextSpawn > hardThresh ? 2 : nextSpawn > mediumThresh ? 1 : 0;
				waveDifficultyCount[difficulty]++;
				index = nextSpawn > hardThresh ? index - hardThresh : index >= mediumThresh ? index - mediumThresh : index;	
				if(nextSpawn > hardThresh) {
					index = UnityEngine.Random.Range(0, hardFormations.Length);
					form = hardFormations[index];
				}else{
					form = wave[index];
				}
			}else{
				if(randomlySelect) {
					index = UnityEngine.Random.Range(0, formations.Length);
				}else {
					index = nextSpawn++;
				}
				form = formations[index].formation;	
			}
			
			// Sequential mode wraps back to the first formation, and using the last index marks
			// spawning as done. Random mode never advances nextSpawn or sets doneSpawning.
			if(nextSpawn == formations.Length && !useDifficultyLevels && !randomlySelect) {
				nextSpawn = 0;
			}
		
			if(index == formations.Length - 1 && !randomlySelect && !useDifficultyLevels) {
				doneSpawning = true;
			}
			
			SpawnFormation(form);
			GameObject[] units = unitManager.GetUnits(owner);
			foreach(GameObject unit in units) {
				unit.GetComponent<Unit>().SetAttackMove();	
			}
			
		return true;
	}

	public void SpawnFormation(GameObject form)
	{
		GameObject wave = Instantiate(form, spawnTrans.position, spawnTrans.rotation) as GameObject;
		UnitFormation uf = wave.GetComponent<UnitFormation>();
		uf.unitSpawner = spawner;
		uf.owner = owner;
		uf.SpawnUnits();
	}
}
