/*
 * Runs the game from a console. It reads "--prefs FILE" and a scene name from the arguments, opens
 * the prefs file, registers the scenes, loads the first scene and steps once. It then reads
 * commands line by line until end of input or "quit". The mouse commands keep the last pointer
 * position so that "release" lets go where the pointer is.
 */
using System;
using System.Globalization;
using UnityEngine;

// The start: loads LoadingScene (or the scene named on the command line) and plays it from typed commands.
public static class Program {
	/// <summary>
	/// The last position passed to Mouse; release reuses it.
	/// </summary>
	static float mouseX, mouseY;

	public static int Main(string[] args) {
		string prefsFile = "BattleBrush.prefs", scene = "LoadingScene";
		for (int i = 0; i < args.Length; i++) {
			// A later bare argument overrides an earlier scene name. For example, "--prefs a.prefs
			// World_1_Level_1" opens a.prefs and loads that level.
			if (args[i] == "--prefs" && i + 1 < args.Length) prefsFile = args[++i];
			else scene = args[i];
		}
		PlayerPrefs.Open(prefsFile);
		Game.RegisterScenes();
		Host.SceneLoaded += name => Console.WriteLine("== scene " + name + " ==");
		Host.LoadScene(scene);
		// One step runs the loaded scene before the first command is read.
		Host.Step();

		string line;
		while ((line = Console.ReadLine()) != null) {
			string[] w = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
			if (w.Length == 0) continue;
			// FormatException from Num's float.Parse is reported and the loop goes on; any other
			// exception ends the program.
			try {
				switch (w[0]) {
				case "wait": Host.Run(Num(w, 1)); break;
				case "click":
					// Takes the name from the raw line after "click", so names with spaces survive
					// the earlier word split.
					string name = line.Trim().Substring(5).Trim();
					Console.WriteLine(Host.Click(name) ? "clicked " + name : "nothing to click named " + name);
					Host.Step();
					break;
				case "press": Mouse(Num(w, 1), Num(w, 2), true); break;
				// A move keeps the button in its current state, so a drag is press, move, then
				// release.
				case "move": Mouse(Num(w, 1), Num(w, 2), Input.GetMouseButton(0)); break;
				case "release": Mouse(mouseX, mouseY, false); break;
				case "show": Show(); break;
				case "prefs":
					foreach (var kv in PlayerPrefs.All()) Console.WriteLine(kv.Key + " = " + kv.Value);
					break;
				case "quit": return 0;
				default: Console.WriteLine("commands: wait S | click NAME | press X Y | move X Y | release | show | prefs | quit"); break;
				}
			} catch (FormatException) { Console.WriteLine("not a number: " + line.Trim()); }
		}
		return 0;
	}

	/// <summary>
	/// A missing argument reads as 0, so "press 100" presses at (100, 0). The invariant culture
	/// means "1.5" always parses with a dot.
	/// </summary>
	static float Num(string[] w, int i) {
		return i < w.Length ? float.Parse(w[i], CultureInfo.InvariantCulture) : 0f;
	}

	static void Mouse(float x, float y, bool held) {
		mouseX = x; mouseY = y;
		Host.SetMouse(x, y, held);
		Host.Step();
	}

	static void Show() {
		Console.WriteLine("scene " + Application.loadedLevelName + ", time " + Time.time.ToString("0.00", CultureInfo.InvariantCulture));
		PlayerDataManager data = First<PlayerDataManager>();
		UnitManager units = First<UnitManager>();
		if (data) {
			foreach (PlayerData p in data.playerData) {
				Console.WriteLine("player " + p.id + " " + p.name + ": HP " + p.currentHP + "/" + p.totalHP + ", paint " + p.currency + "/" + p.maxCurrency
					+ (units ? ", units " + units.GetUnits(p.id).Length : ""));
			}
		}
		PlayerGUI gui = First<PlayerGUI>();
		if (gui && gui.GetDisplayingMessage()) Console.WriteLine("message: " + gui.GetMessageText());
		foreach (GUIMessageContainer box in UnityEngine.Object.FindObjectsOfType<GUIMessageContainer>()) {
			Console.WriteLine("message: " + box.messageTitle.text + " - " + box.messageBody.text);
		}
	}

	/// <summary>
	/// Returns the first object found, or null when there is none; Show's checks then skip that
	/// part.
	/// </summary>
	static T First<T>() where T : UnityEngine.Object {
		T[] all = UnityEngine.Object.FindObjectsOfType<T>();
		return all.Length > 0 ? all[0] : null;
	}
}
