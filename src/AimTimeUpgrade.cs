using System;

/// <summary>
/// Slow motion while drawing the bow: the time scale used and the energy it costs per second.
/// </summary>
[Serializable]
public class AimTimeUpgrade : UpgradeDescription
{
	public float NewTimeScale;

	public float EnergyDrainPerSecond;
}
