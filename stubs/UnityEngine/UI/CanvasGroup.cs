// Stand-in for the engine's CanvasGroup: it keeps its alpha and fades nothing.
using System;

namespace UnityEngine {
	public class CanvasGroup : Behaviour {
		public float alpha { get; set; } = 1f;
	}
}
