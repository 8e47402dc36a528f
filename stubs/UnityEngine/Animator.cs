// Stand-in for the engine's animation types: Animator, AnimatorStateInfo, RuntimeAnimatorController, StateMachineBehaviour.
// The Animator keeps the state last asked for by Play (stand-in only: PlayedState) and its controller; parameter
// values are dropped. It plays no animation, moves no bones and raises no animation events; the current state is the
// one last played ("Base Layer.<name>"), never advanced by transitions.
namespace UnityEngine {
	public class Animator : Behaviour {
		public RuntimeAnimatorController runtimeAnimatorController { get; set; }

		/// <summary>Stand-in only: the state named in the last Play call, or null.</summary>
		public string PlayedState { get; private set; }

		public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity) => PlayedState = stateName;

		public void SetBool(string name, bool value) { }
		public void SetFloat(string name, float value) { }

		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) =>
			new AnimatorStateInfo { fullPathHash = PlayedState == null ? 0 : StringToHash("Base Layer." + PlayedState) };

		/// <summary>A fixed hash of the name (FNV-1a); equal names give equal hashes.</summary>
		public static int StringToHash(string name) {
			uint hash = 2166136261;
			foreach (char c in name) hash = (hash ^ c) * 16777619;
			return (int)hash;
		}
	}

	public struct AnimatorStateInfo {
		public int fullPathHash { get; internal set; }
	}

	public class RuntimeAnimatorController : Object { }

	public abstract class StateMachineBehaviour : Object { }
}
