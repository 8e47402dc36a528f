/*
 * Keeps one save record for each of the story, endless and twitch modes, plus separate endless and
 * twitch high-score lists, all read and written through DataRepository. Initialize loads or
 * creates every record, and it must run before any accessor is used. Every accessor goes through
 * getCurrentGameData, which picks a record from the mode GameFlowManager reports. Mutators only
 * set the record's dirty flag, and Update then writes each dirty record once per frame. High-score
 * lists have no dirty flag, so every change to them is saved at once with an explicit Save call.
 */
using System.Collections.Generic;

public class GameDataManager : Singleton<GameDataManager> {

	// Game Data
	private GameData _storyModeData;
	private GameData _endlessModeData;
	private GameData _twitchModeData;

	// High Score List
	private List<HighScoreData> _endlessHighScores;
	/// <summary>
	/// Loaded in Initialize and replaced only when their count or order changes, which is then
	/// followed by an immediate save.
	/// </summary>
	private List<HighScoreData> _twitchHighScores;

	/// <summary>
	/// Each mode record is loaded and repaired in place, or created fresh when no stored copy
	/// exists. A fresh record is dirty, so the first Update writes it. A missing high-score list is
	/// created empty and saved right away.
	/// </summary>
	public void Initialize() {

		// Game Data
		if(Singleton<DataRepository>.Instance.TryLoad("StoryModeData", out _storyModeData)) {
			_storyModeData.RepairAnyMissingFields();
		} else {
			_storyModeData = createNewGameData();
		}

		if(Singleton<DataRepository>.Instance.TryLoad("EndlessModeData", out _endlessModeData)) {
			_endlessModeData.RepairAnyMissingFields();
		} else {
			_endlessModeData = createNewGameData();
		}

		if(Singleton<DataRepository>.Instance.TryLoad("TwitchModeData", out _twitchModeData)) {
			_twitchModeData.RepairAnyMissingFields();
		} else {
			_twitchModeData = createNewGameData();
		}

		// High Score List
		if(!Singleton<DataRepository>.Instance.TryLoad("EndlessHighScores", out _endlessHighScores)) {
			// Saved at once because Update never writes high-score lists.
			_endlessHighScores = new List<HighScoreData>();
			Singleton<DataRepository>.Instance.Save(_endlessHighScores, "EndlessHighScores");
		}

		if(!Singleton<DataRepository>.Instance.TryLoad("TwitchHighScores", out _twitchHighScores)) {
			_twitchHighScores = new List<HighScoreData>();
			Singleton<DataRepository>.Instance.Save(_twitchHighScores, "TwitchHighScores");
		}

	}

	/// <summary>
	/// Counters, skill points and level lists start empty or at zero. NumTwitchClones,
	/// NumHumansInStorage and CurentLevelID keep whatever GameData's constructor gives them.
	/// </summary>
	private GameData createNewGameData() {
	
		GameData gameData = new GameData();

		gameData.NumClones = 0;
		gameData.NumLevelsWon = 0;

		gameData.AvailableSkillPoints = 0;
		// Relies on UpgradeManager and HumanFactsManager being usable here. GameFlowManager.Start
		// initializes HumanFactsManager before this manager.
		gameData.PlayerUpgrades = Singleton<UpgradeManager>.Instance.CreateDefaultPlayerUpgrades();
		gameData.HumanFacts = Singleton<HumanFactsManager>.Instance.GetRandomFactSet();

		gameData.LevelIDsBeatenThisPlaythrough = new List<string>();
		gameData.LevelPrefabsBeatenThisPlaythrough = new List<string>();
		// Dirty, so the next Update stores the new record under its mode's key.
		gameData.SetDirty(true);

		return gameData;

	}

	/// <summary>
	/// Batches writes: several mutations in one frame lead to one Save per record. The null checks
	/// cover frames that run before Initialize.
	/// </summary>
	void Update() {
	
		// Save Storage
		if(_storyModeData != null && _storyModeData.IsDirty()) {
			Singleton<DataRepository>.Instance.Save(_storyModeData, "StoryModeData");
			// Cleared only after the save, so a change made after this point is written on a later
			// frame.
			_storyModeData.SetDirty(false);
		}

		if(_endlessModeData != null && _endlessModeData.IsDirty()) {
			Singleton<DataRepository>.Instance.Save(_endlessModeData, "EndlessModeData");
			_endlessModeData.SetDirty(false);
		}

		if(_twitchModeData != null && _twitchModeData.IsDirty()) {
			Singleton<DataRepository>.Instance.Save(_twitchModeData, "TwitchModeData");
			_twitchModeData.SetDirty(false);
		}

	}

	/// <summary>
	/// In mode None (GameFlowManager's value until a Start*Game call) this logs and returns null.
	/// Callers dereference the result without a check, so every accessor below needs a mode to be
	/// set first.
	/// </summary>
	private GameData getCurrentGameData() {
	
		if(Singleton<GameFlowManager>.Instance.GetCurrentGameMode() == GameMode.Story) {
			return _storyModeData;
		} else if(Singleton<GameFlowManager>.Instance.GetCurrentGameMode() == GameMode.Endless ) {
			return _endlessModeData;
		} else if(Singleton<GameFlowManager>.Instance.GetCurrentGameMode() == GameMode.Twitch) {
			return _twitchModeData;
		}

		UnityEngine.Debug.LogError("getCurrentGameData - Game Mode not set!");

		return null;
		
	}

	private void setDirty() {
		getCurrentGameData().SetDirty(true);
	}

	public void SetNumClones(int numClones) {
		getCurrentGameData().NumClones = numClones;		
		setDirty();
	}

	/// <summary>
	/// Adds to the stored value, so a negative argument lowers it.
	/// </summary>
	public void IncreaseNumClones(int numToAdd) {
		getCurrentGameData().NumClones += numToAdd;
		setDirty();
	}

	public int GetNumClones() {
		return getCurrentGameData().NumClones;
	}

	public void SetTwitchNumClones(int numTwitchClones) {
		getCurrentGameData().NumTwitchClones = numTwitchClones;
		setDirty();
	}

	public void IncreaseNumTwitchClones(int numToAdd) {
		getCurrentGameData().NumTwitchClones += numToAdd;
		setDirty();
	}

	public int GetNumberOfClonesSpawnedByTwitchAudience() {
		return getCurrentGameData().NumTwitchClones;
	}

	/// <summary>
	/// Appends to two parallel lists, so index i in both refers to the same win. Duplicates are
	/// kept on purpose for the counting methods. The ID comes from the stored CurentLevelID, but
	/// the prefab name comes from LevelManager's current level, so the two must describe the same
	/// level when this is called.
	/// </summary>
	public void MarkCurrentLevelAsWon() {
	
		GameData gameData = getCurrentGameData();
	
		gameData.LevelIDsBeatenThisPlaythrough.Add(gameData.CurentLevelID);
		gameData.LevelPrefabsBeatenThisPlaythrough.Add(Singleton<LevelManager>.Instance.GetCurrentLevelDescription().PrefabName);
		setDirty();
		
	}
	
	public void ClearLevelsWon() {
		// Replaces the lists instead of clearing them, so any list a caller got earlier keeps its
		// old contents.
		getCurrentGameData().LevelIDsBeatenThisPlaythrough = new List<string>();
		getCurrentGameData().LevelPrefabsBeatenThisPlaythrough = new List<string>();
		setDirty();
	}

	/// <summary>
	/// Checks only the beaten list, so a level that was entered but never won returns false.
	/// </summary>
	public bool HasPlayedLevel(string levelID) {
		return getCurrentGameData().LevelIDsBeatenThisPlaythrough.Contains(levelID);
	}

	public void SetCurrentLevelID(string levelID) {
		getCurrentGameData().CurentLevelID = levelID;
		setDirty();
	}

	public string GetCurrentLevelID() {
		return getCurrentGameData().CurentLevelID;
	}

	/// <summary>
	/// Counts repeats. Winning A, then B, then A again gives 3.
	/// </summary>
	public int GetNumberOfLevelsWon() {
		return getCurrentGameData().LevelIDsBeatenThisPlaythrough.Count;
	}
	
	/// <summary>
	/// Linear count over the parallel prefab list. With [X, Y, X] and "X" it returns 2.
	/// </summary>
	public int GetNumTimesPlayedLevelPrefab(string prefabName) {
	
		List<string> levelPrefabNamesBeaten = getCurrentGameData().LevelPrefabsBeatenThisPlaythrough;

		int result = 0;
		for(int i = 0; i < levelPrefabNamesBeaten.Count; ++i) {
			if(levelPrefabNamesBeaten[i] == prefabName) {
				++result;
			}
		}
	
		return result;
	}
	
	public int GetNumTimesPlayedLevel(string levelID) {
	
		int result = 0;
	
		List<string> levelIDsBeaten = getCurrentGameData().LevelIDsBeatenThisPlaythrough;
		
		for(int i = 0; i < levelIDsBeaten.Count; ++i) {
			if(levelIDsBeaten[i] == levelID) {
				++result;
			}
		}
	
		return result;
	}
	
	public void ResetPlayerUpgrades() {
		getCurrentGameData().PlayerUpgrades = Singleton<UpgradeManager>.Instance.CreateDefaultPlayerUpgrades();
		setDirty();
	}
	
	public void SetAvailableSkillPoints(int value) {
		getCurrentGameData().AvailableSkillPoints = value;
		setDirty();
		
		// Dispatched after the value is stored, so listeners read the new total.
		Singleton<GlobalEventManager>.Instance.Dispatch("AvailableSkillPointsChanged");
	}
	
	public int GetAvailableSkillPoints() {
		return getCurrentGameData().AvailableSkillPoints;
	}
	
	/// <summary>
	/// Returns the record's own dictionary, so changes made through it do not set the dirty flag.
	/// </summary>
	public Dictionary<UpgradeType, int> GetPlayerUpgradeDictionary() {
		return getCurrentGameData().PlayerUpgrades;
	}
	
	public void SetUpgradeLevel(UpgradeType upgradeType, int level) {
		
		// The indexer adds the key if it is absent and otherwise overwrites it.
		getCurrentGameData().PlayerUpgrades[upgradeType] = level;
		setDirty();
		
	}

	public void SetHumanFacts(HumanFactSet humanFacts) {
		getCurrentGameData().HumanFacts = humanFacts;
		setDirty();
		Singleton<GlobalEventManager>.Instance.Dispatch("HumanFactsGenerated");
	}

	public HumanFactSet GetHumanFacts() {
		return getCurrentGameData().HumanFacts;
	}

	/// <summary>
	/// LevelReached is wins plus one, the level the run ended on. Two wins before dying gives 3.
	/// The list is re-sorted and saved immediately. In Story mode nothing is stored, but the built
	/// entry is still returned.
	/// </summary>
	public HighScoreData SaveCurrentEndlessOrTwitchDataAsHighScore() {
	
		HighScoreData currentHighScoreData = new HighScoreData();
		currentHighScoreData.HumanFacts = getCurrentGameData().HumanFacts.Copy();
		currentHighScoreData.LevelReached = GetNumberOfLevelsWon() + 1;

		if(Singleton<GameFlowManager>.Instance.GetCurrentGameMode() == GameMode.Endless) {
			_endlessHighScores.Add(currentHighScoreData);
			_endlessHighScores.Sort(HighScoreData.CompareByHighScoreDesc);
			Singleton<DataRepository>.Instance.Save(_endlessHighScores, "EndlessHighScores");
		} else if(Singleton<GameFlowManager>.Instance.GetCurrentGameMode() == GameMode.Twitch) {
			_twitchHighScores.Add(currentHighScoreData);
			_twitchHighScores.Sort(HighScoreData.CompareByHighScoreDesc);
			Singleton<DataRepository>.Instance.Save(_twitchHighScores, "TwitchHighScores");
		}

		return currentHighScoreData;

	}

	/// <summary>
	/// Rewrites the current mode's list unchanged. It writes nothing for Story or None.
	/// </summary>
	public void SaveHighScoreDataWithoutModifyingIt() {
		if(Singleton<GameFlowManager>.Instance.GetCurrentGameMode() == GameMode.Endless) {
			Singleton<DataRepository>.Instance.Save(_endlessHighScores, "EndlessHighScores");
		} else if(Singleton<GameFlowManager>.Instance.GetCurrentGameMode() == GameMode.Twitch) {
			Singleton<DataRepository>.Instance.Save(_twitchHighScores, "TwitchHighScores");
		}
	}
	
	/// <summary>
	/// Returns the live list. Outside Endless and Twitch it logs an error and returns null.
	/// </summary>
	public List<HighScoreData> GetHighScores() {

		if(Singleton<GameFlowManager>.Instance.GetCurrentGameMode() == GameMode.Endless) {
			return _endlessHighScores;
		} else if(Singleton<GameFlowManager>.Instance.GetCurrentGameMode() == GameMode.Twitch) {
			return _twitchHighScores;
		}

		UnityEngine.Debug.LogError("Unsupported game mode!");

		return null;
	}

	public int GetNumHumansInStorage() {
		return getCurrentGameData().NumHumansInStorage;
	}

	public void IncreaseNumHumansInStorage(int numHumansToHarvest) {
		getCurrentGameData().NumHumansInStorage += numHumansToHarvest;
		setDirty();
	}

	public void ResetHumansInStorage() {
		getCurrentGameData().NumHumansInStorage = 0;
		setDirty();
	}

}
