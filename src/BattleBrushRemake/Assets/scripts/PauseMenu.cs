/*
 * Pauses and resumes play by toggling the pause menu object, setting Time.timeScale to 0 or back
 * to the scale captured in Start, and passing the same paused flag to the GUI and controls.
 * Leaving the level or pausing logs analytics events, with names built from either survivor mode
 * or the current world and level. Restart and level select restore the time scale before handing
 * off. Start must run first, because it fetches every collaborator from the main camera object.
 */
using UnityEngine;
using System.Collections.Generic;

public class PauseMenu : MonoBehaviour {

    public GameObject pauseMenuObj;
    public UIImageButton pauseButton;
    public GameObject sfxMutedIcon;
    public GameObject musicMutedIcon;

    private PlayerGUI playerGUI;
    private PlayerControls playerControls;
    private SoloPlayVsAIMode gameModeClass;
    private GameManager gameManager;

    /// <summary>
    /// Time scale captured in Start; unpausing, restarting and leaving all restore this value
    /// instead of assuming 1.
    /// </summary>
    private float originalTimeScale = 1.0f;

    // Use this for initialization
    void Start() {

        // All four components are read off the object tagged MainCamera, and any it lacks leaves
        // its field null.
        GameObject mainCam = GameObject.FindGameObjectWithTag("MainCamera");
        playerGUI = mainCam.GetComponent<PlayerGUI>();
        playerControls = mainCam.GetComponent<PlayerControls>();
        gameModeClass = mainCam.GetComponent<SoloPlayVsAIMode>();
        gameManager = mainCam.GetComponent<GameManager>();
        originalTimeScale = Time.timeScale;
    }

    void TogglePauseMenu() {

        // The direction comes from the menu's current visibility: hidden means pause at scale 0,
        // and shown means resume at originalTimeScale.
        bool enable = !pauseMenuObj.activeInHierarchy;
        float newTimeScale = originalTimeScale;
        if (enable == true) {

            newTimeScale = 0;

            // Analytics are sent only when pausing. A spawner set to pick randomly counts as
            // survivor mode; otherwise world 2, level 5 yields World_2_Level_5.
            string level = "";
            if (gameManager.GetComponent<AiFormationSpawner>().randomlySelect == true) {
                level = "SurvivorMode";
            }
            else {
                level = "World_"+gameManager.gameModeData.soloVsAIData.world+"_Level_"+gameManager.gameModeData.soloVsAIData.level;
            }
            Dictionary<string, string> p = new Dictionary<string, string>()
            {
                {"Level",level}
            };
            Analytics.LogEvent("PauseLevel", p);
        }
        pauseMenuObj.SetActive(enable);
        Time.timeScale = newTimeScale;
        // The GUI and controls receive the same flag, so display and input match the menu state.
        playerGUI.SetPaused(enable);
        playerControls.SetPaused(enable);
    }

    void RestartLevel() {
        // The scale is restored before the reset so the level does not restart frozen from the
        // pause.
        Time.timeScale = originalTimeScale;
        gameModeClass.ResetLevel();
    }

    void LevelSelect() {

        // Logs an end event, then stores which menu screen to open in PlayerPrefs: 0 for survivor
        // mode, or 1 plus the current world.
        Dictionary<string, string> p = new Dictionary<string, string>();

        string level = "";

        if (gameManager.GetComponent<AiFormationSpawner>().randomlySelect == true) {

            level = "SurvivorModeEnd";

            p.Add("WaveAchieved", gameManager.GetComponent<SoloPlayVsAIMode>().GetWaveAchieved());
            // Fixed values record a quit with no income or stars.
            p.Add("TotalIncome", "0");
            p.Add("Quit", "1");
            PlayerPrefs.SetInt("BaseMenuScreen", 0);
        }
        else {
            level = "World_"+gameManager.gameModeData.soloVsAIData.world+"_Level_"+gameManager.gameModeData.soloVsAIData.level+"_End";
            p.Add("StarCount", "0");
            p.Add("Wave", gameManager.GetComponent<SoloPlayVsAIMode>().GetCurrentWaveStr());
            PlayerPrefs.SetInt("BaseMenuScreen", 1);
            PlayerPrefs.SetInt("BattleBrush_CurrentMenuWorld", gameManager.gameModeData.soloVsAIData.world);
        }

        Analytics.LogEvent(level, p);



        // SOLOPLAY_SURVIVORMODE_RESULT_BY_UNIT
        for (int i = 0; i < 5; ++i) {

            Dictionary<string, string> pUnitResults = new Dictionary<string, string>();

            string unitCount = gameManager.GetComponent<SoloPlayVsAIMode>().GetUnitCountString(i);
            if (unitCount.Length > 0) {
                pUnitResults.Add("NumberCreated", unitCount);
            }

            string unitName = gameManager.GetComponent<SoloPlayVsAIMode>().GetUnitName(i);
            if (unitName.Length > 0) {
                pUnitResults.Add("LevelResult", "Quit");
            }

            if (unitCount.Length > 0) {
                Analytics.LogEvent("Unit_" + gameManager.GetComponent<SoloPlayVsAIMode>().GetUnitName(i) + "_Used", pUnitResults);
            }
        }


        // The scale is restored before loading so the main menu does not open at scale 0.
        Time.timeScale = originalTimeScale;
        gameManager.LoadLevel("MainMenu");
    }

    void MuteSFX() {

        // Only the icon's visibility flips here; this method changes no audio setting.
        sfxMutedIcon.SetActive(!sfxMutedIcon.activeInHierarchy);

    }

    void MuteMusic() {

        musicMutedIcon.SetActive(!musicMutedIcon.activeInHierarchy);

    }

    // Update is called once per frame
    void Update() {
    }
}
