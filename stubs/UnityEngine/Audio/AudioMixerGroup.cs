// Stand-in for the engine's AudioMixerGroup: a named asset that sources are routed to; it mixes nothing.
using System;

namespace UnityEngine.Audio {
	public class AudioMixerGroup : Object { }
}
