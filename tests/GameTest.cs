using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

// The engine stand-in is one static world: tests run one at a time, each on a fresh world.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public abstract class GameTest : IDisposable {
	protected readonly List<string> log = new List<string>();	// the analytics events logged, "Analytics: " left off

	protected GameTest() {
		Host.Logged += Log;
		Host.Reset();
		Host.Quiet = true;
		PlayerPrefs.DeleteAll();
		// A fixed seed makes the random draws repeat from run to run.
		UnityEngine.Random.seed = 1;
		Game.RegisterScenes();
	}

	void Log(string line) { if (line.StartsWith("Analytics: ")) log.Add(line.Substring(11)); }

	public virtual void Dispose() { Host.Logged -= Log; }
}
