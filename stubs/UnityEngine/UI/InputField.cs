// Stand-in for the engine's InputField: it keeps its text and which field has the keyboard focus (the last one
// activated). It reads no keys itself: the host types into the focused field by setting its text.
namespace UnityEngine.UI {
	public class InputField : Selectable {
		private static InputField _focused;

		public string text { get; set; } = "";
		public bool isFocused => _focused == this;

		public void ActivateInputField() => _focused = this;
	}
}
