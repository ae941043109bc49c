/*
 * Runs Program.Main on typed commands read from Console.In, with Console.Out captured and a
 * temporary prefs file. The finally block restores both streams, closes prefs and deletes the
 * file.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

// The start (example/Program.cs) on typed commands.
public class StartTests : GameTest {
	[Fact]
	public void ABadNumberRejectsOnlyItsCommandAndAMoveWithoutAPressHoldsNothing() {
		string prefs = Path.GetTempFileName();
		TextReader typed = Console.In;
		TextWriter shown = Console.Out;
		StringWriter output = new StringWriter();
		try {
			// "wait x" is rejected on its own, the later commands still run, and a move without a
			// press leaves the mouse button up.
			Console.SetIn(new StringReader("wait x\nmove 400 300\nshow\nquit\n"));
			Console.SetOut(output);
			Assert.Equal(0, Program.Main(new[] { "MainMenu", "--prefs", prefs }));
		} finally {
			Console.SetIn(typed);
			Console.SetOut(shown);
			PlayerPrefs.Open(null);
			File.Delete(prefs);
		}
		Assert.Contains("not a number: wait x", output.ToString());
		Assert.Contains("scene MainMenu", output.ToString());
		Assert.False(Input.GetMouseButton(0));
	}
}
