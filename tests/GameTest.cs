using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Base of the tests that run the game: each test gets its own save-data folder and the scene loaded by the host's
/// loader, and drives it by the host's actions.
/// </summary>
public abstract class GameTest : IDisposable {
	protected readonly string DataDir = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));

	protected GameTest() {
		Environment.SetEnvironmentVariable("GAME_DATA_DIR", DataDir);
		UnityEngine.Random.InitState(1234);
	}

	/// <summary>Loads the scene afresh (a new start of the game) and runs its first frame.</summary>
	protected void Boot() {
		GameScene.Load();
		Actions.RunSeconds(Actions.FrameTime);
	}

	/// <summary>Runs action lines as the host reads them.</summary>
	protected void Do(params string[] lines) {
		foreach (string line in lines) Assert.True(Actions.Run(line), "unreadable action: " + line);
	}

	protected static T The<T>() where T : Component => (T)GameScene.Find(typeof(T).Name);

	public void Dispose() {
		Engine.Reset();
		try { Directory.Delete(DataDir, true); } catch (IOException) { }
	}
}
