// Stand-in for the engine's Input: the key, mouse-button and mouse-movement state is set by the host through the
// stand-in-only calls SetKey and MoveMouse; GetKeyDown/GetKeyUp are true in the one frame where the key changes. The
// "Horizontal"/"Vertical" axes are the raw arrow and WASD keys (no smoothing). No devices are read.
using System.Collections.Generic;

namespace UnityEngine {
	public static class Input {
		private static readonly HashSet<KeyCode> _held = new HashSet<KeyCode>();
		private static HashSet<KeyCode> _current = new HashSet<KeyCode>();
		private static HashSet<KeyCode> _previous = new HashSet<KeyCode>();
		private static Vector2 _pendingMouse, _mouse;

		/// <summary>Stand-in only: holds or releases a key (Mouse0/Mouse1 are the mouse buttons).</summary>
		public static void SetKey(KeyCode key, bool down) {
			if (down) _held.Add(key);
			else _held.Remove(key);
		}

		/// <summary>Stand-in only: moves the mouse by dx, dy in the next frame.</summary>
		public static void MoveMouse(float dx, float dy) => _pendingMouse += new Vector2(dx, dy);

		internal static void beginFrame() {
			_previous = _current;
			_current = new HashSet<KeyCode>(_held);
			_mouse = _pendingMouse;
			_pendingMouse = Vector2.zero;
		}

		internal static void reset() {
			_held.Clear();
			_current.Clear();
			_previous.Clear();
			_mouse = _pendingMouse = Vector2.zero;
		}

		public static bool GetKey(KeyCode key) => _current.Contains(key);
		public static bool GetKeyDown(KeyCode key) => _current.Contains(key) && !_previous.Contains(key);
		public static bool GetKeyUp(KeyCode key) => !_current.Contains(key) && _previous.Contains(key);
		public static bool GetMouseButton(int button) => GetKey(KeyCode.Mouse0 + button);
		public static bool GetMouseButtonDown(int button) => GetKeyDown(KeyCode.Mouse0 + button);
		public static bool GetMouseButtonUp(int button) => GetKeyUp(KeyCode.Mouse0 + button);

		public static float GetAxis(string axisName) {
			switch (axisName) {
				case "Mouse X": return _mouse.x;
				case "Mouse Y": return _mouse.y;
				case "Horizontal": return axis(KeyCode.D, KeyCode.RightArrow) - axis(KeyCode.A, KeyCode.LeftArrow);
				case "Vertical": return axis(KeyCode.W, KeyCode.UpArrow) - axis(KeyCode.S, KeyCode.DownArrow);
				default: return 0f;
			}
		}

		private static float axis(KeyCode a, KeyCode b) => GetKey(a) || GetKey(b) ? 1f : 0f;
	}

	public enum KeyCode {
		Tab, Return, Escape, Space, Alpha1, Alpha2, Alpha3, A, D, S, W, KeypadEnter,
		UpArrow, DownArrow, RightArrow, LeftArrow, LeftShift, Mouse0, Mouse1
	}
}
