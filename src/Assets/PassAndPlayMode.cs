/*
 * Runs a two-player, one-device game as a chain of coroutines. Ordering (a random coin flip) leads
 * to Attack, then Defense, then Combat, then EndCombat, which either loops back to Attack or shows
 * a result and loads the main menu. Each phase starts the next one only after setting the shared
 * game state, and each phase checks that state before doing anything. Phases talk through two
 * flags: canDraw is raised by a phase and lowered by DonePainting, and fadingLight is held by
 * SetFade while other code polls it. SetData must be called before SetupGame, because SetupGame
 * reads the data's light and currency-lock settings, and both must come before StartGame.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// Serializable settings for a solo mode; this game mode accepts it through a SetData overload but
/// ignores it, so none of these fields are read here.
/// </summary>
[System.Serializable]
public class SoloVsAIData : ModeData
{
    public bool clearUnitsOnWave = true;
    public bool fadeSplats = true;

    public AudioClip brushBrushingAudio;
    public AudioClip outOfPaintAudio;

    public AudioClip[] music;

    public bool regeneratingPaint;
    public int regenAmnt = 10;
    public float regenTickRate = 1.0f;

    public int level;
    public int paintPerWave = 1000;
    public float percentUnitCostRefund = 0;
    public bool regenExceedsMaximumPaint;
    public bool rewardExceedsMaximumPaint;

    public bool usesDifficultyLevels;

    public WaveTracker waveTracker;
    public WaveTracker highScoreWaveTracker;

    public int world = 1;

    public int coinRewardAtEnd = 1000;
    public int coinRewardPerEasyWave = 5;
    public int coinRewardPerMediumWave = 50;
    public int coinRewardPerHardWave = 500;

    public string startGameMessage;
    public string loseGameMessage;
    public string winGameMessage;

    public GUIVictoryScreen victoryScreen;
    public GUIVictoryScreen lossScreen;

	public bool lockMaxPlayercurrency = false;
}

/// <summary>
/// Turn order is fixed: the coin-flip winner attacks while the other player watches. The players
/// then swap, the defender places units, both armies fight, and after each non-final round the
/// previous defender becomes the attacker.
/// </summary>
public class PassAndPlayMode : BaseGameMode {
	/// <summary>
	/// Holds sounds, music, light, timings and per-turn paint. It is required by SetupGame and by
	/// every phase.
	/// </summary>
	private MultiplayerPassAndPlayData data;
	private GameClassLinks classes;
    private AudioSource brushAudio, gameManagerAudio, musicSource;
	private GameManager gameManager;

	/// <summary>
	/// Screen-space rectangles are computed once in SetupGame from the screen size at that moment.
	/// They are handed to the GUI as the paintable region for each phase.
	/// </summary>
	private Rect defenseDrawArea;
	private Rect attackDrawArea;

	/// <summary>
	/// Becomes true when a phase opens painting, and that phase then polls until it turns false.
	/// Only DonePainting clears it, and only if the current player has at least one unit tagged
	/// with their id.
	/// </summary>
	private bool canDraw = false;

	private Color originalAmbient;
	private float originalLightIntensity;
	/// <summary>
	/// True while a SetFade coroutine runs. Phases wait on it so they don't move the camera or show
	/// messages mid-fade.
	/// </summary>
	private bool fadingLight = false;

	/// <summary>
	/// Set true just before combat units start moving and false once combat ends.
	/// </summary>
	private bool canSpawnProjectile;

	public override GameStateController.GameState GetState() {
		return classes.gameState.GetState();
	}

    public override bool GetCanDraw()
    {
        return canDraw;
    }
	
	public override void SetGameManager(GameManager gameMan) {
		gameManager = gameMan;
	}
	
	public override void SetData(MultiplayerPassAndPlayData gameModeData) {
		data = gameModeData;
	}

    /// <summary>
    /// The pass-and-play mode takes only MultiplayerPassAndPlayData, so solo settings are dropped.
    /// </summary>
    public override void SetData(SoloVsAIData gameModeData)
    {
        //do nothing in this mode
    }
	
	public override void StartGame() {
        // The integer Random.Range excludes its upper bound, so any index from 0 to Length-1 can
        // be picked.
        musicSource.clip = data.music[UnityEngine.Random.Range(0, data.music.Length)];
        musicSource.loop = true;
        musicSource.Play();

        // The state is set before the coroutine starts because OrderingPhase does nothing unless
        // the state is already Ordering.
        classes.gameState.SetState(GameStateController.GameState.Ordering);
        StartCoroutine(OrderingPhase());
    }
	
	public override void SetupGame(GameClassLinks links, AudioSource brushAudioSource, AudioSource gameManagerAudioSource, AudioSource musicAudioSource) {
		classes = links;
        brushAudio = brushAudioSource;
        gameManagerAudio = gameManagerAudioSource;
        musicSource = musicAudioSource;

		// Player 0 starts active with a non-inverted brush, which matches what SwitchActivePlayer
		// sets for player 0. The coin flip may then switch to player 1.
		classes.playerData.currentPlayer = 0;
		classes.drawControl.SetBrushColor(0);
		classes.brushControl.invert = false;
        classes.playerData.lockMaxPlayercurrency = data.lockMaxPlayercurrency;

        // Example with a 1000x800 screen: defense area x = 500-475 = 25, y = 400-64 = 336, width
        // 950, height 360. The attack area below gives x = 500-450 = 50, y = 400-600/1.8 ≈ 66.7,
        // width 900, height 360.
        this.defenseDrawArea = new Rect(Screen.width / 2 - (Screen.width * 0.95f) / 2, Screen.height / 2 - (Screen.height * 0.08f), Screen.width * 0.95f, Screen.height * 0.45f);
        this.attackDrawArea = new Rect(Screen.width / 2 - (Screen.width * 0.9f) / 2, Screen.height / 2 - (Screen.height * 0.75f) / 1.8f, Screen.width * 0.9f, Screen.height * 0.45f);

        // These captured values are the targets SetFade restores on fade-in. SetupGame must run
        // while the scene is at full lighting, or later fade-ins will return to a dimmed level.
        this.originalLightIntensity = data.light.intensity;
        this.originalAmbient = RenderSettings.ambientLight;
	}
	
	/// <summary>
	/// Toggles between indices 0 and 1. Player 1 gets an inverted brush. Units of the player who
	/// just left get their indicator shown and animations inverted, and the new player's units get
	/// both turned off.
	/// </summary>
	public override void SwitchActivePlayer() {
		int oPlayer = classes.playerData.currentPlayer;
        classes.playerData.currentPlayer = classes.playerData.currentPlayer == 0 ? 1 : 0;

        if (classes.playerData.currentPlayer == 0)
            classes.brushControl.invert = false;
        else
            classes.brushControl.invert = true;

        GameObject[] units = classes.unitManager.GetUnits(oPlayer);
        foreach (GameObject unit in units) {
            if (unit) {
                Unit u = unit.GetComponent<Unit>();
                u.SetIndicator(true);
				u.SetInvertAnims(true);
            }
        } 

		units = classes.unitManager.GetUnits(classes.playerData.currentPlayer);
        foreach (GameObject unit in units) {
			if (unit) {
                Unit u = unit.GetComponent<Unit>();
                u.SetIndicator(false);
				u.SetInvertAnims(false);
			}
        } 
	}
	
	public override void DonePainting() {
		// Units are found by a tag equal to the player's id as text. Painting ends only when at
		// least one unit exists; otherwise a 1.5-second reminder names the current phase's army
		// type.
		GameObject[] units = GameObject.FindGameObjectsWithTag(classes.playerData.playerData[classes.playerData.currentPlayer].id.ToString());
		if (units.Length > 0)
			canDraw = false;
		else
			classes.playerGUI.DisplayMessage("You have not placed any units!\nPaint in" + (classes.gameState.GetState() == GameStateController.GameState.Attack ? " an Attacking " : " a Defending ") + "Army", 1.5f, false);
	}
	
	/// <summary>
	/// Fades the ambient light, the data's light intensity and every SpriteRenderer's alpha over
	/// data.fadeTime. Fading in goes to the values saved in SetupGame, and fading out goes to
	/// black, zero intensity and zero alpha.
	/// </summary>
	private IEnumerator SetFade(bool fadeIn) {
		fadingLight = true;
		Color startingAmbient = RenderSettings.ambientLight;
		float startingIntensity = data.light.intensity;
		float fadeStartTime = Time.time;

		Color targetAmbient;
		float targetIntensity;

        float startingSpriteAlpha;
        float targetSpriteAlpha;
		
		if (fadeIn) {
			targetAmbient = this.originalAmbient;
			targetIntensity = this.originalLightIntensity;
            startingSpriteAlpha = 0;
            targetSpriteAlpha = 1;
		} else {
			targetAmbient = Color.black;
			targetIntensity = 0.0f;
            startingSpriteAlpha = 1;
            targetSpriteAlpha = 0;
		}

		while (fadeStartTime + data.fadeTime > Time.time) {
			// t is the elapsed fraction of the fade. Example: with fadeTime 2 and 0.5 s elapsed, t
			// = 1 - (1.5 / 2) = 0.25.
			float t = 1.0f - (((fadeStartTime + data.fadeTime) - Time.time) / data.fadeTime);
			t = Mathf.Clamp(t, 0.0f, 1.0f);

            // Sprites are searched again every frame, so sprites created during a fade are
            // included. Their alpha comes from the fixed start and target values, not from their
            // current alpha.
            SpriteRenderer[] sprites = FindObjectsOfType<SpriteRenderer>();
            if (sprites.Length > 0)
            {
                for (int i = 0; i < sprites.Length; i++)
                {
                    Color targetSpriteColor = sprites[i].color;
                    targetSpriteColor.a = targetSpriteAlpha;

                    Color spriteStartColor = sprites[i].color;
                    spriteStartColor.a = startingSpriteAlpha;
                    Color lerpedSpriteCol = Color.Lerp(spriteStartColor, targetSpriteColor, t);
                    sprites[i].color = lerpedSpriteCol;
                }
            }

            // Ambient and intensity interpolate from the values captured when the fade began. They
            // are only written while they still differ from the target.
            if (targetAmbient != RenderSettings.ambientLight)
            {
                Color ambientCol = new Color(
                    Mathf.Lerp(startingAmbient.r, targetAmbient.r, t),
                    Mathf.Lerp(startingAmbient.g, targetAmbient.g, t),
                    Mathf.Lerp(startingAmbient.b, targetAmbient.b, t));
                RenderSettings.ambientLight = ambientCol;
            }

			if (targetIntensity != data.light.intensity)
            {
				data.light.intensity = Mathf.Lerp(startingIntensity, targetIntensity, t);
            }

            yield return null;
		}

		fadingLight = false;
	}
	
	public IEnumerator OrderingPhase() {
		if (classes.gameState.GetState() == GameStateController.GameState.Ordering) {
			
			classes.playerGUI.SetHidePlayerStats(true);
			string flipMessage = "Flip a coin to decide\nwho goes first!";
            classes.playerGUI.DisplayMessage(flipMessage, 0.0f, true);
			
			// Waits until the coin-flip prompt is dismissed or replaced by another message.
			while (classes.playerGUI.GetMessageText() == flipMessage && classes.playerGUI.GetDisplayingMessage())
				yield return null;

            StartCoroutine(SetFade(false));
			classes.playerGUI.DisplayMessage("Flipping...", data.fadeTime, false);
			
			
			// The fade-out runs for fadeTime, and this wait matches it so the flip result appears
			// on a dark screen.
			yield return new WaitForSeconds(data.fadeTime);
			
			int curPlayer = UnityEngine.Random.Range(0, 2);
			// A random 0 or 1 decides the attacker. The switch only happens when the result
			// differs from the current player, so player 0 keeps the turn on a 0.
			if (curPlayer != classes.playerData.currentPlayer)
				SwitchActivePlayer();
			
			string message = "Congratulations: " + classes.playerData.playerData[classes.playerData.currentPlayer].name + "!\nYou get to attack first!\nGive the device to " + classes.playerData.playerData[classes.playerData.currentPlayer].name + ".";
            classes.playerGUI.DisplayMessage(message, 0.0f, true);
			
			// Because && binds tighter than ||, this loop also keeps waiting while a fade is still
			// running, even after the message is gone.
			while (classes.playerGUI.GetMessageText() == message && classes.playerGUI.GetDisplayingMessage() || fadingLight)
				yield return null;
			
			classes.gameState.SetState(GameStateController.GameState.Attack);
            StartCoroutine(AttackPhase());
		}
		yield break; 
	}
	
	public IEnumerator AttackPhase() {
		if (classes.gameState.GetState() == GameStateController.GameState.Attack) {
			// Both players gain paintPerTurn at the start of every attack turn, not only the
			// attacker.
			classes.playerData.playerData[0].currency += data.paintPerTurn;
			classes.playerData.playerData[1].currency += data.paintPerTurn;

            Transform anchor = classes.playerData.playerData[classes.playerData.currentPlayer].unitPlacementAnchor.transform;

            // Moves this object, which carries the camera view, to the attacker's unit-placement
            // anchor while the screen is dark.
            transform.position = anchor.position;
            transform.rotation = anchor.rotation;
			
			StartCoroutine(SetFade(true));
			while (fadingLight) yield return null;

			classes.playerGUI.SetHidePlayerStats(false);
			
			string msg = "Hello " + classes.playerData.GetPlayerIDName(classes.playerData.currentPlayer) + "\nPaint in an Attacking Army!";
            classes.playerGUI.DisplayMessage(msg, 0.0f, true);
			
			while (classes.playerGUI.GetMessageText() == msg && classes.playerGUI.GetDisplayingMessage())
				yield return null;

			// Caps the attacker's maximum at their current currency for this turn.
			classes.playerData.playerData[classes.playerData.currentPlayer].maxCurrency = classes.playerData.playerData[classes.playerData.currentPlayer].currency;
            gameManagerAudio.clip = data.beginMatchSound;
            gameManagerAudio.Play();

			classes.playerGUI.SetDrawingArea(this.attackDrawArea);

            // The attacker's base collider is off only while painting and is switched back on once
            // DonePainting clears canDraw.
            classes.playerData.playerData[classes.playerData.currentPlayer].baseCollider.SetActive(false);
            canDraw = true;
			while (canDraw)
				yield return null;

            classes.playerData.playerData[classes.playerData.currentPlayer].baseCollider.SetActive(true);
			
			classes.playerGUI.SetHidePlayerStats(true);
            gameManagerAudio.clip = data.attackPhaseSound;
            gameManagerAudio.Play();
			
			StartCoroutine(SetFade(false));

			while (fadingLight)
				yield return null;

			int oPlayer = classes.playerData.currentPlayer;
			// Control passes to the defender before the handoff message. The previous attacker's
			// indicator and inverted animations are turned on in SwitchActivePlayer.
			SwitchActivePlayer();

			GameObject[] units = classes.unitManager.GetUnits(oPlayer);
			foreach (GameObject unit in units) {
				if (unit) {
					Unit u = unit.GetComponent<Unit>();
					// Overrides the inversion just set: player 0's units keep inverted animations
					// and player 1's units do not.
					u.SetInvertAnims(oPlayer != 1);
				}
			}

			msg = "Give the device to " + classes.playerData.playerData[classes.playerData.currentPlayer].name + ".\nSo that he can Defend!";
            classes.playerGUI.DisplayMessage(msg, 0.0f, true);
			
			while (classes.playerGUI.GetMessageText() == msg && classes.playerGUI.GetDisplayingMessage())
				yield return null;

			classes.gameState.SetState(GameStateController.GameState.Defense);
            StartCoroutine(DefensePhase());
		}
		yield break;
	}
	
	public IEnumerator DefensePhase() {
		if (classes.gameState.GetState() == GameStateController.GameState.Defense) {

            // currentPlayer is now the defender, so the camera moves to the defender's combat
            // anchor.
            Transform anchor = classes.playerData.playerData[classes.playerData.currentPlayer].combatCameraAnchor.transform;

            transform.position = anchor.position;
            transform.rotation = anchor.rotation;
			
			StartCoroutine(SetFade(true));
			while (fadingLight) yield return null;

			classes.playerGUI.SetHidePlayerStats(false);
			
			string msg = "Hello " + classes.playerData.GetPlayerIDName(classes.playerData.currentPlayer) + " You are defending,\nWhile defending you cannot\ndeal damage to your opponents base";
            classes.playerGUI.DisplayMessage(msg, 0.0f, true);
			
			while (classes.playerGUI.GetMessageText() == msg && classes.playerGUI.GetDisplayingMessage())
				yield return null;

			classes.playerGUI.SetHidePlayerStats(false);
			
			msg = "Position your units to defend\nyour base from your opponent's\nincoming army";
            classes.playerGUI.DisplayMessage(msg, 0.0f, true);
			
			while (classes.playerGUI.GetMessageText() == msg && classes.playerGUI.GetDisplayingMessage())
				yield return null;
			
			gameManagerAudio.clip = data.incomingAttackSound;
			gameManagerAudio.Play();
			
			int opposingPlayer = classes.playerData.currentPlayer == 0 ? 1 : 0;
			// Shows the attacker's view camera for showAttackingForcesTime so the defender sees
			// the incoming army before placing units.
			GameObject attackingForcesCam = classes.playerData.playerData[opposingPlayer].viewAttackingUnitsCamera;
			classes.playerGUI.DisplayIncomingAttackBanner(true, data.showAttackingForcesTime);
			
			attackingForcesCam.SetActive(true);
			data.quickAttackerCamBorderHack.SetActive(true);
			
			yield return new WaitForSeconds(data.showAttackingForcesTime);
			
			data.quickAttackerCamBorderHack.SetActive(false);
			attackingForcesCam.SetActive(false);
			
			classes.playerGUI.DisplayIncomingAttackBanner(false, data.showAttackingForcesTime);
			
			
			// As in the attack phase, the defender's maximum is capped at what they hold now.
			classes.playerData.playerData[classes.playerData.currentPlayer].maxCurrency = classes.playerData.playerData[classes.playerData.currentPlayer].currency;
            gameManagerAudio.clip = data.beginMatchSound;
            gameManagerAudio.Play(); 

			classes.playerGUI.SetDrawingArea(this.defenseDrawArea);
			
            classes.playerData.playerData[classes.playerData.currentPlayer].baseCollider.SetActive(false);
            canDraw = true;
			while (canDraw)
				yield return null;

            classes.playerData.playerData[classes.playerData.currentPlayer].baseCollider.SetActive(true);
            gameManagerAudio.clip = data.defensePhaseSound;
            gameManagerAudio.Play();

			msg = "Good Luck " + classes.playerData.playerData[classes.playerData.currentPlayer].name + "!";
            classes.playerGUI.DisplayMessage(msg, 1.5f, false);
			
			while (classes.playerGUI.GetMessageText() == msg && classes.playerGUI.GetDisplayingMessage())
				yield return null;

			classes.gameState.SetState(GameStateController.GameState.Combat);
            StartCoroutine(CombatPhase());
		}
		yield break;
	}
	
	public IEnumerator CombatPhase() {
		if (classes.gameState.GetState() == GameStateController.GameState.Combat) {
			// oPlayer is the defender and opposingPlayer the attacker. Units are found by tags
			// holding the player index as text.
			int oPlayer = classes.playerData.currentPlayer;
			int opposingPlayer = oPlayer == 0 ? 1 : 0;
			GameObject[] units = GameObject.FindGameObjectsWithTag(opposingPlayer.ToString());
			
			canSpawnProjectile = true;
			foreach (GameObject unit in units) {
				if (unit) {
					Unit u = unit.GetComponent<Unit>();
					u.SetAttackMove();
				}
			}
			
			// Attackers advance first. Defenders are ordered to move only after
			// defendingForcesChargeWait seconds.
			yield return new WaitForSeconds(data.defendingForcesChargeWait);
			
			units = GameObject.FindGameObjectsWithTag(oPlayer.ToString());
			foreach (GameObject unit in units) {
				if (unit) {
					Unit u = unit.GetComponent<Unit>();
					u.SetAttackMove();
				}
			}
			
			while (true) {
				GameObject[] unitsPA = GameObject.FindGameObjectsWithTag(opposingPlayer.ToString());
				GameObject[] unitsPD = GameObject.FindGameObjectsWithTag(oPlayer.ToString());
				
				// If the defender's HP drops below zero, all remaining units on both sides are
				// killed after 0.25 s and combat ends at once.
				if (classes.playerData.playerData[oPlayer].currentHP < 0) {
					StartCoroutine(DestroyUnitsInSeconds(unitsPA, 0.25f));
					StartCoroutine(DestroyUnitsInSeconds(unitsPD, 0.25f));
					break;
				} else {
					if (unitsPA.Length > 0) {
						//keep combatPhase going
						yield return null;
					} else {
						//destroy remaining units on screen
						StartCoroutine(DestroyUnitsInSeconds(unitsPD, data.destroyUnitsDelay));
						// Once no attacking units are left, the defender's survivors are destroyed
						// after destroyUnitsDelay. Waiting twice that delay lets the destruction
						// happen before EndCombat.
						yield return new WaitForSeconds(data.destroyUnitsDelay * 2);
						
						break;
					}
				}
			}
			
			canSpawnProjectile = false;
			classes.gameState.SetState(GameStateController.GameState.EndCombat);
            StartCoroutine(EndCombatPhase());
		}
		yield break;
	}
	
	/// <summary>
	/// The check on g skips units already destroyed during the wait, since a destroyed Unity object
	/// evaluates false. The large negative health change is meant to kill any unit outright.
	/// </summary>
	private IEnumerator DestroyUnitsInSeconds(GameObject[] units, float sec) {
		yield return new WaitForSeconds(sec);
		foreach (GameObject g in units) {
			if (g) {
				Unit u = g.GetComponent<Unit>();
				u.GetHealthController().ModifyHealth(-1000000);
			}
		}
	}
	
	public IEnumerator EndCombatPhase() {
		if (classes.gameState.GetState() == GameStateController.GameState.EndCombat) {
			// Being dead is checked with <= 0, while the combat loop ends early only when HP is
			// below zero. A player is broke when they cannot afford the cheapest unit.
			bool player0Dead = classes.playerData.playerData[0].currentHP <= 0;
			bool player1Dead = classes.playerData.playerData[1].currentHP <= 0;
			
			bool player0Broke = classes.playerData.playerData[0].currency < classes.spawner.GetLowestUnitPrice();
			bool player1Broke = classes.playerData.playerData[1].currency < classes.spawner.GetLowestUnitPrice();
			
			string msg = "None";
			
			// A tie happens when both players are dead or both are broke.
			if (player0Dead && player1Dead || player0Broke && player1Broke) {
				msg = "" + classes.playerData.playerData[0].name + " and " + classes.playerData.playerData[1].name + "\nHave defeated each other!\n\n TIE GAME!!";
			} else if (player0Dead || player1Dead || player0Broke || player1Broke) {
				// Player 1 wins if player 0 is dead, or if player 0 is broke and player 1 is not
				// dead. Example: player 0 broke and player 1 dead gives false here, so player 0
				// wins, because being dead outranks being broke.
				string playerWin = (player0Dead || player0Broke && !player1Dead) ? classes.playerData.playerData[1].name : classes.playerData.playerData[0].name;
				string playerLoss = (player0Dead || player0Broke && !player1Dead) ? classes.playerData.playerData[0].name : classes.playerData.playerData[1].name;
				gameManagerAudio.clip = data.winSound;
				gameManagerAudio.Play();
				msg = "" + playerWin + " Has\nDefeated " + playerLoss + "!\n\n" + playerWin + " WINS!";
			} else {
				// No one has lost, so the round resets: fade out, clear objects tagged
				// CanvasEffect, and hand the device to the current player. That player was the
				// defender and now attacks.
				StartCoroutine(SetFade(false));
				while (fadingLight)
					yield return null;
				
				GameObject[] splats = GameObject.FindGameObjectsWithTag("CanvasEffect");
				
				foreach (GameObject splat in splats)
					Destroy(splat);
				
				classes.playerGUI.SetHidePlayerStats(true);
				msg = "It is now " + classes.playerData.playerData[classes.playerData.currentPlayer].name + "'s\n Turn to attack\n\nPlease give the device to " + classes.playerData.playerData[classes.playerData.currentPlayer].name;
                classes.playerGUI.DisplayMessage(msg, 0.0f, true);
				
				while (classes.playerGUI.GetMessageText() == msg && classes.playerGUI.GetDisplayingMessage())
					yield return null;

                // Spawner data and unit buffs are reset before the next AttackPhase. That phase
                // runs only because the state is set to Attack first.
                classes.spawner.ResetStoredData();
                classes.unitManager.ClearBuffs();
				classes.gameState.SetState(GameStateController.GameState.Attack);
                StartCoroutine(AttackPhase());
				yield break;
			}

            classes.playerGUI.DisplayMessage(msg, 0.0f, true);
			
			while (classes.playerGUI.GetMessageText() == msg && classes.playerGUI.GetDisplayingMessage())
				yield return null;
			
			// Reached only after a win or a tie message is dismissed.
			gameManager.LoadLevel("MainMenu");
		}
		yield break;
	}
	
	public override void InputStart() {
		// A stroke starts only while drawing is open, the unit palette is shown, and the player
		// can afford the current unit. Any other case, including taps outside a drawing phase,
		// plays the out-of-paint sound and shakes the paint bar.
		if (this.canDraw && classes.playerGUI.showingUnits && classes.playerData.GetCurrentPlayerCurrency() >= classes.spawner.GetCurrentUnitCost()) {
			classes.playerGUI.SetCursor(true);
			classes.drawControl.StartDraw();
			// The brushing sound loops, and InputEnd uses that loop flag to know it should stop
			// the sound.
			brushAudio.clip = data.brushBrushingAudio;
			brushAudio.loop = true;
			brushAudio.Play();
		} else {
			brushAudio.clip = data.outOfPaintAudio;
            classes.playerGUI.ShakePaintBar();
			brushAudio.Play();
		}
	}
	
	public override void OnInput(RaycastHit surface) {
		if (this.canDraw && classes.playerGUI.showingUnits) {
			if (classes.playerData.GetCurrentPlayerCurrency() >= classes.spawner.GetCurrentUnitCost()) {
                // Hit points are flattened to a fixed height of 0.01, and each drawn point also
                // queues a unit spawn linked to the previous draw point.
                Vector3 pos = new Vector3(surface.point.x, 0.01f, surface.point.z);
                classes.drawControl.Draw(pos);
                classes.spawner.AddUnitSpawn(pos, classes.drawControl.GetPrevDraw());
			} else {
				// Running out mid-stroke stops the brushing loop and plays the out-of-paint sound
				// once, not looped, so InputEnd leaves it playing.
				brushAudio.Stop();
				brushAudio.clip = data.outOfPaintAudio;
				classes.playerGUI.ShakePaintBar();
				brushAudio.loop = false;
				classes.playerGUI.SetCursor(false);
				brushAudio.Play();
			}
		} else if (canDraw && !classes.playerGUI.showingUnits) {
			// When the unit palette is hidden, a touch during drawing uses the current player's
			// item at the hit point instead of painting.
			classes.itemManager.UseItem(surface.point, classes.playerData.currentPlayer);
		}
	}
	
	public override void InputEnd() {
		classes.playerGUI.SetCursor(false);
		classes.drawControl.EndDraw();
		
		// Only the looping brush sound is stopped. A one-shot out-of-paint sound has loop false
		// and is allowed to finish.
		if (brushAudio.loop) {
			brushAudio.clip = data.brushBrushingAudio;
			brushAudio.loop = false;
			brushAudio.Stop();
		}
	}
}
