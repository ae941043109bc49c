using UnityEngine;
using System.Collections;

public class LoadSceneAsyncOnStart : MonoBehaviour {

	public string sceneName = "MainMenu";
	public float waitSmoothTime = 1.5f;

	void Start () {
		// Check for a level name holder
		GameObject nameHolder = GameObject.FindGameObjectWithTag ("LoadLevelName");
		
		// Load based on object else load main menu
		if (nameHolder) {
			sceneName = nameHolder.GetComponent<LoadLevelNameHolder>().GetLevelName();
			Destroy (nameHolder.gameObject);
		} else {

			// Here we check and update the player prefs so we dont have
			// to do it in everyscript. currently player prefs stores unlocked
			// units using the index for a unit in the unitlist.
			if (PlayerPrefs.GetInt ("BattleBrush_HasRunCheck") == 0) {
				PlayerPrefs.SetInt ("BattleBrushSurvivalModeHighScore", 0);
				PlayerPrefs.SetInt ("BattleBrushGUISlot_3_Unlocked", 0);
				PlayerPrefs.SetInt ("BattleBrushGUISlot_4_Unlocked", 0);
				PlayerPrefs.SetInt ("BattleBrushPlayerCoinTotal", 0);
				PlayerPrefs.SetInt ("BattleBrushPlayerBonusStars", 0);

				for (int i = 0; i < 18; i++) {
					PlayerPrefs.SetInt ("BattleBrushUnit" + i + "Unlocked", 0);
					PlayerPrefs.SetInt ("BattleBrushUnit" + i + "NewDisabled", 0);
				}

				for (int i = 0; i < 5; i++) {
					PlayerPrefs.SetInt ("Player_0_UnitSlot_" + i + "_UnitId", -1);
				}

				for (int i = 0; i < 3; i++) {
					PlayerPrefs.SetInt ("BattleBrushCampaignWorld" + (i+1) + "CurrentLevel", 0);
					for (int j = 0; j < 5; j++) {
						PlayerPrefs.SetInt ("BattleBrushCampaignWorld" + (i+1) + "Level" + (j+1) + "Rating" , 0);
					}
				}
				
				// values plz
				PlayerPrefs.SetInt("BattleBrush_HasRunCheck", 1);
				PlayerPrefs.SetInt("Player_0_UnitSlot_" + 0 + "_UnitId", 0);
				PlayerPrefs.SetInt("BattleBrushLifetimeUnitsSlain", 0);
				PlayerPrefs.SetInt("BattleBrushCurrentPlayerLevel", 0);
				PlayerPrefs.SetInt("BattleBrushUnitsKilledUponLevelup", 0);
				PlayerPrefs.SetInt("BattleBrush_Player_PaintLimit", PlayerLevelConstants.playerStartingPaintTotal);

				sceneName = "World_1_Level_1";
			}

			// this sets the player to default unit load out...
			if(PlayerPrefs.GetInt ("BattleBrushResetLoadout_UnitUpdate") == 0)
			{
				PlayerPrefs.SetInt("BattleBrushResetLoadout_UnitUpdate", 1);
				PlayerPrefs.SetInt("Player_0_UnitSlot_" + 0 + "_UnitId", 0);
				PlayerPrefs.SetInt("Player_0_UnitSlot_" + 1 + "_UnitId", -1);
				PlayerPrefs.SetInt("Player_0_UnitSlot_" + 2 + "_UnitId", -1);
				PlayerPrefs.SetInt("Player_0_UnitSlot_" + 3 + "_UnitId", -1);
				PlayerPrefs.SetInt("Player_0_UnitSlot_" + 4 + "_UnitId", -1);
			}
		}
		StartCoroutine(LoadTargetScene(sceneName));
	}
	
	public IEnumerator LoadTargetScene(string scene)
	{
		yield return new WaitForSeconds(waitSmoothTime);
		Application.backgroundLoadingPriority = ThreadPriority.Low; 
		Application.LoadLevelAsync(scene);
	}

}
