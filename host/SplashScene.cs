using System;
using UnityEngine;

/// <summary>
/// Plays the engine player's part in the splash scene the built game starts in: the AlladorSplashAnimation object with
/// its whoosh, bark and zap audio sources, and its clip, whose animation events the host makes, each printed, in order
/// over the clip's three seconds. The last, GoToNextScene, asks for Gameplay, which the host's frame loop then loads.
/// </summary>
public static class SplashScene {
	public const float ClipLength = 3f;

	private static readonly (float time, string method)[] _events = {
		(0.3f, "PlayWhooshSound"), (0.9f, "PlayBarkSound"), (1.5f, "PlayZapSound"), (ClipLength, "GoToNextScene"),
	};

	/// <summary>The clip: sends each animation event to its object once the clip reaches the event's time.</summary>
	private class SplashClip : MonoBehaviour {
		private int _next;

		private void Update() {
			while (_next < _events.Length && Time.time >= _events[_next].time) {
				string method = _events[_next++].method;
				Console.WriteLine("[animation event] AlladorSplashAnimation." + method);
				gameObject.SendMessage(method);
			}
		}
	}

	/// <summary>Loads the splash scene afresh; its clip starts in the first frame.</summary>
	public static void Load() {
		Engine.Reset();
		GameObject splash = new GameObject("AlladorSplashAnimation");
		splash.AddComponent<Animator>();
		splash.AddComponent<SplashClip>();
		AlladorSplashAnimation animation = splash.AddComponent<AlladorSplashAnimation>();
		animation.WhooshAudio = audioSource(splash.transform, "Whoosh");
		animation.BarkAudio = audioSource(splash.transform, "Bark");
		animation.ZapAudio = audioSource(splash.transform, "Zap");
	}

	private static AudioSource audioSource(Transform parent, string clipName) {
		AudioSource source = PrefabSetup.Child(parent, clipName + "Audio", Vector3.zero).gameObject.AddComponent<AudioSource>();
		source.clip = new AudioClip { name = clipName };
		return source;
	}
}
