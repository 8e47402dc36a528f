/*
 * Serializable Min and Max floats, with GetRandomValue drawing between them through
 * UnityEngine.Random.Range.
 */
using System;

[Serializable]
public class MinMaxRange
{
	public float Min;

	public float Max;

	public float GetRandomValue()
	{
		return UnityEngine.Random.Range(Min, Max);
	}
}
