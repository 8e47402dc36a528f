// Stand-in for the engine's Resources: a TextAsset is read from Resources/<path>.txt beside the program; an asset the
// host registered with the stand-in-only Register is returned as it is; any other asset is a blank placeholder of the
// asked type (a prefab outside the scene for a component type). No asset bundles.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine {
	public static class Resources {
		private static readonly Dictionary<string, Object> _registered = new Dictionary<string, Object>();

		/// <summary>Stand-in only: makes Load return this asset for this path.</summary>
		public static void Register(string path, Object asset) => _registered[path] = asset;

		public static Object Load(string path) => Load(path, typeof(TextAsset));
		public static T Load<T>(string path) where T : Object => (T)Load(path, typeof(T));

		public static Object Load(string path, Type type) {
			if (_registered.TryGetValue(path, out Object asset) && asset != null) return asset;
			if (type == typeof(TextAsset) || type == typeof(Object)) {
				string file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ".txt");
				return File.Exists(file) ? new TextAsset(File.ReadAllText(file)) { name = Path.GetFileName(path) } : null;
			}
			if (typeof(Component).IsAssignableFrom(type) || type == typeof(GameObject)) {
				using (Engine.PrefabScope()) {
					var go = new GameObject(Path.GetFileName(path));
					if (type == typeof(GameObject)) return go;
					return typeof(Transform).IsAssignableFrom(type) ? go.transform : go.AddComponent(type);
				}
			}
			var blank = (Object)Activator.CreateInstance(type, true);
			blank.name = Path.GetFileName(path);
			return blank;
		}
	}
}
