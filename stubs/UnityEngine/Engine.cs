// Stand-in only: the engine player's frame loop and scene registry, which the real engine keeps natively. It runs
// the lifecycle messages (Awake, OnEnable, Start, FixedUpdate, Update, LateUpdate, OnDisable, OnDestroy), Invoke and
// coroutines, and destroys objects at the end of the frame. It draws, simulates and plays nothing.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine {
	public static class Engine {
		internal sealed class PendingInvoke {
			public readonly string Method;
			public readonly float Due;
			public PendingInvoke(string method, float due) { Method = method; Due = due; }
		}

		private static readonly List<GameObject> _objects = new List<GameObject>();
		private static readonly List<(Object obj, float due)> _toDestroy = new List<(Object, float)>();
		private static readonly Dictionary<(Type, string, int), MethodInfo> _methods = new Dictionary<(Type, string, int), MethodInfo>();
		private static int _suspended;
		private static float _fixedAccumulator;

		internal static bool BuildingPrefab;

		/// <summary>Stand-in only: the scene a script asked for with Application.LoadLevel, for the host to load.</summary>
		public static string PendingSceneLoad;
		/// <summary>Stand-in only: set by Application.Quit.</summary>
		public static bool QuitRequested;

		/// <summary>Stand-in only: while the returned scope is open, new GameObjects are prefabs (outside the scene).</summary>
		public static IDisposable PrefabScope() {
			bool previous = BuildingPrefab;
			BuildingPrefab = true;
			return new Scope(() => BuildingPrefab = previous);
		}

		/// <summary>Stand-in only: while the returned scope is open, new objects get no Awake/OnEnable; they get them when it closes.</summary>
		public static IDisposable Suspend() {
			_suspended++;
			return new Scope(() => { if (--_suspended == 0) activatePending(); });
		}

		private sealed class Scope : IDisposable {
			private Action _onDispose;
			public Scope(Action onDispose) { _onDispose = onDispose; }
			public void Dispose() { _onDispose?.Invoke(); _onDispose = null; }
		}

		/// <summary>Stand-in only: unloads the scene (OnDisable and OnDestroy, as the engine does) and resets time and input.</summary>
		public static void Reset() {
			foreach (var go in _objects.Where(g => !g._destroyed && g.transform._parent == null).ToList()) DestroyNow(go);
			foreach (var go in _objects) markDestroyed(go);
			_objects.Clear();
			_toDestroy.Clear();
			_suspended = 0;
			_fixedAccumulator = 0f;
			BuildingPrefab = false;
			PendingSceneLoad = null;
			QuitRequested = false;
			Time.reset();
			Input.reset();
		}

		internal static void Register(GameObject go) => _objects.Add(go);
		internal static IEnumerable<GameObject> ActiveObjects() => _objects.Where(g => !g._destroyed && g.activeInHierarchy);

		internal static IEnumerable<Object> FindComponents(Type type) {
			IEnumerable<Object> found = ActiveObjects().SelectMany(g => g._components.Where(c => !c._destroyed && type.IsInstanceOfType(c)));
			return type.IsAssignableFrom(typeof(GameObject)) ? found.Concat(ActiveObjects()) : found;
		}

		private static List<MonoBehaviour> behaviours() =>
			_objects.Where(g => !g._destroyed).SelectMany(g => g._components.OfType<MonoBehaviour>()).ToList();

		// ---- lifecycle ----

		internal static MethodInfo FindMethod(Type type, string name, int paramCount) {
			if (_methods.TryGetValue((type, name, paramCount), out MethodInfo found)) return found;
			for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType) {
				found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.FirstOrDefault(m => m.Name == name && m.GetParameters().Length == paramCount && !m.IsGenericMethod);
				if (found != null) break;
			}
			_methods[(type, name, paramCount)] = found;
			return found;
		}

		/// <summary>Calls a message by name; an exception in it is logged, as the engine does, and the frame goes on.</summary>
		internal static object CallMessage(MonoBehaviour target, string name, bool required, object arg = null) {
			MethodInfo method = arg != null ? FindMethod(target.GetType(), name, 1) : null;
			method = method ?? FindMethod(target.GetType(), name, 0);
			if (method == null) {
				if (required) Debug.LogError("Method " + name + " not found on " + target.GetType().Name);
				return null;
			}
			try {
				return method.Invoke(target, method.GetParameters().Length == 1 ? new[] { arg } : null);
			} catch (TargetInvocationException e) {
				Debug.LogException(e.InnerException ?? e);
				return null;
			}
		}

		private static void send(MonoBehaviour mb, string name) {
			object result = CallMessage(mb, name, false);
			// Any message that returns an IEnumerator is started as a coroutine here, whereas
			// Unity runs one only from Start and certain event messages and reports an error for
			// an Awake or Update written as a coroutine.
			if (result is IEnumerator routine && !mb._destroyed) mb.StartCoroutine(routine);
		}

		/// <summary>Awake once, then OnEnable if the behaviour is (still) active and enabled.</summary>
		private static void activate(MonoBehaviour mb) {
			if (!mb._awoken) {
				mb._awoken = true;
				send(mb, "Awake");
			}
			if (mb.isActiveAndEnabled && !mb._destroyed) send(mb, "OnEnable");
		}

		internal static void OnComponentAdded(Component c) {
			if (_suspended > 0 || !(c is MonoBehaviour mb) || !c.gameObject._inScene || !c.gameObject.activeInHierarchy) return;
			activate(mb);
		}

		private static void activatePending() {
			foreach (var go in _objects.ToList()) {
				if (go._destroyed || !go.activeInHierarchy) continue;
				foreach (var mb in go._components.OfType<MonoBehaviour>().ToList()) if (!mb._awoken) activate(mb);
			}
		}

		private static IEnumerable<GameObject> subtree(GameObject go) =>
			new[] { go }.Concat(go.transform._children.ToList().SelectMany(c => subtree(c.gameObject)));

		internal static Dictionary<GameObject, bool> SnapshotActive(GameObject go) => subtree(go).ToDictionary(g => g, g => g.activeInHierarchy);

		internal static void OnActiveChanged(GameObject go, Dictionary<GameObject, bool> before) {
			if (!go._inScene) return;
			foreach (var pair in before) {
				GameObject g = pair.Key;
				bool now = g.activeInHierarchy;
				if (now == pair.Value || g._destroyed) continue;
				foreach (var mb in g._components.OfType<MonoBehaviour>().ToList()) {
					if (now) {
						if (_suspended == 0) activate(mb);
					} else {
						mb.StopAllCoroutines();
						if (mb.enabled && mb._awoken) send(mb, "OnDisable");
					}
				}
			}
		}

		internal static void OnEnabledChanged(Behaviour b, bool wasActiveAndEnabled) {
			if (!(b is MonoBehaviour mb) || !b.gameObject._inScene || _suspended > 0 || !mb._awoken) return;
			bool now = b.isActiveAndEnabled;
			if (now && !wasActiveAndEnabled) send(mb, "OnEnable");
			else if (!now && wasActiveAndEnabled) send(mb, "OnDisable");
		}

		// ---- RectTransform ----

		internal static bool NeedsRectTransform(Type type) => type.Namespace == "UnityEngine.UI" || type.Name == "CanvasGroup" || type.Name == "Canvas";

		internal static RectTransform MakeRectTransform(GameObject go) {
			if (go._transform is RectTransform rect) return rect;
			Transform old = go._transform;
			rect = new RectTransform { _gameObject = go, localPosition = old.localPosition, localRotation = old.localRotation, localScale = old.localScale };
			rect._parent = old._parent;
			if (old._parent != null) old._parent._children[old._parent._children.IndexOf(old)] = rect;
			foreach (Transform child in old._children) { child._parent = rect; rect._children.Add(child); }
			go._components[go._components.IndexOf(old)] = rect;
			go._transform = rect;
			old._destroyed = true;
			return rect;
		}

		// ---- destroy ----

		internal static void ScheduleDestroy(Object obj, float delay) => _toDestroy.Add((obj, Time.time + delay));

		internal static void DestroyNow(Object obj) {
			if (obj._destroyed) return;
			if (obj is GameObject go) {
				var all = subtree(go).ToList();
				foreach (var g in all) foreach (var mb in g._components.OfType<MonoBehaviour>().ToList()) if (mb.isActiveAndEnabled && mb._awoken && g._inScene) send(mb, "OnDisable");
				foreach (var g in all) foreach (var mb in g._components.OfType<MonoBehaviour>().ToList()) if (mb._awoken && g._inScene) send(mb, "OnDestroy");
				go.transform._parent?._children.Remove(go.transform);
				go.transform._parent = null;
				foreach (var g in all) markDestroyed(g);
				_objects.RemoveAll(g => g._destroyed);
			} else if (obj is Component c && !(c is Transform)) {
				if (c is MonoBehaviour mb && mb._awoken && c.gameObject._inScene) {
					if (mb.isActiveAndEnabled) send(mb, "OnDisable");
					send(mb, "OnDestroy");
				}
				c._destroyed = true;
				(c as MonoBehaviour)?.StopAllCoroutines();
				c.gameObject._components.Remove(c);
			} else {
				// A Transform reaches this branch and is only flagged destroyed while it stays in
				// the hierarchy, whereas Unity refuses to destroy a Transform, logs an error and
				// leaves it usable.
				obj._destroyed = true;
			}
		}

		private static void markDestroyed(GameObject go) {
			go._destroyed = true;
			foreach (var c in go._components) {
				c._destroyed = true;
				if (c is MonoBehaviour mb) { mb.StopAllCoroutines(); mb._invokes.Clear(); }
			}
		}

		// ---- the frame ----

		private static void sendToStarted(List<MonoBehaviour> behaviours, string message) {
			foreach (var mb in behaviours) if (mb._started && mb.isActiveAndEnabled && !mb._destroyed) send(mb, message);
		}

		/// <summary>Stand-in only: runs one frame of the given unscaled length.</summary>
		public static void RunFrame(float unscaledDeltaTime) {
			Time.advance(unscaledDeltaTime);
			Input.beginFrame();

			_fixedAccumulator += Time.deltaTime;
			float frameDeltaTime = Time.deltaTime;
			// Only behaviours that have already started get FixedUpdate, and Start runs after this
			// loop, so a behaviour that starts this frame misses this frame's fixed steps, whereas
			// Unity calls Start before the first FixedUpdate.
			while (Time.fixedDeltaTime > 0f && _fixedAccumulator >= Time.fixedDeltaTime) {
				_fixedAccumulator -= Time.fixedDeltaTime;
				Time.deltaTime = Time.fixedDeltaTime;
				sendToStarted(behaviours(), "FixedUpdate");
			}
			Time.deltaTime = frameDeltaTime;

			// Only Start marks a behaviour started, so every one that Update and LateUpdate reach is in this list.
			List<MonoBehaviour> scene = behaviours();
			foreach (var mb in scene) {
				if (mb._started || !mb.isActiveAndEnabled || mb._destroyed) continue;
				mb._started = true;
				send(mb, "Start");
			}
			sendToStarted(scene, "Update");

			foreach (var mb in behaviours()) {
				if (mb._destroyed || !mb.gameObject.activeInHierarchy) continue;
				foreach (var invoke in mb._invokes.ToList()) {
					if (invoke.Due > Time.time || mb._destroyed || !mb._invokes.Contains(invoke)) continue;
					mb._invokes.Remove(invoke);
					CallMessage(mb, invoke.Method, true);
				}
			}

			foreach (var mb in behaviours()) {
				foreach (var coroutine in mb._coroutines.ToList()) {
					if (mb._destroyed || !mb.gameObject.activeInHierarchy) break;
					try {
						coroutine.Step();
					} catch (Exception e) {
						mb.StopCoroutine(coroutine);
						Debug.LogException(e);
					}
				}
			}

			sendToStarted(scene, "LateUpdate");

			var due = _toDestroy.Where(d => d.due <= Time.time).ToList();
			_toDestroy.RemoveAll(d => d.due <= Time.time);
			foreach (var d in due) DestroyNow(d.obj);
		}
	}
}
