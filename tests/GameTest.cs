using UnityEngine;
using Xunit;

// The engine stand-in is one static world: tests run one at a time, each on a fresh world.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public abstract class GameTest {
	protected GameTest() {
		Host.Reset();
		Host.Quiet = true;
		PlayerPrefs.DeleteAll();
		Random.seed = 1;
		Game.RegisterScenes();
	}
}
