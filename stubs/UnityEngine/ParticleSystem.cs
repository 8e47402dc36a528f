// Stand-in for the engine's ParticleSystem: it keeps its playback time, emission switch and whether it was told to play;
// it emits, simulates and draws nothing.
using System;

namespace UnityEngine {
	public class ParticleSystem : Component {
		public float time { get; set; }
		public bool isPlaying { get; private set; }
		public bool enableEmission { get; set; } = true;
		/// <summary>Seconds of one cycle: the engine's default for a new system.</summary>
		public float duration => 5f;

		public void Play() => isPlaying = true;
		public void Play(bool withChildren) => isPlaying = true;
		public void Stop() => isPlaying = false;
	}
}
