/*
 * Keeps story progress in a MetagameData record stored through DataRepository under the key
 * "MetagameData", and saves after every change. Initialize loads that record, or creates and saves
 * a new one at P0_None, and must run before other members because they all read _data. Progress
 * checks compare enum values numerically, so they rely on MetagameProgress members being declared
 * in story order.
 */
using System.Collections.Generic;

public class MetagameProgressManager : Singleton<MetagameProgressManager>
{
	/// <summary>
	/// CurrentProgress can move backwards through the reset methods, but HighestProgressReached is
	/// only ever raised, by SetProgress or by migration.
	/// </summary>
	public class MetagameData
	{
		public MetagameProgress CurrentProgress;

		public MetagameProgress HighestProgressReached;

		public int NumHumansEscaped;

		public bool HasBeatenFirstLevelOnce;

		public EscapedHumanData FirstEscapedHumansData;

		public EscapedHumanData SecondEscapedHumansData;
	}

	private MetagameData _data;

	public void Initialize()
	{
		if (!Singleton<DataRepository>.Instance.TryLoad<MetagameData>("MetagameData", out _data))
		{
			_data = new MetagameData();
			_data.CurrentProgress = MetagameProgress.P0_None;
			_data.HighestProgressReached = MetagameProgress.P0_None;
			_data.NumHumansEscaped = 0;
			saveData();
		}
		Singleton<GlobalEventManager>.Instance.AddEventListenerOnce("LevelDefeated", onLevelDefeated);
	}

	public void MigrateMetagameProgressFromOldVersions()
	{
		// Raises the highest mark to the current one when it lags behind; this change is saved
		// only if a later branch runs SetProgress or saveData.
		if (_data.CurrentProgress > _data.HighestProgressReached)
		{
			_data.HighestProgressReached = _data.CurrentProgress;
		}
		// A save that has escaped humans but progress below P2_FirstHumanEscaped is moved to that
		// stage with the count zeroed, and the game data is reset to the start.
		if (_data.NumHumansEscaped > 0 && !HasReached(MetagameProgress.P2_FirstHumanEscaped))
		{
			_data.NumHumansEscaped = 0;
			SetProgress(MetagameProgress.P2_FirstHumanEscaped);
			Singleton<GameFlowManager>.Instance.ResetGameDataToStart();
		}
		// A save at P2 or beyond with no first escaped human gets a random one with no upgrades.
		if (HasReached(MetagameProgress.P2_FirstHumanEscaped) && _data.FirstEscapedHumansData == null)
		{
			EscapedHumanData escapedHumanData = new EscapedHumanData();
			escapedHumanData.HumanFacts = Singleton<HumanFactsManager>.Instance.GetRandomFactSet();
			escapedHumanData.Upgrades = new Dictionary<UpgradeType, int>();
			_data.FirstEscapedHumansData = escapedHumanData;
			saveData();
		}
	}

	private void saveData()
	{
		Singleton<DataRepository>.Instance.Save(_data, "MetagameData");
	}

	private void onLevelDefeated()
	{
		_data.HasBeatenFirstLevelOnce = true;
		saveData();
	}

	public void SetProgress(MetagameProgress progress)
	{
		_data.CurrentProgress = progress;
		if (progress > _data.HighestProgressReached)
		{
			_data.HighestProgressReached = progress;
		}
		saveData();
	}

	public void SaveFirstEscapedHumanData()
	{
		EscapedHumanData escapedHumanData = new EscapedHumanData();
		// The facts are copied and the upgrade dictionary is duplicated, so later changes to the
		// current human or their upgrades leave the stored record as it was.
		escapedHumanData.HumanFacts = Singleton<HumanFactsManager>.Instance.GetCurrentHumanFacts().Copy();
		escapedHumanData.Upgrades = new Dictionary<UpgradeType, int>(Singleton<UpgradeManager>.Instance.GetPlayerUpgradeDictionary());
		_data.FirstEscapedHumansData = escapedHumanData;
		saveData();
	}

	public EscapedHumanData GetFirstEscapedHumanData()
	{
		return _data.FirstEscapedHumansData;
	}

	public void SaveSecondEscapedHumanData()
	{
		EscapedHumanData escapedHumanData = new EscapedHumanData();
		escapedHumanData.HumanFacts = Singleton<HumanFactsManager>.Instance.GetCurrentHumanFacts().Copy();
		escapedHumanData.Upgrades = new Dictionary<UpgradeType, int>(Singleton<UpgradeManager>.Instance.GetPlayerUpgradeDictionary());
		_data.SecondEscapedHumansData = escapedHumanData;
		saveData();
	}

	public void ResetProgress()
	{
		SetProgress(MetagameProgress.P0_None);
		Singleton<GlobalEventManager>.Instance.Dispatch("MetagameDataReset");
	}

	public MetagameProgress GetProgress()
	{
		return _data.CurrentProgress;
	}

	public bool ProgressEquals(MetagameProgress progress)
	{
		return _data.CurrentProgress == progress;
	}

	public bool HasReached(MetagameProgress progress)
	{
		// Uses CurrentProgress, so after ResetToChapter1 this fails even for stages that
		// HighestProgressReached still records.
		return _data.CurrentProgress >= progress;
	}

	public bool HighestProgressReached(MetagameProgress progress)
	{
		return _data.HighestProgressReached >= progress;
	}

	public bool HasBeatenFirstLevelOnce()
	{
		return _data.HasBeatenFirstLevelOnce;
	}

	public string GetLevelIntroOverrideForCurrentLevel()
	{
		LevelDescription currentLevelDescription = Singleton<LevelManager>.Instance.GetCurrentLevelDescription();
		// Returns the emperor intro only while the current level triggers P1_EmperorArrived and
		// that stage has not been reached yet; otherwise it returns null.
		if (currentLevelDescription.ProgressTrigger == MetagameProgress.P1_EmperorArrived && !HasReached(MetagameProgress.P1_EmperorArrived))
		{
			return "EmperorArrivesLevelIntro";
		}
		return null;
	}

	public void ResetToChapter1()
	{
		// Unlike SetProgress, both chapter resets leave HighestProgressReached untouched and
		// dispatch no event.
		_data.CurrentProgress = MetagameProgress.P0_None;
		saveData();
	}

	public void ResetToChapter2()
	{
		_data.CurrentProgress = MetagameProgress.P2_FirstHumanEscaped;
		saveData();
	}
}
