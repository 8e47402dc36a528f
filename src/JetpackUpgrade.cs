/*
 * Serializable jetpack settings added to UpgradeDescription: activation and drain energy, travel
 * velocity and a gravity switch.
 */
using System;

[Serializable]
public class JetpackUpgrade : UpgradeDescription
{
	public float MinEnergyToActivate;

	public float TravelVelocity;

	public float EnergyToDrain;

	public float EnergyDrainPerSecond;

	public bool DisableGravity;
}
