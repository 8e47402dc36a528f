// Stand-in for the engine's MonoBehaviour: coroutines and Invoke, run by the stand-in's frame loop (Engine). The Unity
// messages (Awake, Start, Update, ...) are found by name and called by Engine. No editor or serialization callbacks.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine {
	public class MonoBehaviour : Behaviour {
		internal bool _awoken;
		internal bool _started;
		internal readonly List<Coroutine> _coroutines = new List<Coroutine>();
		internal readonly List<Engine.PendingInvoke> _invokes = new List<Engine.PendingInvoke>();

		public Coroutine StartCoroutine(IEnumerator routine) {
			var coroutine = new Coroutine(this, routine);
			_coroutines.Add(coroutine);
			coroutine.Step();
			return coroutine;
		}

		public void StopCoroutine(Coroutine coroutine) {
			if (coroutine == null) return;
			coroutine.Finished = true;
			_coroutines.Remove(coroutine);
		}

		public void StopCoroutine(IEnumerator routine) {
			foreach (var c in _coroutines.ToArray()) if (c.Root == routine) StopCoroutine(c);
		}

		public void StopAllCoroutines() {
			foreach (var c in _coroutines) c.Finished = true;
			_coroutines.Clear();
		}

		public void Invoke(string methodName, float time) => _invokes.Add(new Engine.PendingInvoke(methodName, Time.time + time));
		public void CancelInvoke(string methodName) => _invokes.RemoveAll(i => i.Method == methodName);

		public static void print(object message) => Debug.Log(message);
	}

	/// <summary>A running coroutine: a stack of enumerators; what the top one yields decides when it goes on.</summary>
	public sealed class Coroutine {
		internal readonly MonoBehaviour Owner;
		internal readonly IEnumerator Root;
		private readonly Stack<IEnumerator> _stack = new Stack<IEnumerator>();
		private object _waitingOn;
		internal bool Finished;

		internal Coroutine(MonoBehaviour owner, IEnumerator routine) {
			Owner = owner;
			Root = routine;
			_stack.Push(routine);
		}

		private bool isWaiting() {
			switch (_waitingOn) {
				case WaitForSeconds w: return Time.time < w.Until;
				case Coroutine c: return !c.Finished;
				default: return false;
			}
		}

		/// <summary>Runs the coroutine on until it yields something to wait for, unless it still waits.</summary>
		internal void Step() {
			if (Finished || isWaiting()) return;
			_waitingOn = null;
			while (_stack.Count > 0) {
				IEnumerator top = _stack.Peek();
				if (!top.MoveNext()) {
					_stack.Pop();
					continue;
				}
				object yielded = top.Current;
				switch (yielded) {
					case WaitForSeconds w: w.Until = Time.time + w.Seconds; _waitingOn = w; return;
					case Coroutine c: _waitingOn = c; return;
					case IEnumerator nested: _stack.Push(nested); continue;
					default: return;
				}
			}
			Finished = true;
			Owner._coroutines.Remove(this);
		}
	}

	public sealed class WaitForSeconds {
		internal readonly float Seconds;
		internal float Until;
		public WaitForSeconds(float seconds) { Seconds = seconds; }
	}

	public abstract class CustomYieldInstruction : IEnumerator {
		public abstract bool keepWaiting { get; }
		public object Current => null;
		public bool MoveNext() => keepWaiting;
		public void Reset() { }
	}
}
