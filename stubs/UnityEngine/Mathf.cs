// Stand-in for the engine's Mathf: the real float maths (rounding to even, as the engine does); nothing engine-specific.
using System;

namespace UnityEngine
{
	/// <summary>
	/// Float maths over System.Math, cast back to float; DeltaAngle wraps target minus current into
	/// 0..360, then subtracts 360 above 180 (current 10, target 0: 350, then -10).
	/// </summary>
	public static class Mathf
	{
		public const float PI = (float)Math.PI;
		public const float Deg2Rad = PI / 180f;
		public const float Rad2Deg = 180f / PI;
		public const float Epsilon = float.Epsilon;

		public static float Abs(float f) => Math.Abs(f);
		public static float Sqrt(float f) => (float)Math.Sqrt(f);
		public static float Sin(float f) => (float)Math.Sin(f);
		public static float Cos(float f) => (float)Math.Cos(f);
		public static float Tan(float f) => (float)Math.Tan(f);
		public static float Atan2(float y, float x) => (float)Math.Atan2(y, x);

		public static float Min(float a, float b) => a < b ? a : b;
		public static int Min(int a, int b) => a < b ? a : b;
		public static float Max(float a, float b) => a > b ? a : b;
		public static int Max(int a, int b) => a > b ? a : b;

		public static int RoundToInt(float f) => (int)Math.Round(f);
		public static int FloorToInt(float f) => (int)Math.Floor(f);
		public static int CeilToInt(float f) => (int)Math.Ceiling(f);

		public static float Clamp(float value, float min, float max) => value < min ? min : value > max ? max : value;
		public static float Clamp01(float value) => Clamp(value, 0f, 1f);

		/// <summary>The shortest signed difference from current to target, in -180..180 degrees.</summary>
		public static float DeltaAngle(float current, float target)
		{
			float delta = Clamp(target - current - (float)Math.Floor((target - current) / 360f) * 360f, 0f, 360f);
			return delta > 180f ? delta - 360f : delta;
		}
	}
}
