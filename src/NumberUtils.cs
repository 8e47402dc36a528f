using System;

public static class NumberUtils
{
	/// <summary>
	/// Adds, sticking at int.MaxValue or int.MinValue instead of wrapping around.
	/// </summary>
	public static int AddWithoutOverflowing(int a, int b)
	{
		long sum = (long)a + b;
		if (sum > int.MaxValue)
		{
			return int.MaxValue;
		}
		if (sum < int.MinValue)
		{
			return int.MinValue;
		}
		return (int)sum;
	}

	/// <summary>
	/// Rounds up and keeps the result in 0..int.MaxValue; NaN gives 0.
	/// </summary>
	public static int FloatCeilToPositiveInt(float value)
	{
		if (float.IsNaN(value) || value <= 0f)
		{
			return 0;
		}
		double ceiled = Math.Ceiling(value);
		if (ceiled >= int.MaxValue)
		{
			return int.MaxValue;
		}
		return (int)ceiled;
	}
}
