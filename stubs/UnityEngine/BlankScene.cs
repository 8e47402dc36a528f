// Stand-in only: loads a blank scene in place of the engine's scene files, which are content and not here. It makes one
// GameObject per named type and sets every serialized field as the deserializer leaves it when the scene holds nothing:
// strings "", arrays and lists empty, [Serializable] classes new and filled the same way, and each engine-object
// reference a blank placeholder (the scene's own instance for a root type; for a field named ...Prefab a prefab outside
// the scene; else a new object holding just that component under its owner). Abstract types stay null. It reads no file.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine {
	public static class BlankScene {
		private const int MaxDepth = 4;
		private static List<Component> _roots = new List<Component>();

		/// <summary>Stand-in only: creates the scene's objects, suspended: Awake and OnEnable run when the returned scope closes.</summary>
		public static IDisposable Load(IEnumerable<Type> rootTypes) {
			IDisposable scope = Engine.Suspend();
			_roots = rootTypes.Select(t => new GameObject(t.Name).AddComponent(t)).ToList();
			foreach (Component root in _roots) Fill(root, root.transform, false, 0);
			return scope;
		}

		/// <summary>Stand-in only: fills an object's blank fields as the scene loader does.</summary>
		public static void Fill(object target, Transform owner, bool inPrefab, int depth) {
			if (target.GetType().Assembly == typeof(Object).Assembly) return;
			foreach (FieldInfo f in Cloner.SerializedFields(target.GetType())) {
				Type t = f.FieldType;
				object value = f.GetValue(target);
				if (t == typeof(string)) {
					if (value == null) f.SetValue(target, "");
				} else if (t.IsArray) {
					if (value == null) f.SetValue(target, Array.CreateInstance(t.GetElementType(), 0));
				} else if (typeof(IList).IsAssignableFrom(t) && t.IsGenericType) {
					if (value == null) f.SetValue(target, Activator.CreateInstance(t));
				} else if (typeof(Object).IsAssignableFrom(t)) {
					if (value == null) f.SetValue(target, placeholder(t, f.Name, owner, inPrefab || f.Name.EndsWith("Prefab"), depth));
				} else if (!t.IsValueType && depth < MaxDepth) {
					if (value == null) f.SetValue(target, value = Activator.CreateInstance(t, true));
					Fill(value, owner, inPrefab, depth + 1);
				}
			}
		}

		private static object placeholder(Type t, string name, Transform owner, bool prefab, int depth) {
			if (t.IsAbstract || depth >= MaxDepth || t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour)) return null;
			if (typeof(Component).IsAssignableFrom(t) && !typeof(Transform).IsAssignableFrom(t)) {
				Component root = _roots.FirstOrDefault(r => !r._destroyed && t.IsInstanceOfType(r));
				if (root != null) return prefab ? null : root;
			}
			if (!typeof(Component).IsAssignableFrom(t) && t != typeof(GameObject)) {
				var asset = (Object)Activator.CreateInstance(t, true);
				asset.name = name;
				Fill(asset, owner, true, depth + 1);
				return asset;
			}
			GameObject go;
			using (prefab ? Engine.PrefabScope() : null) {
				go = t == typeof(RectTransform) ? new GameObject(name, typeof(RectTransform)) : new GameObject(name);
				if (!prefab || owner != null && !owner.gameObject._inScene) go.transform.SetParent(owner, false);
				if (t == typeof(GameObject)) return go;
				if (typeof(Transform).IsAssignableFrom(t)) return go.transform;
				Component c = go.AddComponent(t);
				Fill(c, go.transform, prefab, depth + 1);
				return c;
			}
		}
	}
}
