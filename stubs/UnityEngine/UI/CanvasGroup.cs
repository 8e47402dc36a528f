// Stand-in for the engine's CanvasGroup: nothing sets its alpha, which stays 1; it fades nothing.
namespace UnityEngine {
	public class CanvasGroup : Behaviour {
		public float alpha => 1f;
	}
}
