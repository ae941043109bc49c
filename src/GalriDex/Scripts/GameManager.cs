using UnityEngine;

// The data of each game mode, set by the level's scene.
[System.Serializable]
public class GameModeData {
    public SoloVsAIData soloVsAIData;
    public MultiplayerPassAndPlayData multiplayerPassAndPlayData;
}

// Lives on the MainCamera; starts the level's game mode (a component on the same object) and hands it the input.
public class GameManager : MonoBehaviour {
    public enum GameMode {
        SoloVsAI,
        MultiplayerPassAndPlay
    };

    public GameMode gameMode = GameMode.SoloVsAI;
    public GameModeData gameModeData;
    public AudioSource brushAudio;
    public AudioSource gameManagerAudio;
    public AudioSource musicAudio;

    private BaseGameMode mode;
    private GameClassLinks links;

    void Awake() {
        links = new GameClassLinks();
        links.gameState = GetComponent<GameStateController>();
        links.playerData = GetComponent<PlayerDataManager>();
        links.drawControl = GetComponent<DrawController>();
        links.brushControl = GetComponent<BrushControl>();
        links.playerGUI = GetComponent<PlayerGUI>();
        links.spawner = GetComponent<SpawnController>();
        links.unitManager = GetComponent<UnitManager>();
        links.itemManager = GetComponent<ItemManager>();

        // The mode's own Start reads its data, so it is given here.
        if (gameMode == GameMode.SoloVsAI) {
            mode = GetComponent<SoloPlayVsAIMode>();
            mode.SetGameManager(this);
            mode.SetData(gameModeData.soloVsAIData);
        } else {
            mode = GetComponent<PassAndPlayMode>();
            mode.SetGameManager(this);
            mode.SetData(gameModeData.multiplayerPassAndPlayData);
        }
    }

    void Start() {
        mode.SetupGame(links, brushAudio, gameManagerAudio, musicAudio);
        mode.StartGame();
    }

    public GameStateController.GameState GetState() {
        return mode.GetState();
    }

    public bool GetCanDraw() {
        return mode.GetCanDraw();
    }

    public void OnInput(RaycastHit hit) {
        mode.OnInput(hit);
    }

    public void InputStart() {
        mode.InputStart();
    }

    public void InputEnd() {
        mode.InputEnd();
    }

    public void DonePainting() {
        mode.DonePainting();
    }

    public void LoadLevel(string levelName) {
        Application.LoadLevel(levelName);
    }
}
