// Stand-in for the engine's serialization as Instantiate uses it: a GameObject hierarchy is cloned with its components,
// their serialized fields copied (public or [SerializeField]; [Serializable] classes, arrays and lists deep), and
// references inside the clone re-pointed to the clone. It reads and writes no files.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine {
	internal static class Cloner {
		private const int MaxDepth = 10;
		private static readonly Dictionary<Type, FieldInfo[]> _fields = new Dictionary<Type, FieldInfo[]>();
		// The engine's own state that is not read-only; GameObject and Object fields are never copied field by field.
		private static readonly HashSet<string> _engineFields = new HashSet<string> { "_gameObject", "_parent", "_awoken", "_started" };

		private static bool isEngineType(Type t) => t.Assembly == typeof(Object).Assembly;

		/// <summary>The fields the engine serializes: for the game's types public or [SerializeField]; for stand-in types all.</summary>
		internal static FieldInfo[] SerializedFields(Type type) {
			if (_fields.TryGetValue(type, out FieldInfo[] found)) return found;
			var list = new List<FieldInfo>();
			for (Type t = type; t != null && t != typeof(object) && t != typeof(Object); t = t.BaseType) {
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
					if (f.IsInitOnly || f.IsNotSerialized || _engineFields.Contains(f.Name)) continue;
					if (!isEngineType(t) && !f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) continue;
					if (!IsSerializable(f.FieldType)) continue;
					list.Add(f);
				}
			}
			return _fields[type] = list.ToArray();
		}

		internal static bool IsSerializable(Type t) {
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || t == typeof(decimal)) return true;
			if (typeof(Delegate).IsAssignableFrom(t) || t.IsPointer) return false;
			if (t.IsValueType) return !t.IsGenericType;
			if (typeof(Object).IsAssignableFrom(t)) return true;
			// Arrays of arrays, and lists of lists or arrays, pass this test and are deep-copied
			// in this stub, whereas Unity's serializer does not serialize such nested containers
			// and so does not copy them into a clone.
			if (t.IsArray) return t.GetArrayRank() == 1 && IsSerializable(t.GetElementType());
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return IsSerializable(t.GetGenericArguments()[0]);
			return !t.IsAbstract && !t.IsInterface && t.IsDefined(typeof(SerializableAttribute), false);
		}

		internal static Object Clone(Object original) {
			if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject sourceGo = original is Component c ? c.gameObject : original as GameObject;
			if (sourceGo == null) return cloneAsset(original);
			var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			GameObject clone;
			using (Engine.Suspend()) {
				clone = cloneObject(sourceGo, map);
				clone.name = sourceGo.name + "(Clone)";
				foreach (var pair in map.ToList()) if (pair.Key is Component from) copyFields(from, pair.Value, map, 0);
			}
			return original is Component ? (Object)map[original] : clone;
		}

		private static GameObject cloneObject(GameObject source, Dictionary<object, object> map) {
			var go = new GameObject(source.name) { tag = source.tag, layer = source.layer };
			go._activeSelf = source._activeSelf;
			if (source.transform is RectTransform) Engine.MakeRectTransform(go);
			map[source] = go;
			map[source.transform] = go.transform;
			foreach (Component component in source._components) {
				if (component is Transform || component._destroyed) continue;
				var copy = (Component)Activator.CreateInstance(component.GetType(), true);
				copy._gameObject = go;
				go._components.Add(copy);
				map[component] = copy;
			}
			// Component fields, the transform's local values and enabled among them, are copied by Clone once all is mapped.
			foreach (Transform child in source.transform._children) {
				GameObject childCopy = cloneObject(child.gameObject, map);
				childCopy.transform._parent = go.transform;
				go.transform._children.Add(childCopy.transform);
			}
			return go;
		}

		private static Object cloneAsset(Object original) {
			var copy = (Object)Activator.CreateInstance(original.GetType(), true);
			copyFields(original, copy, new Dictionary<object, object>(ReferenceEqualityComparer.Instance), 0);
			copy.name = original.name + "(Clone)";
			return copy;
		}

		private static void copyFields(object from, object to, Dictionary<object, object> map, int depth) {
			foreach (FieldInfo f in SerializedFields(from.GetType())) f.SetValue(to, copyValue(f.GetValue(from), f.FieldType, map, depth));
		}

		private static object copyValue(object value, Type type, Dictionary<object, object> map, int depth) {
			// A null field of a [Serializable] class type stays null in the copy here, whereas
			// Unity's serializer has no null for such classes and gives the clone a new instance
			// with default values.
			if (value == null || type.IsValueType || value is string) return value;
			if (value is Object obj) return map.TryGetValue(obj, out object mapped) ? mapped : obj;
			if (depth >= MaxDepth) return null;
			if (value is Array array) {
				Type element = type.GetElementType();
				Array copy = Array.CreateInstance(element, array.Length);
				for (int i = 0; i < array.Length; i++) copy.SetValue(copyValue(array.GetValue(i), element, map, depth + 1), i);
				return copy;
			}
			if (value is IList list) {
				Type element = type.GetGenericArguments()[0];
				var copy = (IList)Activator.CreateInstance(type);
				foreach (object item in list) copy.Add(copyValue(item, element, map, depth + 1));
				return copy;
			}
			object instance = RuntimeHelpers.GetUninitializedObject(value.GetType());
			ConstructorInfo ctor = value.GetType().GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
			ctor?.Invoke(instance, null);
			copyFields(value, instance, map, depth + 1);
			return instance;
		}
	}
}
