using System;
using UnityEngine;

/// <summary>
/// The start: plays the engine player's part. Loads the splash scene, which loads the game's scene, runs their
/// lifecycle, then reads the player's actions one a line from standard input, running 60 frames a second of game time
/// between them; exits 0 at the end of input.
/// </summary>
public static class Program {
	public static int Main() {
		// The splash's clip ends by loading the game scene; one more frame runs the game's Start.
		SplashScene.Load();
		Actions.RunSeconds(SplashScene.ClipLength + 2 * Actions.FrameTime);
		string line;
		while (!Engine.QuitRequested && (line = Console.ReadLine()) != null) {
			try {
				Actions.Run(line);
			} catch (Exception e) {
				Console.WriteLine("[host] cannot run '" + line + "': " + e.Message);
			}
		}
		return 0;
	}
}
