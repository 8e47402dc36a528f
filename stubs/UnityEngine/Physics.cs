// Stand-in for the engine's physics types: Collider, BoxCollider, Collision, Rigidbody, Physics, RaycastHit.
// They hold the values set on them; nothing is simulated: no forces, no contacts, and every query returns no hit.
// A collider's bounds is a unit box at its transform (scaled by it); attachedRigidbody is the Rigidbody on it or above it.
using System;

namespace UnityEngine {
	public class Collider : Component {
		public bool enabled { get; set; } = true;
		public Rigidbody attachedRigidbody => GetComponentInParent<Rigidbody>();
		public Bounds bounds => new Bounds(transform.position, transform.lossyScale);
	}

	public class BoxCollider : Collider { }

	/// <summary>The data the engine passes to OnCollisionEnter: the other object. The stand-in never raises that message itself.</summary>
	public class Collision {
		/// <summary>Stand-in only: the host makes one when it sends OnCollisionEnter.</summary>
		public Collision(GameObject gameObject) => this.gameObject = gameObject;

		public GameObject gameObject { get; }
	}

	public class Rigidbody : Component {
		public Vector3 velocity { get; set; }
		public Vector3 angularVelocity { get; set; }
		public bool isKinematic { get; set; }
		public bool useGravity { get; set; } = true;
		public RigidbodyConstraints constraints { get; set; }
	}

	[Flags]
	public enum RigidbodyConstraints { None = 0, FreezeAll = 126 }

	public struct RaycastHit {
		public Collider collider => null;
		public float distance => 0f;
		public Vector3 point => Vector3.zero;
	}

	public static class Physics {
		public static Vector3 gravity { get; } = new Vector3(0f, -9.81f, 0f);

		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo) {
			hitInfo = default(RaycastHit);
			return false;
		}

		public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance) => new RaycastHit[0];
	}
}
