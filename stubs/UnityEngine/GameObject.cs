// Stand-in for the engine's GameObject: components, activation with the lifecycle messages, tags, SendMessage and
// Find. It has no layers' physics or rendering.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {
	public sealed class GameObject : Object {
		internal readonly List<Component> _components = new List<Component>();
		internal Transform _transform;
		internal bool _activeSelf = true;
		/// <summary>False for prefabs: outside the scene, no lifecycle.</summary>
		internal bool _inScene;

		public GameObject() : this("New Game Object") { }

		public GameObject(string name, params Type[] components) {
			this.name = name;
			_inScene = !Engine.BuildingPrefab;
			bool rect = Array.IndexOf(components, typeof(RectTransform)) >= 0;
			_transform = rect ? new RectTransform() : new Transform();
			_transform._gameObject = this;
			_components.Add(_transform);
			if (_inScene) Engine.Register(this);
			foreach (Type type in components) if (type != typeof(RectTransform)) AddComponent(type);
		}

		public Transform transform => _transform;
		public GameObject gameObject => this;
		/// <summary>
		/// Any string is accepted as a tag in this stub, whereas Unity throws for a tag that is not
		/// defined in the project.
		/// </summary>
		public string tag { get; set; } = "Untagged";
		public int layer { get; set; }
		public bool activeSelf => _activeSelf;
		public bool activeInHierarchy => _activeSelf && (_transform.parent == null || _transform.parent.gameObject.activeInHierarchy);

		public bool CompareTag(string t) => tag == t;

		public void SetActive(bool value) {
			if (_activeSelf == value) return;
			var before = Engine.SnapshotActive(this);
			_activeSelf = value;
			Engine.OnActiveChanged(this, before);
		}

		public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

		public Component AddComponent(Type type) {
			if (type == typeof(RectTransform)) return Engine.MakeRectTransform(this);
			if (Engine.NeedsRectTransform(type)) Engine.MakeRectTransform(this);
			var component = (Component)Activator.CreateInstance(type, true);
			component._gameObject = this;
			_components.Add(component);
			Engine.OnComponentAdded(component);
			return component;
		}

		private static bool matches(Component c, Type type) => !c._destroyed && type.IsInstanceOfType(c);

		public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
		public Component GetComponent(Type type) => _components.FirstOrDefault(c => matches(c, type));
		public T[] GetComponents<T>() => _components.Where(c => matches(c, typeof(T))).Cast<T>().ToArray();

		public T GetComponentInChildren<T>() => GetComponentsInChildren<T>(false).FirstOrDefault();
		public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);
		public T[] GetComponentsInChildren<T>(bool includeInactive) {
			var found = new List<T>();
			collect(this, typeof(T), includeInactive, found);
			return found.ToArray();
		}

		private static void collect<T>(GameObject go, Type type, bool includeInactive, List<T> found) {
			if (!includeInactive && !go.activeInHierarchy) return;
			found.AddRange(go._components.Where(c => matches(c, type)).Cast<T>());
			foreach (Transform child in go._transform._children.ToArray()) collect(child.gameObject, type, includeInactive, found);
		}

		public T GetComponentInParent<T>() {
			for (Transform t = _transform; t != null; t = t.parent) {
				T found = t.gameObject.GetComponent<T>();
				if (found != null) return found;
			}
			return default;
		}

		public void SendMessage(string methodName) => SendMessage(methodName, null);
		public void SendMessage(string methodName, object value) {
			// A missing receiver passes silently here, whereas Unity's SendMessage logs an error
			// for it by default.
			foreach (var c in _components.OfType<MonoBehaviour>().ToArray()) Engine.CallMessage(c, methodName, false, value);
		}

		/// <summary>
		/// Only whole names match here, whereas Unity also reads a name containing '/' as a path
		/// down the hierarchy.
		/// </summary>
		public static GameObject Find(string name) => Engine.ActiveObjects().FirstOrDefault(g => g.name == name);
	}
}
