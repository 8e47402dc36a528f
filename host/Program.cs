using System;
using UnityEngine;

/// <summary>
/// The start: plays the engine player's part. Loads the scene, runs its lifecycle, then reads the player's actions one
/// a line from standard input, running 60 frames a second of game time between them; exits 0 at the end of input.
/// </summary>
public static class Program {
	public static int Main() {
		GameScene.Load();
		Actions.RunSeconds(Actions.FrameTime);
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
