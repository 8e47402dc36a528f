// Stand-in for the engine's Selectable and Button. A Button keeps its onClick listeners; the stand-in-only Click()
// is what a press does: it raises onClick when the button is interactable. No pointer or navigation handling.
using System;
using UnityEngine.Events;

namespace UnityEngine.UI {
	public class Selectable : Behaviour {
		public bool interactable { get; set; } = true;
	}

	public class Button : Selectable {
		public class ButtonClickedEvent : UnityEvent { }

		public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();

		/// <summary>Stand-in only: a press of the button.</summary>
		public void Click() {
			if (interactable) onClick.Invoke();
		}
	}
}
