// The game's controllers, handed by the GameManager to the game mode.
public class GameClassLinks {
    public GameStateController gameState;
    public PlayerDataManager playerData;
    public DrawController drawControl;
    public BrushControl brushControl;
    public PlayerGUI playerGUI;
    public SpawnController spawner;
    public UnitManager unitManager;
    public ItemManager itemManager;
}
