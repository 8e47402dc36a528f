using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The upgrades a character fights with. The player and its clones (IsPlayer) read their levels
/// live from UpgradeManager, so a purchase shows at once; any other character reads its own
/// EnemyUpgrades list. What a level does comes from UpgradeManager's catalogue either way.
/// </summary>
public class UpgradeCollection : MonoBehaviour
{
	[Serializable]
	public class UpgradeLevel
	{
		public UpgradeType UpgradeType;

		public int Level;
	}

	public List<UpgradeLevel> EnemyUpgrades = new List<UpgradeLevel>();

	private Character _character;

	public void InitializeUpgrades()
	{
		_character = GetComponent<Character>();
	}

	public bool HasUpgrade(UpgradeType upgradeType)
	{
		return getUpgrade(upgradeType) != null;
	}

	/// <summary>
	/// Null when the character lacks the upgrade or its level is not of type T.
	/// </summary>
	public T GetUpgrade<T>(UpgradeType upgradeType) where T : UpgradeDescription
	{
		return getUpgrade(upgradeType) as T;
	}

	/// <summary>
	/// The level's value, or defaultValue when the character lacks the upgrade.
	/// </summary>
	public float GetUpgradedFloat(UpgradeType upgradeType, float defaultValue)
	{
		SingleValueFloatUpgrade upgrade = GetUpgrade<SingleValueFloatUpgrade>(upgradeType);
		if (upgrade == null)
		{
			return defaultValue;
		}
		return upgrade.Value;
	}

	public int GetUpgradedInt(UpgradeType upgradeType, int defaultValue)
	{
		return Mathf.RoundToInt(GetUpgradedFloat(upgradeType, defaultValue));
	}

	private UpgradeDescription getUpgrade(UpgradeType upgradeType)
	{
		int level = getLevel(upgradeType);
		if (level <= 0)
		{
			return null;
		}
		return Singleton<UpgradeManager>.Instance.GetUpgradeDescription(upgradeType, level);
	}

	private int getLevel(UpgradeType upgradeType)
	{
		if (_character.IsPlayer)
		{
			return Singleton<UpgradeManager>.Instance.GetPlayerUpgradeLevel(upgradeType);
		}
		for (int i = 0; i < EnemyUpgrades.Count; i++)
		{
			if (EnemyUpgrades[i].UpgradeType == upgradeType)
			{
				return EnemyUpgrades[i].Level;
			}
		}
		return 0;
	}
}
