using System.Collections.Generic;

/// <summary>
/// One mode's saved run: clones, skill points, upgrades, the current human and the levels beaten.
/// The dirty flag is not saved.
/// </summary>
public class GameData
{
	public int NumClones;
	public int NumTwitchClones;
	public int NumLevelsWon;
	public int AvailableSkillPoints;
	public int NumHumansInStorage;
	public Dictionary<UpgradeType, int> PlayerUpgrades;
	public HumanFactSet HumanFacts;
	public List<string> LevelIDsBeatenThisPlaythrough;
	public List<string> LevelPrefabsBeatenThisPlaythrough;
	// The misspelling is the saved field name.
	public string CurentLevelID;

	private bool _isDirty;

	public void SetDirty(bool isDirty)
	{
		_isDirty = isDirty;
	}

	public bool IsDirty()
	{
		return _isDirty;
	}

	/// <summary>
	/// A save written before a field existed loads it as null (or an upgrade type as absent): such
	/// fields get the values a new record starts with, and the record is marked for saving.
	/// </summary>
	public void RepairAnyMissingFields()
	{
		Dictionary<UpgradeType, int> defaultUpgrades = Singleton<UpgradeManager>.Instance.CreateDefaultPlayerUpgrades();
		if (PlayerUpgrades == null)
		{
			PlayerUpgrades = defaultUpgrades;
			_isDirty = true;
		}
		foreach (KeyValuePair<UpgradeType, int> pair in defaultUpgrades)
		{
			if (!PlayerUpgrades.ContainsKey(pair.Key))
			{
				PlayerUpgrades[pair.Key] = pair.Value;
				_isDirty = true;
			}
		}
		if (HumanFacts == null)
		{
			HumanFacts = Singleton<HumanFactsManager>.Instance.GetRandomFactSet();
			_isDirty = true;
		}
		if (LevelIDsBeatenThisPlaythrough == null)
		{
			LevelIDsBeatenThisPlaythrough = new List<string>();
			_isDirty = true;
		}
		if (LevelPrefabsBeatenThisPlaythrough == null)
		{
			LevelPrefabsBeatenThisPlaythrough = new List<string>();
			_isDirty = true;
		}
	}
}
