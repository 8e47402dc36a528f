using System;

/// <summary>
/// One level of one upgrade type: what UpgradeManager sells and what UpgradeCollection hands to the
/// character using it. Types with no values of their own (BowUnlock, KickUnlock) use this class as
/// it is; the others use a subclass holding their values.
/// </summary>
[Serializable]
public class UpgradeDescription
{
	public UpgradeType UpgradeType;

	public string UpgradeName;

	public int Level;
}
