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

	/// <summary>Runs action lines and returns what they printed to the console.</summary>
	protected string Printed(params string[] lines) {
		TextWriter console = Console.Out;
		var output = new StringWriter();
		Console.SetOut(output);
		try { Do(lines); } finally { Console.SetOut(console); }
		return output.ToString();
	}

	/// <summary>Plays from the title to the first round's start: the human is made, rides up, and reads the tutorial.</summary>
	protected void PlayToRound(string playButton, params string[] beforeLift) {
		Boot();
		Do("call TitleScreenUI." + playButton, "wait 12");
		Do(beforeLift);
		Do("touch ArenaLiftEnterTrigger", "wait 7", "call TutorialOverlay.OnOKClicked", "wait 1");
		Assert.True(Singleton<GameFlowManager>.Instance.IsInCombat());
	}

	protected static T The<T>() where T : Component => (T)GameScene.Find(typeof(T).Name);

	public void Dispose() {
		Engine.Reset();
		try { Directory.Delete(DataDir, true); } catch (IOException) { }
	}
}
