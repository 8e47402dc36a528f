// Stand-in for the engine's UnityEvent<T0> and UnityAction<T0>: a list of listeners called in the order added.
// Only listeners added in code; no inspector-wired (persistent) calls.
using System.Collections.Generic;

namespace UnityEngine.Events {
	public delegate void UnityAction<T0>(T0 arg0);

	public class UnityEvent<T0> {
		private readonly List<UnityAction<T0>> _listeners = new List<UnityAction<T0>>();

		public void AddListener(UnityAction<T0> call) => _listeners.Add(call);

		/// <summary>Calls a copy of the list, so listeners may add or remove listeners.</summary>
		public void Invoke(T0 arg0) {
			foreach (UnityAction<T0> call in _listeners.ToArray()) call(arg0);
		}
	}
}
