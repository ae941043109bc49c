/*
 * Runs a single-player defence game against AI waves, either as an endless survival run (when the
 * spawner picks formations at random) or as a campaign level with a fixed wave list. SetData must
 * run before Unity calls Start, and SetupGame must run before StartGame, because those methods
 * fill the data, class links, spawner and audio fields the rest of the code reads. StartGame
 * starts the music and the SinglePlayerSurvival coroutine, which loops wave by wave while the
 * player has HP. It opens each wave by setting canDraw and regening, which gate brush input and
 * paint regeneration. When the loop ends, the coroutine writes coins, kills, level, progress and
 * high score to PlayerPrefs, shows the result screen and logs analytics.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SoloPlayVsAIMode : BaseGameMode {
    /// <summary>
    /// Mode settings from SetData(SoloVsAIData); Start and almost every later method read through
    /// it, so it must be set first.
    /// </summary>
    private SoloVsAIData data;
    private GameClassLinks classes;
    private AiFormationSpawner spawner;
    private PlayerDataManager dataManager;
    private SpawnController spawnController;
    private UnitManager unitManager;
    private AudioSource brushAudio;
    private AudioSource gameManagerAudio;
    private AudioSource musicSource;
    private GameManager gameManager;
    /// <summary>
    /// Built in SetupGame to reach 100 px past each screen edge; on a 1920x1080 screen it spans x
    /// -100..2020 and y -100..1180.
    /// </summary>
    private Rect defenseDrawArea;
    /// <summary>
    /// Checked by RegenPaint on each tick; SinglePlayerSurvival sets it true when a wave starts and
    /// false when the wave ends.
    /// </summary>
    private bool regening = true;
    /// <summary>
    /// True only while a wave is in play; InputStart and OnInput refuse to draw when it is false.
    /// </summary>
    private bool canDraw;
    /// <summary>
    /// Stays 0 when difficulty levels are used or formations are picked at random;
    /// UpdateWaveSpawner treats 0 as "no known total" and then tracks the high score.
    /// </summary>
    private int waveCount = 0;
    /// <summary>
    /// Counts waves that actually had attackers tagged "1" once drawing opened; it is reset to 0
    /// after the start message.
    /// </summary>
    private int rounds;
    /// <summary>
    /// Set when no high score was stored at setup or when a wave beats the stored one; at the end
    /// it chooses the win or lose message and the star object.
    /// </summary>
    private bool newHighScore;
    /// <summary>
    /// One counter per unit slot, five in all, created in Start; the end-of-game analytics loop
    /// reads indices 0..4.
    /// </summary>
    private int[] unitsUsed;

    /// <summary>
    /// Bucket edges passed with a count to Analytics.ToRange, so analytics report a range string
    /// instead of the exact number.
    /// </summary>
    public static int[] unitUsedBucket = new int[]{0, 1, 10, 20, 40, 60, 90, 150, 250, 500};
    public static int[] totalIncomeBucket = new int[]{0, 1, 100, 250, 500, 1000, 2500, 5000, 10000, 20000};
    public static int[] waveAchievedBucket = new int[]{0, 1, 5, 10, 15, 20, 25, 30, 35, 40, 45, 50, 60, 80, 90, 2000};

    /// <summary>
    /// Same bucketed string that the survival end event logs as WaveAchieved.
    /// </summary>
    public string GetWaveAchieved() {
        return Analytics.ToRange(rounds, waveAchievedBucket);
    }

    #region Base Functions

    /// <summary>
    /// Reads through the class links, so it only works after SetupGame has stored them.
    /// </summary>
    public override GameStateController.GameState GetState() {
        return classes.gameState.GetState();
    }

    public override bool GetCanDraw() {
        return canDraw;
    }

    public override void SetGameManager(GameManager gameMan) {
        gameManager = gameMan;
    }

    public override void SetData(MultiplayerPassAndPlayData gameModeData) {
        // Not needed.
    }

    public override void SetData(SoloVsAIData gameModeData) {
        data = gameModeData;
    }

    /// <summary>
    /// Forces regenAmnt to 2, replacing whatever SetData supplied, and sizes unitsUsed to match the
    /// five-slot analytics loop.
    /// </summary>
    private void Start() {
        data.regenAmnt = 2;
        unitsUsed = new int[5];

        dataManager = gameObject.GetComponent<PlayerDataManager>();
        spawnController = gameObject.GetComponent<SpawnController>();
        unitManager = GetComponent<UnitManager>();
    }

    public string GetUnitCountString(int val) {
        return Analytics.ToRange(GetUnitCount (val), unitUsedBucket);
    }

    /// <summary>
    /// Looks up player 0's unit in slot val; -1 marks an empty slot and gives an empty string,
    /// which the end-of-game analytics use to skip LevelResult.
    /// </summary>
    public string GetUnitName(int val) {
        string name = string.Empty;

        if (dataManager.playerData [0].units [val] != -1) {
            name = spawnController.unitList.unitList [dataManager.playerData [0].units [val]].name;
        }

        return name;
    }

    public int GetCurrentWave() {
        return rounds;
    }

    /// <summary>
    /// Raw counter with no bounds check; val outside 0..4 throws.
    /// </summary>
    public int GetUnitCount(int val) {
        return unitsUsed [val];
    }

    public void UpdateUnitsUsed(int unit) {
        unitsUsed [unit]++;
    }

    /// <summary>
    /// Random.Range with int arguments excludes the upper bound, so any clip index from 0 to
    /// Length-1 can be picked; musicSource comes from SetupGame.
    /// </summary>
    public override void StartGame() {
        musicSource.clip = data.music[Random.Range(0, data.music.Length)];
        musicSource.loop = true;
        musicSource.Play();

        StartCoroutine(SinglePlayerSurvival());

        // Regeneration
        if (data.regeneratingPaint) {
            StartCoroutine(RegenPaint());
        }
    }

    /// <summary>
    /// Takes the current player's PlayerData once, at start; SetupGame has set that player to 0.
    /// Every regenTickRate seconds, and only while regening, it adds regenAmnt and clamps to
    /// maxCurrency unless exceeding is allowed. With 99 of 100 paint and an amount of 2, the result
    /// is 101, clamped to 100. The extra frame yield makes each cycle last one frame longer than
    /// the tick rate. The loop runs until the coroutine is stopped.
    /// </summary>
    IEnumerator RegenPaint() {
        PlayerData pData = classes.playerData.playerData[classes.playerData.currentPlayer];
        while(true) {
            yield return new WaitForSeconds(data.regenTickRate);
            if (regening) {
                pData.currency += data.regenAmnt;
                if (!data.regenExceedsMaximumPaint) {
                    pData.currency = Mathf.Clamp(pData.currency, 0, pData.maxCurrency);
                }
            }
            yield return null;
        }
    }

    /// <summary>
    /// Stores the links and audio sources, puts the spawner in difficulty mode if configured,
    /// refills player 0's paint, resets the brush and GUI to defence, and prepares the high score
    /// and the draw area.
    /// </summary>
    public override void SetupGame(GameClassLinks links, AudioSource brushAudioSource, AudioSource gameManagerAudioSource, AudioSource musicAudioSource) {
        classes = links;
        brushAudio = brushAudioSource;
        gameManagerAudio = gameManagerAudioSource;
        musicSource = musicAudioSource;
        spawner = gameObject.GetComponent<AiFormationSpawner>();
        if (spawner) {
            spawner.useDifficultyLevels = data.usesDifficultyLevels;
        }

        if (data.waveTracker) {
            data.waveTracker.gameObject.SetActive(true);
        }

		// Only a fixed, non-random wave list has a known total, which lets the tracker show
		// "wave/total".
		if (!data.usesDifficultyLevels && !spawner.randomlySelect) {
			waveCount = spawner.GetWaveCount ();
		}

        // 0 is the player, all other numbers should be the AI.
        classes.playerData.currentPlayer = 0;
        // Paint starts full each time the game is set up.
        classes.playerData.playerData[0].currency = classes.playerData.playerData[0].maxCurrency;
        classes.drawControl.SetBrushColor(0);

        // Set the invert just in case the player picked infinity frost before this mode
        classes.brushControl.invert = false;

        classes.playerData.lockMaxPlayercurrency = data.lockMaxPlayercurrency;

        // Defence state is what GetState reports from here on.
        classes.gameState.SetState(GameStateController.GameState.Defense);

        // Up Top
        classes.playerGUI.SetShowDonePaintingButton(false);
        classes.playerGUI.SetShowPaintLeftBar(true);
        classes.playerGUI.SetShowUpperGUIBar(false);

        // Reset Stored data.
        classes.spawner.SetFreePaint();

        // Score Label & High Score
        if (data.usesDifficultyLevels && data.highScoreWaveTracker) {
            // PlayerPrefs returns 0 when the key is missing, so a first-ever run takes the else
            // branch and counts as a new high score.
            int highScore = PlayerPrefs.GetInt("BattleBrushSurvivalModeHighScore");
            data.highScoreWaveTracker.gameObject.SetActive(true);
            if (highScore > 0) {
                data.highScoreWaveTracker.text.text = highScore.ToString();
            } else {
                newHighScore = true;
            }
        }

        // Oversized so the whole screen, plus a margin, counts as drawing area during defence.
        defenseDrawArea = new Rect(-100, -100, Screen.width + 200, Screen.height + 200);
    }

    /// <summary>
    /// Toggles between players 0 and 1 and inverts the brush for player 1. Units of the player
    /// losing control get their indicator and inverted animations turned on; the new player's units
    /// get both turned off. Null array entries, such as destroyed objects, are skipped.
    /// </summary>
    public override void SwitchActivePlayer() {
        int old = classes.playerData.currentPlayer;
        classes.playerData.currentPlayer = classes.playerData.currentPlayer == 0 ? 1 : 0;

        if (classes.playerData.currentPlayer == 0) {
            classes.brushControl.invert = false;
        } else {
            classes.brushControl.invert = true;
        }

        GameObject[] units = classes.unitManager.GetUnits(old);
        foreach (GameObject unit in units) {
            if (unit) {
                Unit unitIns = unit.GetComponent<Unit>();
                unitIns.SetIndicator(true);
                unitIns.SetInvertAnims(true);
            }
        }

        units = classes.unitManager.GetUnits(classes.playerData.currentPlayer);
        foreach (GameObject unit in units) {
            if (unit) {
                Unit unitIns = unit.GetComponent<Unit>();
                unitIns.SetIndicator(false);
                unitIns.SetInvertAnims(false);
            }
        }
    }
    
    public override void DonePainting() {
        // Nothing
    }

    /// <summary>
    /// Player units carry the tag "0". When clearUnitsOnWave is set, each unit refunds
    /// percentUnitCostRefund of its paint cost and is then killed with a large health hit; a cost
    /// of 10 at 0.5 refunds 5, and the int cast drops any fraction. Otherwise the surviving units
    /// are only set idle.
    /// </summary>
    private void ClearAllUnits() {
        if (data.clearUnitsOnWave) {
            PlayerData playerData = classes.playerData.playerData[classes.playerData.currentPlayer];

            GameObject[] playerUnits = GameObject.FindGameObjectsWithTag("0");

            foreach (GameObject unit in playerUnits) {
                playerData.currency += (int)(unit.gameObject.GetComponent<Unit>().stats.unitPaintCost * data.percentUnitCostRefund);
                if (!data.rewardExceedsMaximumPaint) {
                    playerData.currency = Mathf.Clamp(playerData.currency, 0, playerData.maxCurrency);
                }
                unit.gameObject.GetComponent<UnitHealthControl>().ModifyHealth(-100000);
            }
        } else {
            GameObject[] playerUnits = GameObject.FindGameObjectsWithTag("0");
            foreach (GameObject unit in playerUnits) {
                unit.gameObject.GetComponent<UnitStateManager>().SetState(UnitStateManager.UnitState.UnitIdle);
            }
        }
    }

    /// <summary>
    /// Main wave loop. It shows the start message, then for each wave clears player units,
    /// optionally shows the formation text, spawns the wave, opens drawing and waits until no
    /// attackers remain or the player's HP is gone. After the loop it applies rewards and progress.
    /// </summary>
    IEnumerator SinglePlayerSurvival() {
        UpdateWaveSpawner(1);

        string msg = data.startGameMessage;

        // One frame passes before the start message is shown.
        yield return null;

        if (data.startGameMessage.Length > 0) {
            msg = data.startGameMessage;
            classes.playerGUI.DisplayMessage(msg);
            // Waits until the GUI stops showing this message or replaces it with another one.
            while (classes.playerGUI.GetMessageText() == msg && classes.playerGUI.GetDisplayingMessage()) {
                yield return null;
            }
        }

        rounds = 0;
    		
    		// Only used if randomlySelect is false
    		bool holdingAttackers = true;

        // Leaves either when player 0's HP reaches 0 or through the IsDoneSpawning break below.
        while(classes.playerData.playerData[0].currentHP > 0) {

            // Get Rid of Player Units
            ClearAllUnits();

            // Display
            if (!spawner.randomlySelect) {
                // Only fixed formations have a description to show before the wave.
                msg = spawner.GetFormationDescription();
                if (msg != null && msg.Length > 0) {
                    classes.playerGUI.DisplayMessage (msg);
                    while (classes.playerGUI.GetMessageText () == msg && classes.playerGUI.GetDisplayingMessage ()) {
                        yield return null;
                    }
                }
            }

            // Spawn next AI Wave
            while(!spawner.SpawnNextWave()) {
                // SpawnNextWave is polled once per frame until it reports success.
                yield return null;
            }

            // Let Player Draw
            classes.playerGUI.SetDrawingArea(defenseDrawArea);

            regening = true;
            canDraw = true;

            // The round counter only advances if the spawn produced attackers; the first wave
            // moves rounds from 0 to 1 and refreshes the tracker with 1.
            GameObject[] unitsAttacking = GameObject.FindGameObjectsWithTag("1");
            if (unitsAttacking.Length > 0) {
                rounds++;
                UpdateWaveSpawner (rounds);
            }

            // Until all AI Done, show.
			while(true) {
				// Get Latest AI count.
				unitsAttacking = GameObject.FindGameObjectsWithTag("1");

				// holdingAttackers is declared outside the wave loop and is never set back to
				// true. Fixed-formation attackers stay idle until the player has at least one
				// unit; then they are switched to attack-move once, and later waves are left alone
				// here.
				if (holdingAttackers && !spawner.randomlySelect) {
					GameObject[] unitsDefending = unitManager.GetUnits(0);
					UnitStateManager.UnitState targetState = UnitStateManager.UnitState.UnitIdle;

					if (unitsDefending.Length < 1) {
						targetState = UnitStateManager.UnitState.UnitIdle;
					} else {
						targetState = UnitStateManager.UnitState.UnitAttackMoving;
						holdingAttackers = false;
					}

					foreach (GameObject unitObj in unitsAttacking) {
						Unit unit = unitObj.GetComponent<Unit> ();
						unit.SetCurrentState (targetState);
					}
				}

				// While attackers remain, the loop checks each frame whether the player has died;
				// if so, every attacker and defender is killed and the wave ends.
				if (unitsAttacking.Length > 0) {
                    // Check if we lost the round.
                    if (classes.playerData.playerData[0].currentHP <= 0) {

                        GameObject[] unitsDefending = GameObject.FindGameObjectsWithTag("0");

                        foreach (GameObject unit in unitsAttacking) {
                            if (unit) {
                                Unit u = unit.GetComponent<Unit> ();
                                u.GetHealthController ().ModifyHealth (-1000000);
                            }
                        }

                        foreach (GameObject unit in unitsDefending) {
                            if (unit) {
                                Unit u = unit.GetComponent<Unit> ();
                                u.GetHealthController ().ModifyHealth (-1000000);
                            }
                        }
                        break;
                    }

					yield return null;
				} else {
                    // No attackers left: a dead player ends the wave with no reward; otherwise
                    // paintPerWave is added and clamped unless rewards may exceed the maximum.
                    if (classes.playerData.playerData[0].currentHP <= 0) {
                        break;
                    }

					// Round over, add player currency
					PlayerData pData = classes.playerData.playerData [classes.playerData.currentPlayer];
					pData.currency += data.paintPerWave;
					if (!data.rewardExceedsMaximumPaint) {
						pData.currency = Mathf.Clamp (pData.currency, 0, pData.maxCurrency);
					}
					break;
				}
			}

            // Between waves the player can neither draw nor regenerate paint.
            regening = false;
            canDraw = false;

            // A finished spawner ends the game even though the player is still alive.
            if (spawner.IsDoneSpawning()) {
                break;
            }
        }
 
        string unitLevelResult = "Win";

        // Survival branch: there is no win check here; the outcome depends only on whether a new
        // high score was set.
        if (spawner.randomlySelect) {
            data.victoryScreen.gameObject.SetActive(true);

            string curEndMsg = newHighScore ? data.winGameMessage : data.loseGameMessage;
            msg = "You survived " + rounds + " Rounds!\n\n" + curEndMsg;

            // Coins are weighted by the counts GetWaveDifficultyCount returns for difficulties 0,
            // 1 and 2; for example, rewards 5/10/20 with counts 3/2/1 give 15+20+20 = 55.
            int coinReward = data.coinRewardPerEasyWave * spawner.GetWaveDifficultyCount (0) + data.coinRewardPerMediumWave * spawner.GetWaveDifficultyCount (1) + data.coinRewardPerHardWave * spawner.GetWaveDifficultyCount (2);

            // The coin total accumulates across plays in PlayerPrefs.
            int currentCoinCount = PlayerPrefs.GetInt("BattleBrushPlayerCoinTotal") + coinReward;
            PlayerPrefs.SetInt("BattleBrushPlayerCoinTotal", currentCoinCount);

            // units slain
            int unitsSlain = unitManager.GetTotalUnitsSlain();
            // prevUnitsSlain keeps the lifetime total from before this game.
            int realTotalUnitsSlain = PlayerPrefs.GetInt ("BattleBrushLifetimeUnitsSlain");
            int prevUnitsSlain = realTotalUnitsSlain;
            realTotalUnitsSlain += unitsSlain;
            PlayerPrefs.SetInt ("BattleBrushLifetimeUnitsSlain", realTotalUnitsSlain);

            // player level
            int unitsKilledOnLevelUp = PlayerPrefs.GetInt("BattleBrushUnitsKilledUponLevelup");
            int currentLevel = PlayerPrefs.GetInt ("BattleBrushCurrentPlayerLevel");
            int oldLevelVal = currentLevel;
            data.victoryScreen.playerLevelTxt.text = currentLevel.ToString ();
            // The threshold is the entry for the current level, or the last entry when the level
            // is outside the table. At most one level is gained per game, and only if the kills
            // since the last level-up exceed the threshold. For example, a threshold of 50, a
            // stored mark of 100 and a lifetime total of 160 give 60 > 50, so the level rises and
            // the mark becomes 160.
            int nextLevelUpValue = PlayerLevelConstants.levelUpThresholds [PlayerLevelConstants.levelUpThresholds.Length - 1];
            int oldNextLevelUpVal = nextLevelUpValue;
            if(currentLevel < PlayerLevelConstants.levelUpThresholds.Length && currentLevel >= 0) {
                nextLevelUpValue = PlayerLevelConstants.levelUpThresholds [currentLevel];
                oldNextLevelUpVal = nextLevelUpValue;
            }
            
            // Stays 0 when no level was gained.
            int newNextLevelUpVal = 0;
            if (nextLevelUpValue < realTotalUnitsSlain - unitsKilledOnLevelUp) {
                PlayerPrefs.SetInt ("BattleBrushCurrentPlayerLevel", ++currentLevel);
                PlayerPrefs.SetInt ("BattleBrushUnitsKilledUponLevelup", realTotalUnitsSlain);

                OnPlayerLevelUp(currentLevel);

                newNextLevelUpVal = PlayerLevelConstants.levelUpThresholds [PlayerLevelConstants.levelUpThresholds.Length - 1];
                if(currentLevel < PlayerLevelConstants.levelUpThresholds.Length && currentLevel >= 0) {
                    newNextLevelUpVal = PlayerLevelConstants.levelUpThresholds [currentLevel];
                }
            }

            data.victoryScreen.gameObject.SetActive(true);
            // The last argument is the stored level-up mark minus the pre-game lifetime total.
            data.victoryScreen.AnimateToNewLevel(oldLevelVal, currentLevel, new Vector2(0, oldNextLevelUpVal), new Vector2(0, newNextLevelUpVal), unitsSlain, unitsKilledOnLevelUp - prevUnitsSlain);

            data.victoryScreen.levelHPPercentage.text = msg;
            data.victoryScreen.levelName.text = rounds.ToString();
            data.victoryScreen.playerLevelTxt.text = currentCoinCount.ToString ("n0");
            data.victoryScreen.goldEarnedTxt.text = coinReward.ToString("n0");
            data.victoryScreen.HidePauseMenu();
            data.victoryScreen.PlayAnim ();

            // The saved high score is rounds, and only one of the two star objects stays visible.
            if (newHighScore) {
                PlayerPrefs.SetInt("BattleBrushSurvivalModeHighScore", rounds);
                data.victoryScreen.starsFail.gameObject.SetActive (false);

                unitLevelResult = "Win";
            } else {
                data.victoryScreen.starsWin.gameObject.SetActive (false);

                unitLevelResult = "Loss";
            }

            Dictionary<string, string> parameters2 = new Dictionary<string, string>();
            string level = "SurvivorModeEnd";
            // Survival stores 0 for BaseMenuScreen; the campaign branch stores 1.
            PlayerPrefs.SetInt("BaseMenuScreen", 0);
            parameters2.Add("WaveAchieved", Analytics.ToRange(rounds, waveAchievedBucket));
            parameters2.Add("TotalIncome", Analytics.ToRange(coinReward, totalIncomeBucket));
            parameters2.Add("Quit", "0");
            Analytics.LogEvent(level, parameters2);
        } else {
            // Campaign branch: the result depends on HP, and HP rules apply to the whole level.
            int hpLeft = classes.playerData.playerData [classes.playerData.currentPlayer].currentHP;
            int hpMax = classes.playerData.playerData [classes.playerData.currentPlayer].totalHP;
            
            // Set Dictionary values
            Dictionary<string, string> parameters = new Dictionary<string, string>();
            // A win needs both a finished spawner and HP left.
            if (spawner.IsDoneSpawning() && hpLeft > 0) {
                unitLevelResult = "Win";
                msg = data.winGameMessage;

                // Only update player's progress if the current level is not finished yet.
                if (PlayerPrefs.GetInt ("BattleBrushCampaignWorld" + data.world + "CurrentLevel", 0) <= data.level) {
                    PlayerPrefs.SetInt ("BattleBrushCampaignWorld" + data.world + "CurrentLevel", data.level);
                }

                // Compute star rating.
                // Hp rules are overall for whole level.  Don't use local hp.
                int rating = 3;
                if (hpLeft != hpMax) {
                    // For now, if they didn't loose more than 50% of health, they get 2 star.
                    rating = hpLeft < hpMax * 0.5f ? 1 : 2;
                }

                PlayerPrefs.SetInt ("BattleBrushCampaignWorld" + data.world + "Level" + data.level + "Rating", rating);
                parameters.Add ("StarCount", rating.ToString ());

                // Award player with coins
                data.coinRewardAtEnd = (int)((float)hpLeft / hpMax * data.coinRewardAtEnd);
                int currentCoinCount = PlayerPrefs.GetInt("BattleBrushPlayerCoinTotal") + data.coinRewardAtEnd;
                PlayerPrefs.SetInt("BattleBrushPlayerCoinTotal", currentCoinCount);

                // Lifetime kills and levelling are only updated when a victory screen is assigned;
                // they use the same rules as the survival branch.
                if (data.victoryScreen) {
                    // units slain
                    int unitsSlain = unitManager.GetTotalUnitsSlain();
                    int realTotalUnitsSlain = PlayerPrefs.GetInt ("BattleBrushLifetimeUnitsSlain");
                    int prevUnitsSlain = realTotalUnitsSlain;
                    realTotalUnitsSlain += unitsSlain;
                    PlayerPrefs.SetInt ("BattleBrushLifetimeUnitsSlain", realTotalUnitsSlain);

                    // player level
                    
                    int unitsKilledOnLevelUp = PlayerPrefs.GetInt("BattleBrushUnitsKilledUponLevelup");
                    int currentLevel = PlayerPrefs.GetInt ("BattleBrushCurrentPlayerLevel");
                    int oldLevelVal = currentLevel;
                    data.victoryScreen.playerLevelTxt.text = currentLevel.ToString ();
                    int nextLevelUpValue = PlayerLevelConstants.levelUpThresholds [PlayerLevelConstants.levelUpThresholds.Length - 1];
                    int oldNextLevelUpVal = nextLevelUpValue;
                    if(currentLevel < PlayerLevelConstants.levelUpThresholds.Length && currentLevel >= 0) {
                        nextLevelUpValue = PlayerLevelConstants.levelUpThresholds [currentLevel];
                        oldNextLevelUpVal = nextLevelUpValue;
                    }

                    int newNextLevelUpVal = 0;
                    if (nextLevelUpValue < realTotalUnitsSlain - unitsKilledOnLevelUp) {
                        PlayerPrefs.SetInt ("BattleBrushCurrentPlayerLevel", ++currentLevel);
                        PlayerPrefs.SetInt ("BattleBrushUnitsKilledUponLevelup", realTotalUnitsSlain);

                        OnPlayerLevelUp(currentLevel);

                        newNextLevelUpVal = PlayerLevelConstants.levelUpThresholds [PlayerLevelConstants.levelUpThresholds.Length - 1];
                        if(currentLevel < PlayerLevelConstants.levelUpThresholds.Length && currentLevel >= 0) {
                            newNextLevelUpVal = PlayerLevelConstants.levelUpThresholds [currentLevel];
                        }
                    }

                    data.victoryScreen.gameObject.SetActive(true);
                    data.victoryScreen.AnimateToNewLevel(oldLevelVal, currentLevel, new Vector2(0, oldNextLevelUpVal), new Vector2(0, newNextLevelUpVal), unitsSlain, unitsKilledOnLevelUp - prevUnitsSlain);

                    data.victoryScreen.SetStarRating (rating);
                    // Truncated to a whole percent, so 15 of 20 shows "75%".
                    data.victoryScreen.levelHPPercentage.text = ((int)((float)hpLeft / hpMax * 100f)).ToString() + "%";
                    data.victoryScreen.levelName.text = data.level.ToString ();
                    data.victoryScreen.goldEarnedTxt.text = data.coinRewardAtEnd.ToString ("n0");
                    data.victoryScreen.HidePauseMenu();
                }
            } else {
                // A loss gives no stars, coins or progress.
                unitLevelResult = "Loss";

                parameters.Add ("StarCount", "0");
                if (data.lossScreen) {
                    data.lossScreen.gameObject.SetActive(true);
                    data.lossScreen.levelName.text = data.level.ToString();
                    data.lossScreen.HidePauseMenu();
                    data.lossScreen.PlayAnim ();
                }
            }

            // Logged as "rounds/total", for example "4/10".
            parameters.Add ("Wave", rounds + "/" + waveCount);
            Analytics.LogEvent ("World_" + data.world + "_Level_" + data.level + "_End", parameters);

            // Move player the map position to the world they won in.
            PlayerPrefs.SetInt("BattleBrush_CurrentMenuWorld", data.world);

            // Stores the menu screen index the menu reads next; survival stores 0 instead.
            PlayerPrefs.SetInt("BaseMenuScreen", 1);
        }

        // End Unit Analytics
        for (int i = 0; i < 5; i++) {
            // One event per unit slot. The count is reported as a range, LevelResult is added only
            // for slots that have a unit name, and no event is logged when the range string is
            // empty.
            Dictionary<string, string> parameters2 = new Dictionary<string, string>();

            string count = GetUnitCountString (i);
            if (count.Length > 0) {
                parameters2.Add ("NumberCreated", count);
            }
            
            string key = GetUnitName (i);
            if (key.Length > 0) {
                parameters2.Add ("LevelResult", unitLevelResult);
            }
            
            if (count.Length > 0) {
                Analytics.LogEvent ("Unit_" + GetUnitName (i) + "_Used", parameters2);
            }
        }
    }

    /// <summary>
    /// Logs the level reached, raises the stored paint limit by the per-level amount, and then has
    /// playerData refresh its paint total from that new value.
    /// </summary>
    private void OnPlayerLevelUp(int levelAchieved) {
        // Analytics
        string key = "PlayerLevelReached_" + levelAchieved;
        Analytics.LogEvent (key);

        // Paint Limit 2.0
        int playerPaintLimit = PlayerPrefs.GetInt("BattleBrush_Player_PaintLimit");
        int newPlayerPaintLimit = playerPaintLimit + PlayerLevelConstants.playerPaintTotalPerLevel;
        PlayerPrefs.SetInt ("BattleBrush_Player_PaintLimit", newPlayerPaintLimit);
        classes.playerData.UpdatePlayerPaintTotal ();
    }

    /// <summary>
    /// With waveCount 0 (survival) this reads like "7/0".
    /// </summary>
    public string GetCurrentWaveStr() {
        return rounds + "/" + waveCount;
    }

    /// <summary>
    /// Needs both a wave tracker and a spawner. When there is no known total, it shows only the
    /// wave number and saves rounds as the high score once both rounds and val beat the stored
    /// value. At the start rounds is still 0, so nothing is saved until a wave has counted. A
    /// stored 5 with rounds reaching 6 saves 6.
    /// </summary>
    private void UpdateWaveSpawner(int val) {
        if (data.waveTracker && spawner) {
            if (waveCount == 0) {
                data.waveTracker.text.text = "" + val;

                // High Score
                if (data.highScoreWaveTracker) {
                    int highScore = PlayerPrefs.GetInt("BattleBrushSurvivalModeHighScore");
                    if (highScore < rounds && highScore < val) {
                        data.highScoreWaveTracker.text.text = rounds.ToString();
                        PlayerPrefs.SetInt("BattleBrushSurvivalModeHighScore", rounds);
                        newHighScore = true;
                    }
                }
            } else {
                data.waveTracker.text.text = "" + val + "/" + waveCount;

            }
        }
    }

    /// <summary>
    /// Drawing starts only when a wave is open and the paint covers the current unit cost;
    /// otherwise, including between waves, the out-of-paint sound plays and the paint bar shakes.
    /// </summary>
    public override void InputStart() {
        if(canDraw && classes.playerData.GetCurrentPlayerCurrency() >= classes.spawner.GetCurrentUnitCost()) {
            classes.playerGUI.SetCursor(true);
            classes.drawControl.StartDraw();

            brushAudio.clip = data.brushBrushingAudio;
            brushAudio.loop = true;
            brushAudio.Play();
        }
        else {
            brushAudio.clip = data.outOfPaintAudio;
            classes.playerGUI.ShakePaintBar();
            brushAudio.Play();
        }
    }

    /// <summary>
    /// Each throttled hit from PlayerControls queues a unit spawn at ground height 0.01, linked to
    /// the previous draw point. If the paint runs out mid-stroke, it stops the brushing loop, plays
    /// the out-of-paint clip once and hides the cursor.
    /// </summary>
    public override void OnInput(RaycastHit surface) {
        if (!canDraw) {
            return;
        }

        if(classes.playerData.GetCurrentPlayerCurrency() >= classes.spawner.GetCurrentUnitCost()) {
            Vector3 pos = new Vector3(surface.point.x, 0.01f, surface.point.z);
            classes.spawner.AddUnitSpawn(pos, classes.drawControl.GetPrevDraw());
            classes.drawControl.Draw(pos);
        } else {
            brushAudio.Stop();
            brushAudio.clip = data.outOfPaintAudio;
            classes.playerGUI.ShakePaintBar();
            brushAudio.loop = false;
            classes.playerGUI.SetCursor(false);
            brushAudio.Play();
        }
    }
    
    /// <summary>
    /// The scene name is "SurvivorMode" for survival or "World_{world}_Level_{level}" for the
    /// campaign; it is logged and then loaded by that name.
    /// </summary>
    public void ResetLevel() {
        string level = "None";

        if (spawner.randomlySelect) {
            level = "SurvivorMode";
        } else {
            level = "World_" + data.world + "_Level_" + data.level;
        }
        Dictionary<string, string> parameters = new Dictionary<string, string>();
        parameters.Add ("Level", level);
        Analytics.LogEvent("RetryLevel", parameters);

        Application.LoadLevel(level);
    }

    /// <summary>
    /// Ends the stroke and clears the spawner's stored stroke data, so the next stroke starts
    /// fresh.
    /// </summary>
    public override void InputEnd() {
        classes.playerGUI.SetCursor(false);
        classes.drawControl.EndDraw();

        // Reset Stored data.
        classes.spawner.ResetStoredData();

        // Only a source that is still looping is stopped, so a one-shot out-of-paint clip is
        // allowed to finish.
        if (brushAudio.loop) {
            brushAudio.clip = data.brushBrushingAudio;
            brushAudio.loop = false;
            brushAudio.Stop();
        }
    }
    #endregion
}
