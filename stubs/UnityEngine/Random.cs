// Stand-in for the engine's Random: real pseudo-random numbers from System.Random. Not the engine's
// generator, so a seed gives other numbers than in the engine. InitState seeds it (tests use it).
namespace UnityEngine
{
	public static class Random
	{
		private static System.Random _random = new System.Random();

		public static void InitState(int seed) => _random = new System.Random(seed);

		/// <summary>A number from 0 to 1, both included.</summary>
		public static float value => _random.Next(0, 16777217) / 16777216f;

		/// <summary>An int from min (included) to max (excluded); min when they are equal;
		/// when max is below min, from max (excluded) to min (included).</summary>
		public static int Range(int min, int max) =>
			min < max ? _random.Next(min, max) : min == max ? min : max + 1 + _random.Next(min - max);

		/// <summary>A float from min to max, both included.</summary>
		public static float Range(float min, float max) => min + (max - min) * value;
	}
}
