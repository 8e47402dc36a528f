// Stand-in for the engine's Dropdown: it keeps its options (not their text) and the chosen index. As in the engine, a value set is
// clamped to the options (0 when there are none), and onValueChanged is raised when the index changes.
// It shows no list.
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.UI {
	public class Dropdown : Selectable {
		public class OptionData {
			public OptionData(string text) { }
		}

		private int _value;

		public List<OptionData> options { get; set; } = new List<OptionData>();
		public UnityEvent<int> onValueChanged { get; } = new UnityEvent<int>();

		public int value {
			get => _value;
			set {
				int clamped = Math.Max(0, Math.Min(value, options.Count - 1));
				if (_value == clamped) return;
				_value = clamped;
				onValueChanged.Invoke(clamped);
			}
		}
	}
}
