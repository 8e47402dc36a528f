// Stand-in for the engine's Toggle: it keeps isOn and raises onValueChanged when it changes. No toggle groups.
using UnityEngine.Events;

namespace UnityEngine.UI {
	public class Toggle : Selectable {
		private bool _isOn;

		public UnityEvent<bool> onValueChanged { get; } = new UnityEvent<bool>();

		public bool isOn {
			get => _isOn;
			set {
				if (_isOn == value) return;
				_isOn = value;
				onValueChanged.Invoke(value);
			}
		}
	}
}
