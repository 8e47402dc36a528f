// Stand-in for the engine's drawing types: Camera, Light, Renderer (SpriteRenderer, LineRenderer, TrailRenderer),
// Material, Texture, Texture2D, Sprite. They keep the values set on them (not line positions or material floats) and
// draw nothing; the camera only maps a world point to the screen.
namespace UnityEngine {
	public class Camera : Behaviour {
		public float fieldOfView { get; set; } = 60f;

		/// <summary>Pixel position (z: distance along the view) by a plain perspective projection onto the Screen size.</summary>
		public Vector3 WorldToScreenPoint(Vector3 position) {
			Vector3 p = transform.InverseTransformPoint(position);
			float scale = Screen.height / 2f / Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad) / p.z;
			return new Vector3(Screen.width / 2f + p.x * scale, Screen.height / 2f + p.y * scale, p.z);
		}

		/// <summary>The first enabled camera tagged MainCamera, else the first camera in the scene, else null.</summary>
		public static Camera main {
			get {
				foreach (Camera c in FindObjectsOfType<Camera>()) if (c.enabled && c.CompareTag("MainCamera")) return c;
				return FindObjectOfType<Camera>();
			}
		}
	}

	public class Light : Behaviour {
		public float intensity { get; set; } = 1f;
		public float shadowStrength { get; set; } = 1f;
	}

	public class Renderer : Component {
		public bool enabled { get; set; } = true;
		public Material sharedMaterial { get; set; }
	}

	public class SpriteRenderer : Renderer {
		public Sprite sprite { get; set; }
	}

	public class TrailRenderer : Renderer { }

	public class LineRenderer : Renderer {
		public void SetVertexCount(int count) { }
		public void SetPosition(int index, Vector3 position) { }
	}

	public class Material : Object {
		public Vector2 mainTextureOffset { get; set; }

		public void SetFloat(string name, float value) { }
	}

	public class Texture : Object { }

	public class Texture2D : Texture { }

	public class Sprite : Object { }
}
