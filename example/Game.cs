using UnityEngine;

// The scenes of the game by the names its scripts load, built in code as the editor would hold them.
public static class Game {
	public static void RegisterScenes() {
		Host.Scenes["LoadingScene"] = MenuScenes.Loading;
		Host.Scenes["MainMenu"] = MenuScenes.MainMenu;
		for (int w = 1; w <= 3; w++) {
			for (int l = 1; l <= 5; l++) {
				int world = w, level = l;
				Host.Scenes["World_" + w + "_Level_" + l] = () => BattleScenes.Level(world, level);
			}
		}
		Host.Scenes["SurvivorMode"] = BattleScenes.Survival;
		Host.Scenes["PassnPlay"] = BattleScenes.PassAndPlay;
	}
}
