using System;
using System.Collections.Generic;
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
	private readonly string _webDir = Path.Combine(Path.GetTempPath(), "game-web-" + Guid.NewGuid().ToString("N"));
	private readonly Dictionary<string, string> _envBefore = new Dictionary<string, string>();

	protected GameTest() {
		Environment.SetEnvironmentVariable("GAME_DATA_DIR", DataDir);
		// Its own web folder, empty until OnTheWeb writes to it, and analytics off unless the test sets GAME_ANALYTICS.
		SetEnv("GAME_WEB_DIR", _webDir);
		SetEnv("GAME_ANALYTICS", null);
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

	/// <summary>Sets an environment variable for this test only; Dispose gives it back its value.</summary>
	protected void SetEnv(string name, string value) {
		if (!_envBefore.ContainsKey(name)) _envBefore[name] = Environment.GetEnvironmentVariable(name);
		Environment.SetEnvironmentVariable(name, value);
	}

	/// <summary>Serves TEXT at http://HOST/PATH for this test, from a web folder in a temporary directory (null: no file).</summary>
	protected void OnTheWeb(string hostAndPath, string text) {
		string file = Path.Combine(_webDir, hostAndPath);
		Directory.CreateDirectory(Path.GetDirectoryName(file));
		if (text == null) File.Delete(file); else File.WriteAllText(file, text);
	}

	protected static T The<T>() where T : Component => (T)GameScene.Find(typeof(T).Name);

	public void Dispose() {
		Engine.Reset();
		foreach (KeyValuePair<string, string> env in _envBefore) Environment.SetEnvironmentVariable(env.Key, env.Value);
		foreach (string dir in new[] { DataDir, _webDir }) {
			try { Directory.Delete(dir, true); } catch (IOException) { }
		}
	}
}
