using System;

/// <summary>
/// Inspector settings for one ITweenMover tween.
/// </summary>
[Serializable]
public class ITweenHash
{
	public float TimeToTravel;

	/// <summary>
	/// Seconds to wait before the tween starts.
	/// </summary>
	public float Delay;

	public iTween.EaseType EaseType;

	/// <summary>
	/// Moves and rotations go to local values (relative to the parent) instead of world ones.
	/// </summary>
	public bool IsLocal;

	public float GetTotalTime()
	{
		return Delay + TimeToTravel;
	}
}
