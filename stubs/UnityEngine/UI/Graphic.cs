// Stand-in for the engine's UI graphics: Graphic (a colour), Text (its string) and Image (its sprite).
// They hold values and draw nothing; no layout, fonts or raycasts.
namespace UnityEngine.UI {
	public class Graphic : Behaviour {
		public Color color { get; set; } = Color.white;
		public RectTransform rectTransform => transform as RectTransform;
	}

	public class Text : Graphic {
		public string text { get; set; } = "";
	}

	public class Image : Graphic {
		public Sprite sprite { get; set; }
	}
}
