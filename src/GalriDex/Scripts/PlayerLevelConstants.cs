// The player's level-up rules: paint limit at start and per level, and units to slay for each next level.
public static class PlayerLevelConstants {
    public const int playerStartingPaintTotal = 1000;
    /// <summary>
    /// Added once for each level gained, so the limit is 1000 at the start and 1100 after one
    /// level.
    /// </summary>
    public const int playerPaintTotalPerLevel = 100;

    // levelUpThresholds[level]: units slain since the last level-up needed to pass that level (the last one repeats).
    public static readonly int[] levelUpThresholds = new int[]{10, 25, 50, 75, 100, 150, 200, 300, 400, 500, 750, 1000};
}
