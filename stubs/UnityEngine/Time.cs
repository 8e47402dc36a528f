// Stand-in for the engine's Time: game time advanced by the stand-in's frame loop (Engine.RunFrame), scaled by
// timeScale; unscaled and real time advance by the frame's own length. It reads no clock.
namespace UnityEngine {
	public static class Time {
		public static float time { get; private set; }
		/// <summary>The frame's scaled length; inside FixedUpdate the fixed step's, as in the engine.</summary>
		public static float deltaTime { get; internal set; }
		public static float unscaledTime { get; private set; }
		public static float unscaledDeltaTime { get; private set; }
		public static float realtimeSinceStartup { get; private set; }
		public static int frameCount { get; private set; }
		public static float timeScale { get; set; } = 1f;
		public static float fixedDeltaTime { get; set; } = 0.02f;

		internal static void advance(float unscaled) {
			frameCount++;
			unscaledDeltaTime = unscaled;
			deltaTime = unscaled * timeScale;
			time += deltaTime;
			unscaledTime += unscaled;
			realtimeSinceStartup += unscaled;
		}

		internal static void reset() {
			time = deltaTime = unscaledTime = unscaledDeltaTime = realtimeSinceStartup = 0f;
			frameCount = 0;
			timeScale = 1f;
			fixedDeltaTime = 0.02f;
		}
	}
}
