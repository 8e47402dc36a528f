// Stand-in for the engine's Object: names, Destroy at the end of the frame, Instantiate (a clone of the
// hierarchy with its components and serialized fields), FindObjectOfType(s) over the active scene, and the engine's
// `== null` for destroyed objects. It does not load assets or keep native objects.
using System;
using System.Linq;

namespace UnityEngine {
	public class Object {
		private static int _nextId;
		private readonly int _id = ++_nextId;
		internal bool _destroyed;

		public virtual string name { get; set; } = "";

		public override string ToString() => name + " (" + GetType().Name + ")";
		public override bool Equals(object other) => other is Object o ? this == o : other == null && isNull(this);
		public override int GetHashCode() => _id;

		private static bool isNull(Object o) => ReferenceEquals(o, null) || o._destroyed;

		public static bool operator ==(Object a, Object b) {
			bool aNull = isNull(a), bNull = isNull(b);
			if (aNull || bNull) return aNull && bNull;
			return ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) => !(a == b);

		public static void Destroy(Object obj) => Destroy(obj, 0f);
		public static void Destroy(Object obj, float t) {
			if (isNull(obj)) return;
			Engine.ScheduleDestroy(obj, t);
		}
		public static void DestroyImmediate(Object obj) {
			if (isNull(obj)) return;
			Engine.DestroyNow(obj);
		}

		public static T Instantiate<T>(T original) where T : Object => (T)Cloner.Clone(original);

		public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T));
		public static Object FindObjectOfType(Type type) => Engine.FindComponents(type).FirstOrDefault();
		public static T[] FindObjectsOfType<T>() where T : Object => Engine.FindComponents(typeof(T)).Cast<T>().ToArray();
	}
}
