// Stand-in for the engine's ParticleSystem: it keeps its playback time and emission switch; it emits, simulates and
// draws nothing.
namespace UnityEngine {
	public class ParticleSystem : Component {
		public float time { get; set; }
		public bool enableEmission { get; set; } = true;
		/// <summary>Seconds of one cycle: the engine's default for a new system.</summary>
		public float duration => 5f;

		public void Play() { }
		public void Play(bool withChildren) { }
		public void Stop() { }
	}
}
