using System;

/// <summary>
/// An upgrade level that is just a number, read through UpgradeCollection.GetUpgradedFloat or
/// GetUpgradedInt (for example a multiplier, a capacity or a time).
/// </summary>
[Serializable]
public class SingleValueFloatUpgrade : UpgradeDescription
{
	public float Value;
}
