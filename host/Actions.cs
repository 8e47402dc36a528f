using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

/// <summary>The player's actions, one a line, as the host reads them (see README.md).</summary>
public static class Actions {
	public const float FrameTime = 1f / 60f;

	public static void RunSeconds(float seconds) {
		int frames = Math.Max(1, (int)Math.Round(seconds / FrameTime));
		for (int i = 0; i < frames && !Engine.QuitRequested; i++) runFrame();
	}

	private static void runFrame() {
		Engine.RunFrame(FrameTime);
		if (Engine.PendingSceneLoad != null) {
			Console.WriteLine("[scene] loading " + Engine.PendingSceneLoad);
			GameScene.Load();
		}
	}

	/// <summary>Runs one action line; returns false for a line it cannot read.</summary>
	public static bool Run(string line) {
		line = line.Trim();
		if (line.Length == 0 || line.StartsWith("#")) return true;
		string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
		string rest = line.Substring(words[0].Length).Trim();
		switch (words[0]) {
			case "wait":
				RunSeconds(parse(words[1]));
				return true;
			case "key":
				KeyCode key = (KeyCode)Enum.Parse(typeof(KeyCode), words[1], true);
				Input.SetKey(key, true);
				RunSeconds(words.Length > 2 ? parse(words[2]) : FrameTime);
				Input.SetKey(key, false);
				runFrame();
				return true;
			case "mouse":
				Input.MoveMouse(parse(words[1]), parse(words[2]));
				runFrame();
				return true;
			case "type":
				InputField field = UnityEngine.Object.FindObjectsOfType<InputField>().FirstOrDefault(f => f.isFocused);
				if (field == null) Console.WriteLine("[host] no input field is focused");
				else field.text += rest;
				runFrame();
				return true;
			case "call":
				call(words[1], words.Skip(2).ToArray());
				runFrame();
				return true;
			case "chat":
				try {
					TwitchChatClient.singleton.ReceiveViewerMessage(null, words[1], rest.Substring(words[1].Length).Trim());
				} catch (Exception e) {
					Debug.LogException(e);
				}
				runFrame();
				return true;
			case "touch":
				touch(words[1], words.Length > 2 ? words[2] : null);
				runFrame();
				return true;
			case "screen":
				foreach (Text text in UnityEngine.Object.FindObjectsOfType<Text>()) if (text.isActiveAndEnabled && !string.IsNullOrEmpty(text.text)) Console.WriteLine("[screen] " + text.name + ": " + text.text);
				return true;
			default:
				Console.WriteLine("[host] unknown action: " + line);
				return false;
		}
	}

	private static float parse(string s) => float.Parse(s, CultureInfo.InvariantCulture);

	/// <summary>
	/// Calls a public method of the scene's object of that type (the player's own, if it has one: an animation event of
	/// its model), or of the part a path OBJECT/PART names, as a UI button wired to it, or the engine's animation, does.
	/// </summary>
	private static void call(string typeAndMethod, string[] args) {
		int dot = typeAndMethod.LastIndexOf('.');
		Component target = findPathOr(typeAndMethod.Substring(0, dot), findPlayersOwn);
		string methodName = typeAndMethod.Substring(dot + 1);
		MethodInfo method = target.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance)
			.First(m => m.Name == methodName && m.GetParameters().Length >= args.Length && m.GetParameters().Skip(args.Length).All(p => p.IsOptional));
		object[] values = method.GetParameters().Select((p, i) => i < args.Length ? convert(args[i], p.ParameterType) : p.DefaultValue).ToArray();
		try {
			method.Invoke(target, values);
		} catch (TargetInvocationException e) {
			Debug.LogException(e.InnerException ?? e);
		}
	}

	private static object convert(string value, Type type) =>
		value == "null" && !type.IsValueType ? null
			: type.IsEnum ? Enum.Parse(type, value, true) : Convert.ChangeType(value, type, CultureInfo.InvariantCulture);

	/// <summary>
	/// The engine's OnTriggerEnter on the scene's object of a type (the player's own, if it has one), with the collider
	/// of another: an object of type OTHER, else the active object named OTHER (e.g. ArenaFloor), default the player;
	/// either may be a path OBJECT/PART. On a trigger that reacts only to leaving it (ArenaLiftExitTrigger), its
	/// OnTriggerExit; on a body that only collides (MortarProjectile), its OnCollisionEnter with the other object.
	/// </summary>
	private static void touch(string typeName, string otherName) {
		FirstPersonMover player = Singleton<CharacterTracker>.Instance.GetPlayer();
		Component target = findPathOr(typeName, findPlayersOwn);
		Component other = otherName == null ? player : findPathOr(otherName, findTypeOrNamed);
		Collider collider = other.GetComponentInChildren<Collider>() ?? other.gameObject.AddComponent<BoxCollider>();
		BindingFlags any = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
		Func<string, bool> has = message => target.GetType().GetMethod(message, any) != null;
		if (!has("OnTriggerEnter") && has("OnCollisionEnter")) target.SendMessage("OnCollisionEnter", new Collision(other.gameObject));
		else target.SendMessage(!has("OnTriggerEnter") && has("OnTriggerExit") ? "OnTriggerExit" : "OnTriggerEnter", collider);
	}

	/// <summary>
	/// For a path OBJECT/PART, in the first active object named OBJECT (else of type OBJECT), or with OBJECT#N the Nth
	/// one, and its children, the component of type PART, else the child named PART; for a plain name, what the given
	/// lookup finds.
	/// </summary>
	private static Component findPathOr(string target, Func<string, Component> plain) {
		int slash = target.IndexOf('/');
		if (slash < 0) return plain(target);
		string[] objectAndNth = target.Substring(0, slash).Split('#');
		string objectName = objectAndNth[0], part = target.Substring(slash + 1);
		int nth = objectAndNth.Length > 1 ? int.Parse(objectAndNth[1]) : 1;
		Type rootType = GameScene.TypeNamed(objectName);
		GameObject root = UnityEngine.Object.FindObjectsOfType<GameObject>().Where(g => g.name == objectName).ElementAtOrDefault(nth - 1)
			?? (rootType == null ? null : nth == 1 ? GameScene.Find(objectName)?.gameObject
				: UnityEngine.Object.FindObjectsOfType<Component>().Where(rootType.IsInstanceOfType).Select(c => c.gameObject).Distinct().ElementAtOrDefault(nth - 1));
		if (root == null) throw new ArgumentException("No object " + target.Substring(0, slash));
		Type type = GameScene.TypeNamed(part);
		Component[] parts = root.GetComponentsInChildren<Component>(true).OrderBy(c => !c.gameObject.activeInHierarchy).ToArray();
		Component found = parts.FirstOrDefault(c => type != null && type.IsInstanceOfType(c)) ?? parts.OfType<Transform>().FirstOrDefault(t => t.name == part);
		return found ?? throw new ArgumentException("No " + part + " in " + objectName);
	}

	private static Component findPlayersOwn(string typeName) {
		Component target = GameScene.Find(typeName);
		FirstPersonMover player = Singleton<CharacterTracker>.Instance.GetPlayer();
		Component own = player == null ? null : player.GetComponentsInChildren<Component>().FirstOrDefault(c => c.GetType() == target.GetType());
		return own ?? target;
	}

	private static Component findTypeOrNamed(string name) {
		try { return GameScene.Find(name); } catch (ArgumentException) { return GameObject.Find(name).transform; }
	}
}
