using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

/// <summary>
/// Plays the engine player's part in loading the game's scene: the blank scene (one object per Singleton class of the
/// game, and the chat client), the few inspector values a job cannot run without, and the prefabs whose parts the code
/// looks up after Instantiate. Tests call Load too.
/// </summary>
public static class GameScene {
	public static readonly Assembly GameAssembly = Assembly.Load("Game");

	public static IEnumerable<Type> RootTypes() =>
		GameAssembly.GetTypes().Where(isSingleton).OrderBy(t => t.Name).Append(typeof(TwitchChatClient));

	private static bool isSingleton(Type type) {
		if (type.IsAbstract || type.IsGenericType) return false;
		for (Type t = type.BaseType; t != null; t = t.BaseType) if (t.IsGenericType && t.GetGenericTypeDefinition().Name == "Singleton`1") return true;
		return false;
	}

	/// <summary>Loads the scene afresh and runs its Awake and OnEnable; Start runs in the first frame.</summary>
	public static void Load() {
		Engine.Reset();
		using (BlankScene.Load(RootTypes())) {
			configure();
		}
	}

	private static void configure() {
		SaveDataSetup.Configure();
		PrefabSetup.Configure();
		SoundSetup.Configure();
		UiSetup.Configure();
		PartsSetup.Configure();
		CombatSetup.Configure();
		ChatSetup.Configure();
		StorySetup.Configure();
		// The analytics send flag is an inspector value, off unless GAME_ANALYTICS=1.
		Singleton<AnalyticsManager>.Instance.SendDataToUnityAnalytics = Environment.GetEnvironmentVariable("GAME_ANALYTICS") == "1";
	}

	/// <summary>The game's or the engine's type of that name, or null.</summary>
	public static Type TypeNamed(string typeName) =>
		GameAssembly.GetType(typeName) ?? typeof(Engine).Assembly.GetTypes().FirstOrDefault(t => t.Name == typeName) ?? Type.GetType(typeName);

	/// <summary>The scene's object of the named type, active or not.</summary>
	public static Component Find(string typeName) {
		Type type = TypeNamed(typeName) ?? throw new ArgumentException("No type " + typeName);
		var active = UnityEngine.Object.FindObjectOfType(type) as Component;
		if (active != null) return active;
		foreach (GameObject root in UnityEngine.Object.FindObjectsOfType<GameObject>()) {
			var found = root.GetComponentsInChildren<Component>(true).FirstOrDefault(c => type.IsInstanceOfType(c));
			if (found != null) return found;
		}
		return null;
	}
}
