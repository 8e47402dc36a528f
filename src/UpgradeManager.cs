using System;
using System.Collections.Generic;

/// <summary>
/// The player's skill points and upgrade levels, kept in the current mode's record through
/// GameDataManager, and the catalogue of what each level of each upgrade type does. A level is
/// bought one at a time, for one skill point, in order; level 0 means not bought.
/// </summary>
public class UpgradeManager : Singleton<UpgradeManager>
{
	private List<UpgradeDescription> _upgrades;

	public override void Awake()
	{
		base.Awake();
		_upgrades = new List<UpgradeDescription>();
		createUpgradeCatalogue();
	}

	/// <summary>
	/// Every type at level 0: a new human starts with the sword only. Reads no game data, so it
	/// works while no game mode is set.
	/// </summary>
	public Dictionary<UpgradeType, int> CreateDefaultPlayerUpgrades()
	{
		Dictionary<UpgradeType, int> upgrades = new Dictionary<UpgradeType, int>();
		foreach (UpgradeType upgradeType in Enum.GetValues(typeof(UpgradeType)))
		{
			upgrades[upgradeType] = 0;
		}
		return upgrades;
	}

	public Dictionary<UpgradeType, int> GetPlayerUpgradeDictionary()
	{
		return Singleton<GameDataManager>.Instance.GetPlayerUpgradeDictionary();
	}

	public int GetPlayerUpgradeLevel(UpgradeType upgradeType)
	{
		int level;
		if (GetPlayerUpgradeDictionary().TryGetValue(upgradeType, out level))
		{
			return level;
		}
		return 0;
	}

	public int GetAvailableSkillPoints()
	{
		return Singleton<GameDataManager>.Instance.GetAvailableSkillPoints();
	}

	public void IncreaseSkillPoints()
	{
		Singleton<GameDataManager>.Instance.SetAvailableSkillPoints(GetAvailableSkillPoints() + 1);
	}

	/// <summary>
	/// A new run: the levels go back to the defaults and unspent points are dropped.
	/// </summary>
	public void ResetPlayerUpgrades()
	{
		Singleton<GameDataManager>.Instance.ResetPlayerUpgrades();
		Singleton<GameDataManager>.Instance.SetAvailableSkillPoints(0);
	}

	/// <summary>
	/// The catalogue entry for that level of that type, or null if there is none.
	/// </summary>
	public UpgradeDescription GetUpgradeDescription(UpgradeType upgradeType, int level)
	{
		for (int i = 0; i < _upgrades.Count; i++)
		{
			if (_upgrades[i].UpgradeType == upgradeType && _upgrades[i].Level == level)
			{
				return _upgrades[i];
			}
		}
		return null;
	}

	/// <summary>
	/// The next level of each type that has one, in UpgradeType order.
	/// </summary>
	public List<UpgradeDescription> GetNextUpgrades()
	{
		List<UpgradeDescription> result = new List<UpgradeDescription>();
		foreach (UpgradeType upgradeType in Enum.GetValues(typeof(UpgradeType)))
		{
			UpgradeDescription next = GetUpgradeDescription(upgradeType, GetPlayerUpgradeLevel(upgradeType) + 1);
			if (next != null)
			{
				result.Add(next);
			}
		}
		return result;
	}

	/// <summary>
	/// Spends one skill point on the next level of the type and announces it with UpgradeCompleted.
	/// Returns false, changing nothing, when no point is left or the type has no next level.
	/// </summary>
	public bool BuyUpgrade(UpgradeType upgradeType)
	{
		UpgradeDescription upgrade = GetUpgradeDescription(upgradeType, GetPlayerUpgradeLevel(upgradeType) + 1);
		int skillPoints = GetAvailableSkillPoints();
		if (upgrade == null || skillPoints <= 0)
		{
			return false;
		}
		Singleton<GameDataManager>.Instance.SetUpgradeLevel(upgradeType, upgrade.Level);
		Singleton<GameDataManager>.Instance.SetAvailableSkillPoints(skillPoints - 1);
		Singleton<GlobalEventManager>.Instance.Dispatch<UpgradeDescription>("UpgradeCompleted", upgrade);
		return true;
	}

	/// <summary>
	/// The catalogue. Energy is counted in units of one arrow shot (ProjectileManager.ArrowEnergyCost);
	/// a character without EnergyCapacity holds 1 and refills at EnergySource.FillRatePerSecond.
	/// </summary>
	private void createUpgradeCatalogue()
	{
		add(new UpgradeDescription(), UpgradeType.BowUnlock, 1, "Bow");
		addFloat(UpgradeType.ArrowWidth, 1, "Wide Arrows", 1.5f);
		addFloat(UpgradeType.ArrowWidth, 2, "Wider Arrows", 2f);
		addFloat(UpgradeType.SeekingArrows, 1, "Seeking Arrows", 2f);
		addFloat(UpgradeType.SeekingArrows, 2, "Hunting Arrows", 4f);
		add(new AimTimeUpgrade { NewTimeScale = 0.5f, EnergyDrainPerSecond = 0.5f }, UpgradeType.AimTime, 1, "Aim Time");
		add(new AimTimeUpgrade { NewTimeScale = 0.25f, EnergyDrainPerSecond = 0.35f }, UpgradeType.AimTime, 2, "Deep Aim Time");
		add(new BlockSwordsUpgrade { BlockAreaScale = 1f }, UpgradeType.BlockSwords, 1, "Block Swords");
		add(new BlockSwordsUpgrade { BlockAreaScale = 1.5f }, UpgradeType.BlockSwords, 2, "Wide Block");
		add(new BlockProjectilesUpgrade { CoveredAngleFromCenter = 45f, DeflectAtNearestTarget = false }, UpgradeType.BlockArrows, 1, "Block Arrows");
		add(new BlockProjectilesUpgrade { CoveredAngleFromCenter = 60f, DeflectAtNearestTarget = true }, UpgradeType.BlockArrows, 2, "Return Arrows");
		add(new UnbalanceOpponentUpgrade { ContinueStrike = false, BlockReaction = BlockReaction.KnockAside, StrikeReaction = StrikeReaction.None, RecoveryMultiplier = 0.75f }, UpgradeType.UnbalanceOpponent, 1, "Knock Aside");
		add(new UnbalanceOpponentUpgrade { ContinueStrike = true, BlockReaction = BlockReaction.KnockAsideHard, StrikeReaction = StrikeReaction.KnockAway, RecoveryMultiplier = 0.5f }, UpgradeType.UnbalanceOpponent, 2, "Overpower");
		addFloat(UpgradeType.EnergyCapacity, 1, "Energy Capacity", 2f);
		addFloat(UpgradeType.EnergyCapacity, 2, "Energy Capacity II", 3f);
		addFloat(UpgradeType.EnergyCapacity, 3, "Energy Capacity III", 4f);
		addFloat(UpgradeType.EnergyRecharge, 1, "Energy Recharge", 1.5f);
		addFloat(UpgradeType.EnergyRecharge, 2, "Energy Recharge II", 2f);
		add(new JetpackUpgrade { MinEnergyToActivate = 0.5f, TravelVelocity = 6f, EnergyToDrain = 0.5f, EnergyDrainPerSecond = 1f, DisableGravity = true }, UpgradeType.Jetpack, 1, "Jetpack");
		add(new JetpackUpgrade { MinEnergyToActivate = 0.25f, TravelVelocity = 9f, EnergyToDrain = 0.5f, EnergyDrainPerSecond = 0.75f, DisableGravity = true }, UpgradeType.Jetpack, 2, "Fast Jetpack");
		addFloat(UpgradeType.Hammer, 1, "Hammer", 1f);
		addFloat(UpgradeType.Hammer, 2, "Big Hammer", 1.3f);
		addFloat(UpgradeType.Hammer, 3, "Huge Hammer", 1.6f);
		add(new UpgradeDescription(), UpgradeType.KickUnlock, 1, "Kick");
		addFloat(UpgradeType.KickPower, 1, "Kick Power", 1.5f);
		addFloat(UpgradeType.KickPower, 2, "Kick Power II", 2f);
		// GetUp and GoodForm: seconds spent down after a kick; speed of recovering balance.
		addFloat(UpgradeType.GetUp, 1, "Quick Get Up", 1.5f);
		addFloat(UpgradeType.GetUp, 2, "Quicker Get Up", 0.75f);
		addFloat(UpgradeType.GoodForm, 1, "Good Form", 1.5f);
		addFloat(UpgradeType.GoodForm, 2, "Perfect Form", 2f);
	}

	private void add(UpgradeDescription upgrade, UpgradeType upgradeType, int level, string upgradeName)
	{
		upgrade.UpgradeType = upgradeType;
		upgrade.Level = level;
		upgrade.UpgradeName = upgradeName;
		_upgrades.Add(upgrade);
	}

	private void addFloat(UpgradeType upgradeType, int level, string upgradeName, float value)
	{
		add(new SingleValueFloatUpgrade { Value = value }, upgradeType, level, upgradeName);
	}
}
