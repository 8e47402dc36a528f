/*
 * One level as assembled by LevelManager from one or more spreadsheet rows.
 */
using System.Collections.Generic;

public class LevelDescription
{
	public string LevelID;

	public string PrefabName;

	public List<EnemyCount> EnemyCounts;

	public MetagameProgress ProgressTrigger;

	public List<LevelTags> LevelTags;

	public DifficultyTier DifficultyTier;

	public MetagameProgress FirstLevelIfProgressReached;
}
