// Stand-in for the engine's TextAsset: it holds the text given to it (Resources builds one from a file).
namespace UnityEngine {
	public class TextAsset : Object {
		public TextAsset() : this("") { }
		public TextAsset(string text) { this.text = text; }

		public string text { get; }
	}
}
