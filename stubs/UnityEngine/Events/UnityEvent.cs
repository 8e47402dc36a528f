// Stand-in for the engine's UnityEvent<T0> and UnityAction<T0>. Invoke calls the persistent calls (wired in the
// inspector: a target object and the name of its method, with no argument or the event's), then the listeners added in
// code, each in the order added. Instantiate copies the persistent calls, re-pointing a target inside the clone to the
// clone, and not the listeners added in code. Stand-in only: AddPersistentListener, which wires a call as the
// inspector does.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events {
	public delegate void UnityAction<T0>(T0 arg0);

	[Serializable]
	public class PersistentCall {
		public Object Target;
		public string MethodName;
	}

	[Serializable]
	public class UnityEvent<T0> {
		private List<PersistentCall> _persistentCalls = new List<PersistentCall>();
		private readonly List<UnityAction<T0>> _listeners = new List<UnityAction<T0>>();

		public void AddListener(UnityAction<T0> call) => _listeners.Add(call);

		/// <summary>Stand-in only: wires the target's method of that name as the inspector does.</summary>
		public void AddPersistentListener(Object target, string methodName) =>
			_persistentCalls.Add(new PersistentCall { Target = target, MethodName = methodName });

		/// <summary>Calls copies of the lists, so listeners may add or remove listeners.</summary>
		public void Invoke(T0 arg0) {
			foreach (PersistentCall call in _persistentCalls.ToArray()) {
				var withArgument = (UnityAction<T0>)Delegate.CreateDelegate(typeof(UnityAction<T0>), call.Target, call.MethodName, false, false);
				if (withArgument != null) withArgument(arg0);
				else ((Action)Delegate.CreateDelegate(typeof(Action), call.Target, call.MethodName))();
			}
			foreach (UnityAction<T0> call in _listeners.ToArray()) call(arg0);
		}
	}
}
