// Stand-in for the engine's animation types: Animator, AnimatorStateInfo, RuntimeAnimatorController, StateMachineBehaviour.
// The Animator keeps what it is told: the state last asked for by Play (stand-in only: PlayedState), parameter values,
// and its controller. It plays no animation, moves no bones and raises no animation events; the current state is
// the one last played ("Base Layer.<name>"), never advanced by transitions.
using System;
using System.Collections.Generic;

namespace UnityEngine {
	public class Animator : Behaviour {
		private readonly Dictionary<string, bool> _bools = new Dictionary<string, bool>();
		private readonly Dictionary<string, float> _floats = new Dictionary<string, float>();

		public RuntimeAnimatorController runtimeAnimatorController { get; set; }

		/// <summary>Stand-in only: the state named in the last Play call, or null.</summary>
		public string PlayedState { get; private set; }

		public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity) => PlayedState = stateName;

		public void SetBool(string name, bool value) => _bools[name] = value;
		public bool GetBool(string name) => _bools.TryGetValue(name, out bool v) && v;
		public void SetFloat(string name, float value) => _floats[name] = value;
		public float GetFloat(string name) => _floats.TryGetValue(name, out float v) ? v : 0f;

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
