/*
 * Loads story and endless level lists from two tab-separated text resources in Awake, then decides
 * which level comes next and spawns it. GameFlowManager's mode selects the list: Story walks the
 * story list in order, while Endless and Twitch pick a random least-played level from the tier
 * EndlessModeManager returns for the current win count. The chosen ID is kept in GameDataManager.
 * SpawnCurrentLevel instantiates that level's prefab under LevelSpecificWorldRoot, fills its spawn
 * points and dispatches LevelSpawned, and CleanUpLevel later empties that root.
 * _lastSpawnedLevelID records what was actually spawned, which differs from the current ID once
 * PickNextLevel has moved on.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class LevelManager : Singleton<LevelManager>
{
	public string PathUnderAssets;

	public string EndlessPathUnderAssets;

	private List<LevelDescription> _storyModeLevels;

	private List<LevelDescription> _endlessLevels;

	private Transform _currentLevelTransform;

	private string _lastSpawnedLevelID;

	public override void Awake()
	{
		base.Awake();
		parseLevelSpreadSheets();
	}

	public bool HasPassedFirstLevel()
	{
		return Singleton<GameDataManager>.Instance.GetNumberOfLevelsWon() > 0;
	}

	public int GetNumberOfLevelsWon()
	{
		return Singleton<GameDataManager>.Instance.GetNumberOfLevelsWon();
	}

	public string GetLastSpawnedLevelID()
	{
		return _lastSpawnedLevelID;
	}

	private List<LevelDescription> getLevelDescriptions()
	{
		if (Singleton<GameFlowManager>.Instance.GetCurrentGameMode() == GameMode.Story)
		{
			return _storyModeLevels;
		}
		if (Singleton<GameFlowManager>.Instance.GetCurrentGameMode() == GameMode.Endless || Singleton<GameFlowManager>.Instance.GetCurrentGameMode() == GameMode.Twitch)
		{
			return _endlessLevels;
		}
		// Any other mode throws, so every lookup that goes through this list needs Story, Endless
		// or Twitch.
		throw new NotImplementedException("getLevelDescriptions does not support game mode " + Singleton<GameFlowManager>.Instance.GetCurrentGameMode());
	}

	public LevelDescription GetCurrentLevelDescription()
	{
		return getLevelWithID(Singleton<GameDataManager>.Instance.GetCurrentLevelID());
	}

	public LevelDescription GetLastSpawnedLevelDescription()
	{
		return getLevelWithID(_lastSpawnedLevelID);
	}

	public void ResetCurrentLevelToStart()
	{
		Singleton<GameDataManager>.Instance.ClearLevelsWon();
		// The ID is cleared first so that, if PickNextLevel finds no level for the tier, it stays
		// null instead of keeping the old level.
		Singleton<GameDataManager>.Instance.SetCurrentLevelID(null);
		if (Singleton<GameFlowManager>.Instance.GetCurrentGameMode() == GameMode.Story)
		{
			Singleton<GameDataManager>.Instance.SetCurrentLevelID(getStoryStartLevelForHighestMetaGameProgress().LevelID);
		}
		else
		{
			PickNextLevel();
		}
	}

	/// <summary>
	/// Picks the row whose FirstLevelIfProgressReached is the highest stage already reached. For
	/// example, with rows marked P1 and P2 and progress at P2, it returns the P2 row. Rows marked
	/// zero are ignored, an equal mark keeps the earlier row, and if nothing matches the first
	/// level is used.
	/// </summary>
	private LevelDescription getStoryStartLevelForHighestMetaGameProgress()
	{
		List<LevelDescription> levelDescriptions = getLevelDescriptions();
		LevelDescription result = null;
		int highestProgress = -1;
		for (int i = 0; i < levelDescriptions.Count; i++)
		{
			if (levelDescriptions[i].FirstLevelIfProgressReached != 0 && Singleton<MetagameProgressManager>.Instance.HasReached(levelDescriptions[i].FirstLevelIfProgressReached))
			{
				int progress = (int)levelDescriptions[i].FirstLevelIfProgressReached;
				if (progress > highestProgress)
				{
					highestProgress = progress;
					result = levelDescriptions[i];
				}
			}
		}
		if (result != null)
		{
			return result;
		}
		return levelDescriptions[0];
	}

	public void MarkCurrentLevelAsWon()
	{
		Singleton<GameDataManager>.Instance.MarkCurrentLevelAsWon();
	}

	public void PickNextLevel()
	{
		string nextLevelID = null;
		if (Singleton<GameFlowManager>.Instance.GetCurrentGameMode() == GameMode.Story)
		{
			nextLevelID = getLevelIDAfterCurrentLevel();
		}
		else if (Singleton<GameFlowManager>.Instance.GetCurrentGameMode() == GameMode.Endless || Singleton<GameFlowManager>.Instance.GetCurrentGameMode() == GameMode.Twitch)
		{
			DifficultyTier nextLevelDifficultyTier = Singleton<EndlessModeManager>.Instance.GetNextLevelDifficultyTier(GetNumberOfLevelsWon());
			nextLevelID = getRandomLeastPlayedLevelIDInTier(nextLevelDifficultyTier);
		}
		// A null result, from the end of the story list or an empty tier, leaves the current level
		// ID unchanged.
		if (nextLevelID != null)
		{
			Singleton<GameDataManager>.Instance.SetCurrentLevelID(nextLevelID);
		}
	}

	/// <summary>
	/// Returns the first row's ID when no level is set, the next row's ID otherwise, and null for
	/// the last row or an unknown ID.
	/// </summary>
	private string getLevelIDAfterCurrentLevel()
	{
		string currentLevelID = Singleton<GameDataManager>.Instance.GetCurrentLevelID();
		if (currentLevelID == null)
		{
			return getLevelDescriptions()[0].LevelID;
		}
		LevelDescription levelWithID = getLevelWithID(currentLevelID);
		if (levelWithID != null)
		{
			List<LevelDescription> levelDescriptions = getLevelDescriptions();
			int currentIndex = levelDescriptions.IndexOf(levelWithID);
			if (currentIndex + 1 < levelDescriptions.Count)
			{
				return levelDescriptions[currentIndex + 1].LevelID;
			}
		}
		return null;
	}

	private string getRandomLeastPlayedLevelIDInTier(DifficultyTier difficultyTier)
	{
		List<LevelDescription> levelDescriptions = getLevelDescriptions();
		List<LevelDescription> leastPlayedLevels = new List<LevelDescription>();
		int lowestPlayScore = -1;
		for (int i = 0; i < levelDescriptions.Count; i++)
		{
			if (levelDescriptions[i].DifficultyTier == difficultyTier)
			{
				// A level's own plays count 100 times as much as its prefab's plays. For example,
				// 1 own play and 2 prefab plays score 102, while 0 own plays and 7 prefab plays
				// score 7 and win, so prefab plays only separate levels with equal own plays while
				// they stay below 100.
				int playScore = Singleton<GameDataManager>.Instance.GetNumTimesPlayedLevel(levelDescriptions[i].LevelID) * 100 + Singleton<GameDataManager>.Instance.GetNumTimesPlayedLevelPrefab(levelDescriptions[i].PrefabName);
				// -1 means no level in the tier has been scored yet; a lower score restarts the
				// candidate list and an equal score joins it.
				if (lowestPlayScore == -1 || playScore < lowestPlayScore)
				{
					lowestPlayScore = playScore;
					leastPlayedLevels.Clear();
					leastPlayedLevels.Add(levelDescriptions[i]);
				}
				else if (playScore == lowestPlayScore)
				{
					leastPlayedLevels.Add(levelDescriptions[i]);
				}
			}
		}
		if (leastPlayedLevels.Count > 0)
		{
			return leastPlayedLevels[UnityEngine.Random.Range(0, leastPlayedLevels.Count)].LevelID;
		}
		// An empty tier logs an error and returns null, which PickNextLevel treats as no change.
		Debug.LogError("Not enough levels set up for Difficulty Tier: " + difficultyTier);
		return null;
	}

	public bool ShouldReturnToElevatorAfterVictory()
	{
		// Victory returns to the elevator unless the last spawned level carries GarbageEscape or
		// GarbageBotEscape.
		return !LastSpawnedLevelHasTag(global::LevelTags.GarbageEscape) && !LastSpawnedLevelHasTag(global::LevelTags.GarbageBotEscape);
	}

	public bool LastSpawnedLevelHasTag(LevelTags tag)
	{
		// Checks the level that was actually spawned, not the current ID, which PickNextLevel may
		// already have advanced.
		LevelDescription lastSpawnedLevelDescription = GetLastSpawnedLevelDescription();
		if (lastSpawnedLevelDescription != null)
		{
			for (int i = 0; i < lastSpawnedLevelDescription.LevelTags.Count; i++)
			{
				if (lastSpawnedLevelDescription.LevelTags[i] == tag)
				{
					return true;
				}
			}
		}
		return false;
	}

	public void SpawnCurrentLevel()
	{
		LevelDescription currentLevelDescription = GetCurrentLevelDescription();
		// A missing or unknown current ID makes PickNextLevel run before spawning; the description
		// read below needs that pick to have produced a valid level.
		if (string.IsNullOrEmpty(Singleton<GameDataManager>.Instance.GetCurrentLevelID()) || currentLevelDescription == null)
		{
			PickNextLevel();
		}
		currentLevelDescription = GetCurrentLevelDescription();
		_lastSpawnedLevelID = currentLevelDescription.LevelID;
		// The prefab is loaded from Resources under Prefabs/Levels by its PrefabName column.
		Transform levelPrefab = Resources.Load<Transform>("Prefabs/Levels/" + currentLevelDescription.PrefabName);
		_currentLevelTransform = UnityEngine.Object.Instantiate(levelPrefab);
		// Passing false keeps the prefab's local position, rotation and scale under the root.
		_currentLevelTransform.SetParent(Singleton<LevelSpecificWorldRoot>.Instance.transform, false);
		// FindObjectsOfType returns only active objects and searches the whole scene, not just the
		// new level.
		SpawnPoint[] spawnPoints = UnityEngine.Object.FindObjectsOfType<SpawnPoint>();
		Singleton<CharacterTracker>.Instance.ResetEnemySpawnedCount();
		for (int i = 0; i < currentLevelDescription.EnemyCounts.Count; i++)
		{
			EnemyCount enemyCount = currentLevelDescription.EnemyCounts[i];
			List<SpawnPoint> activeSpawnPointsOfType = getActiveSpawnPointsOfType(spawnPoints, enemyCount.EnemyType);
			// Each enemy takes a random candidate point, which is removed from the list and
			// deactivated so that later entries of the same type skip it. When candidates run out,
			// the rest of that count is dropped, so Count 5 with 3 points spawns 3.
			for (int j = 0; j < enemyCount.Count && activeSpawnPointsOfType.Count > 0; j++)
			{
				int index = UnityEngine.Random.Range(0, activeSpawnPointsOfType.Count);
				SpawnPoint spawnPoint = activeSpawnPointsOfType[index];
				activeSpawnPointsOfType.RemoveAt(index);
				spawnPoint.gameObject.SetActive(false);
				Transform enemy = Singleton<EnemyFactory>.Instance.SpawnEnemy(enemyCount.EnemyType, spawnPoint.transform.position, Singleton<ArenaLiftManager>.Instance.Lift.transform.position);
				Singleton<AIManager>.Instance.OnEnemySpawnedFromSpawnPoint(enemy, spawnPoint);
			}
		}
		for (int k = 0; k < spawnPoints.Length; k++)
		{
			spawnPoints[k].gameObject.SetActive(false);
		}
		Singleton<GlobalEventManager>.Instance.Dispatch("LevelSpawned");
		// Zero means no trigger, so only rows with a progress cell dispatch the extra event that
		// carries it.
		if (currentLevelDescription.ProgressTrigger != 0)
		{
			Singleton<GlobalEventManager>.Instance.Dispatch("LevelSpawnedWithProgressTrigger", currentLevelDescription.ProgressTrigger);
		}
	}

	/// <summary>
	/// Searches for active points of the exact type first. Only when none exist does it map the
	/// variant to a base type and search again, so Hammer2 or Sprinter1 fall back to Swordsman1
	/// points, Bowman3 to Bowman1 and Spidertron6000 to SummonWalker. The inner call passes false
	/// so that it cannot map a second time.
	/// </summary>
	private List<SpawnPoint> getActiveSpawnPointsOfType(SpawnPoint[] allSpawnPoints, EnemyType enemyType, bool tryMapEnemyTypesToBaseType = true)
	{
		if (tryMapEnemyTypesToBaseType)
		{
			List<SpawnPoint> activeSpawnPointsOfType = getActiveSpawnPointsOfType(allSpawnPoints, enemyType, false);
			if (activeSpawnPointsOfType.Count > 0)
			{
				return activeSpawnPointsOfType;
			}
			if (enemyType == EnemyType.Hammer1 || enemyType == EnemyType.Hammer2 || enemyType == EnemyType.Hammer3)
			{
				enemyType = EnemyType.Swordsman1;
			}
			if (enemyType == EnemyType.Swordsman2 || enemyType == EnemyType.Swordsman3 || enemyType == EnemyType.Sprinter1 || enemyType == EnemyType.Sprinter2)
			{
				enemyType = EnemyType.Swordsman1;
			}
			if (enemyType == EnemyType.Bowman2 || enemyType == EnemyType.Bowman3 || enemyType == EnemyType.SprinterBowman || enemyType == EnemyType.Bowman2_Stationary)
			{
				enemyType = EnemyType.Bowman1;
			}
			if (enemyType == EnemyType.Spidertron5000 || enemyType == EnemyType.Spidertron6000)
			{
				enemyType = EnemyType.SummonWalker;
			}
		}
		List<SpawnPoint> spawnPoints = new List<SpawnPoint>();
		for (int i = 0; i < allSpawnPoints.Length; i++)
		{
			if (allSpawnPoints[i].EnemyType == enemyType && allSpawnPoints[i].gameObject.activeSelf)
			{
				spawnPoints.Add(allSpawnPoints[i]);
			}
		}
		return spawnPoints;
	}

	public void CleanUpLevel()
	{
		Transform levelRoot = Singleton<LevelSpecificWorldRoot>.Instance.transform;
		for (int i = 0; i < levelRoot.childCount; i++)
		{
			GameObject child = levelRoot.GetChild(i).gameObject;
			PooledPrefabReference pooledPrefabReference = child.GetComponent<PooledPrefabReference>();
			// Children created from a pool are handed back to their owning pool instead of being
			// destroyed.
			if (pooledPrefabReference != null)
			{
				pooledPrefabReference.OwnerPool.DestroyObject(child, true);
			}
			else
			{
				UnityEngine.Object.Destroy(child);
			}
		}
	}

	private LevelDescription getLevelWithID(string levelID)
	{
		List<LevelDescription> levelDescriptions = getLevelDescriptions();
		for (int i = 0; i < levelDescriptions.Count; i++)
		{
			if (levelDescriptions[i].LevelID == levelID)
			{
				return levelDescriptions[i];
			}
		}
		return null;
	}

	private void parseLevelSpreadSheets()
	{
		_storyModeLevels = parseLevelSpreadSheet(PathUnderAssets);
		_endlessLevels = parseLevelSpreadSheet(EndlessPathUnderAssets);
	}

	/// <summary>
	/// A row with an ID in column 0 starts a new level. Rows that follow with an empty ID cell add
	/// to that level: each adds at most one enemy entry, and any filled tier, prefab or trigger
	/// cell overwrites the earlier value. Row 0 is a header, blank rows are skipped, and rows
	/// before the first ID are ignored.
	/// </summary>
	private List<LevelDescription> parseLevelSpreadSheet(string levelResourceName)
	{
		string spreadSheetText = (Resources.Load(levelResourceName) as TextAsset).text;
		string[] rows = spreadSheetText.Split(Environment.NewLine.ToCharArray());
		List<LevelDescription> levelDescriptions = new List<LevelDescription>();
		LevelDescription levelDescription = null;
		for (int i = 1; i < rows.Length; i++)
		{
			if (rows[i].Trim().Length == 0)
			{
				continue;
			}
			// Columns 0 to 6 must exist on every non-blank row, or the indexing below throws; only
			// column 7 is checked for length.
			string[] columns = rows[i].Split("\t".ToCharArray());
			if (!string.IsNullOrEmpty(columns[0].Trim()))
			{
				levelDescription = new LevelDescription();
				levelDescription.EnemyCounts = new List<EnemyCount>();
				levelDescription.LevelTags = new List<LevelTags>();
				levelDescriptions.Add(levelDescription);
				levelDescription.LevelID = columns[0].Trim();
			}
			if (levelDescription == null)
			{
				continue;
			}
			if (!string.IsNullOrEmpty(columns[1].Trim()))
			{
				levelDescription.DifficultyTier = (DifficultyTier)Enum.Parse(typeof(DifficultyTier), columns[1].Trim());
			}
			if (!string.IsNullOrEmpty(columns[2].Trim()))
			{
				levelDescription.PrefabName = columns[2].Trim();
			}
			if (!string.IsNullOrEmpty(columns[3].Trim()))
			{
				EnemyCount enemyCount = new EnemyCount();
				levelDescription.EnemyCounts.Add(enemyCount);
				enemyCount.EnemyType = (EnemyType)Enum.Parse(typeof(EnemyType), columns[3].Trim());
				// An enemy type needs a count in column 4; int.Parse throws on an empty or
				// non-numeric cell.
				enemyCount.Count = int.Parse(columns[4].Trim());
			}
			if (!string.IsNullOrEmpty(columns[5].Trim()))
			{
				levelDescription.ProgressTrigger = (MetagameProgress)Enum.Parse(typeof(MetagameProgress), columns[5].Trim());
			}
			if (!string.IsNullOrEmpty(columns[6].Trim()))
			{
				// Tags are comma-separated, so "GarbageEscape,GarbageBotEscape" adds both tags.
				string[] tags = columns[6].Trim().Split(',');
				for (int j = 0; j < tags.Length; j++)
				{
					levelDescription.LevelTags.Add((LevelTags)Enum.Parse(typeof(LevelTags), tags[j]));
				}
			}
			if (columns.Length > 7 && !string.IsNullOrEmpty(columns[7].Trim()))
			{
				levelDescription.FirstLevelIfProgressReached = (MetagameProgress)Enum.Parse(typeof(MetagameProgress), columns[7].Trim());
			}
		}
		return levelDescriptions;
	}

	public Transform GetCurrentLevelTransform()
	{
		return _currentLevelTransform;
	}
}
