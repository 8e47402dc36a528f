// Stand-in for the engine's display settings: Screen, Resolution, QualitySettings, Cursor, CursorLockMode, SystemInfo.
// They keep what is set; no window, monitor, graphics quality or cursor changes. The desktop is a fixed 1920 x 1080
// with three listed resolutions, the game window starts full screen at that size, and there are six quality levels.
namespace UnityEngine {
	public struct Resolution {
		public int width { get; set; }
		public int height { get; set; }
	}

	public static class Screen {
		private static readonly Resolution[] _resolutions = {
			new Resolution { width = 1280, height = 720 },
			new Resolution { width = 1600, height = 900 },
			new Resolution { width = 1920, height = 1080 },
		};

		public static int width { get; private set; } = 1920;
		public static int height { get; private set; } = 1080;
		public static bool fullScreen { get; set; } = true;
		public static Resolution currentResolution => _resolutions[_resolutions.Length - 1];
		public static Resolution[] resolutions => (Resolution[])_resolutions.Clone();

		public static void SetResolution(int width, int height, bool fullscreen) {
			Screen.width = width;
			Screen.height = height;
			fullScreen = fullscreen;
		}
	}

	public static class QualitySettings {
		private static int _level = 5;

		public static string[] names => new[] { "Fastest", "Fast", "Simple", "Good", "Beautiful", "Fantastic" };

		public static int GetQualityLevel() => _level;
		public static void SetQualityLevel(int index, bool applyExpensiveChanges = true) => _level = index;
	}

	public enum CursorLockMode { None, Locked }

	public static class Cursor {
		public static bool visible { get; set; } = true;
		public static CursorLockMode lockState { get; set; }
	}

	public static class SystemInfo {
		public static string deviceModel => "Stand-in device";
	}
}
