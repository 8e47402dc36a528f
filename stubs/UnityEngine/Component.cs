// Stand-in for the engine's Component: the link to its GameObject and the component lookups. Nothing native.
namespace UnityEngine {
	public class Component : Object {
		internal GameObject _gameObject;

		public GameObject gameObject => _gameObject;
		public Transform transform => _gameObject.transform;
		public override string name { get => _gameObject != null ? _gameObject.name : base.name; set { if (_gameObject != null) _gameObject.name = value; else base.name = value; } }
		/// <summary>
		/// The tag can only be read in this stub, whereas Unity's Component.tag can also be set,
		/// which sets the GameObject's tag.
		/// </summary>
		public string tag => gameObject.tag;

		public bool CompareTag(string t) => gameObject.CompareTag(t);
		public T GetComponent<T>() => gameObject.GetComponent<T>();
		public T GetComponentInChildren<T>() => gameObject.GetComponentInChildren<T>();
		public T[] GetComponentsInChildren<T>() => gameObject.GetComponentsInChildren<T>();
		public T[] GetComponentsInChildren<T>(bool includeInactive) => gameObject.GetComponentsInChildren<T>(includeInactive);
		public T GetComponentInParent<T>() => gameObject.GetComponentInParent<T>();
		public void SendMessage(string methodName, object value) => gameObject.SendMessage(methodName, value);
	}

	public class Behaviour : Component {
		private bool _enabled = true;

		public bool enabled {
			get => _enabled;
			set {
				if (_enabled == value) return;
				bool was = isActiveAndEnabled;
				_enabled = value;
				Engine.OnEnabledChanged(this, was);
			}
		}

		public bool isActiveAndEnabled => _enabled && _gameObject != null && _gameObject.activeInHierarchy;
	}
}
