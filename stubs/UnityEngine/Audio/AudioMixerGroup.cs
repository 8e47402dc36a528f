// Stand-in for the engine's AudioMixerGroup: a named asset that sources are routed to; it mixes nothing.
namespace UnityEngine.Audio {
	public class AudioMixerGroup : Object { }
}
