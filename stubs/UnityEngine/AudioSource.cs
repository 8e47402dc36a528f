// Stand-in for the engine's AudioSource and AudioClip. It plays no sound: it keeps clip, volume, loop, mixer group and
// maxDistance (500 unless set, as in the engine).
// A clip's length is 0.
using UnityEngine.Audio;

namespace UnityEngine {
	public class AudioSource : Behaviour {
		public AudioClip clip { get; set; }
		public float volume { get; set; } = 1f;
		public bool loop { get; set; }
		public float maxDistance { get; set; } = 500f;
		public AudioMixerGroup outputAudioMixerGroup { get; set; }

		public void Play() { }
		public void Stop() { }
	}

	public class AudioClip : Object {
		public float length => 0f;
	}
}
