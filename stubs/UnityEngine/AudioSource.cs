// Stand-in for the engine's AudioSource and AudioClip. It plays no sound: it keeps clip, volume, pitch, loop and mixer
// group, and counts as playing from Play until the clip's length has passed in real time (always, when looping),
// or until Stop. A clip's length is 0 unless set (stand-in only setter), so a one-shot play ends at once.
using System;
using UnityEngine.Audio;

namespace UnityEngine {
	public class AudioSource : Behaviour {
		private bool _playing;
		private float _startedAt;

		public AudioClip clip { get; set; }
		public float volume { get; set; } = 1f;
		public float pitch { get; set; } = 1f;
		public bool loop { get; set; }
		public AudioMixerGroup outputAudioMixerGroup { get; set; }

		public bool isPlaying => _playing && clip != null && (loop || Time.unscaledTime < _startedAt + clip.length);

		public void Play() {
			_playing = true;
			_startedAt = Time.unscaledTime;
		}

		public void Stop() => _playing = false;

		/// <summary>Plays nothing and does not change isPlaying.</summary>
		public void PlayOneShot(AudioClip clip, float volumeScale = 1f) { }
	}

	public class AudioClip : Object {
		/// <summary>Seconds; the setter is stand-in only (the engine reads it from the sound file).</summary>
		public float length { get; set; }
	}
}
