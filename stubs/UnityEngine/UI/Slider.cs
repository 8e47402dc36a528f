// Stand-in for the engine's Slider: it keeps value, minValue and maxValue and raises onValueChanged when value is set
// to a different number. Unlike the engine it does not clamp or round the value (the blank scene sets no range).
// Instantiate copies onValueChanged with its persistent calls.
using UnityEngine.Events;

namespace UnityEngine.UI {
	public class Slider : Selectable {
		private float _value;

		public float minValue { get; set; }
		public float maxValue { get; set; } = 1f;
		public UnityEvent<float> onValueChanged { get; set; } = new UnityEvent<float>();

		public float value {
			get => _value;
			set {
				if (_value == value) return;
				_value = value;
				onValueChanged.Invoke(value);
			}
		}
	}
}
