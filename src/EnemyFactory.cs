using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Spawns enemy prefabs under the level root and lists prefabs by spawn ID and spawn cost.
/// </summary>
public class EnemyFactory : Singleton<EnemyFactory>
{
	public EnemyConfiguration[] Enemies;

	public FloorTriggerProbe FloorTriggerProbePrefab;

	public KickTriggerProbe KickTriggerProbePrefab;

	private Dictionary<string, Character> _enemyCharactersBySpawnID;

	public Transform SpawnEnemy(EnemyType enemyType, Vector3 spawnPosition, Vector3 lookAtPoint)
	{
		// If the type has no configuration, the config is null and reading its prefab throws.
		EnemyConfiguration enemyConfiguration = GetEnemyConfiguration(enemyType);
		return SpawnEnemy(enemyConfiguration.EnemyPrefab, spawnPosition, lookAtPoint);
	}

	public Transform SpawnEnemy(Transform enemyPrefab, Vector3 spawnPosition, Vector3 lookAtPoint)
	{
		Transform transform = Object.Instantiate(enemyPrefab);
		// Parenting with worldPositionStays false, before the position is set, so the spawn point
		// is applied after parenting.
		transform.SetParent(Singleton<LevelSpecificWorldRoot>.Instance.transform, false);
		transform.transform.position = spawnPosition;
		// Yaw only, so the enemy stands upright while facing the look-at point.
		transform.transform.eulerAngles = new Vector3(0f, WorldQueries.GetRotationYFromDirection(lookAtPoint - spawnPosition));
		Character component = transform.GetComponent<Character>();
		if (component != null)
		{
			component.SetSpawnPosition(spawnPosition);
		}
		return transform;
	}

	public Character GetEnemyPrefabFromSpawnID(string spawnID)
	{
		// Built lazily on first lookup and never rebuilt; IDs are lowercased so lookup ignores
		// case, and a later duplicate ID overwrites an earlier one.
		if (_enemyCharactersBySpawnID == null)
		{
			_enemyCharactersBySpawnID = new Dictionary<string, Character>();
			for (int i = 0; i < Enemies.Length; i++)
			{
				if (!(Enemies[i].EnemyPrefab != null))
				{
					continue;
				}
				Character component = Enemies[i].EnemyPrefab.GetComponent<Character>();
				// A spawn cost of -1 marks a prefab that can't be spawned by ID; it is also left
				// out of the cost list.
				if (component != null && !string.IsNullOrEmpty(component.SpawnID) && component.SpawnCost != -1)
				{
					_enemyCharactersBySpawnID[component.SpawnID.ToLower()] = component;
				}
			}
		}
		if (_enemyCharactersBySpawnID.ContainsKey(spawnID.ToLower()))
		{
			return _enemyCharactersBySpawnID[spawnID.ToLower()];
		}
		return null;
	}

	public string GetEnemySpawnCostAndBetString()
	{
		string text = GetEnemySpawnCostString();
		text += ", other (betting only)";
		return text;
	}

	public string GetEnemySpawnCostString()
	{
		string text = "Enemies: ";
		for (int i = 0; i < Enemies.Length; i++)
		{
			if (Enemies[i].EnemyPrefab != null)
			{
				Character component = Enemies[i].EnemyPrefab.GetComponent<Character>();
				if (component != null && !string.IsNullOrEmpty(component.SpawnID) && component.SpawnCost != -1)
				{
					// A separator is added only after the first entry, e.g. "Enemies: a (3), b
					// (5)".
					if (text.Length > "Enemies: ".Length)
					{
						text += ", ";
					}
					string text2 = text;
					text = text2 + component.SpawnID.ToLower() + " (" + component.SpawnCost + ")";
				}
			}
		}
		return text;
	}

	public Character GetEnemyPrefab(EnemyType enemyType)
	{
		EnemyConfiguration enemyConfiguration = GetEnemyConfiguration(enemyType);
		if (enemyConfiguration != null)
		{
			return enemyConfiguration.EnemyPrefab.GetComponent<Character>();
		}
		return null;
	}

	private EnemyConfiguration GetEnemyConfiguration(EnemyType enemyType)
	{
		for (int i = 0; i < Enemies.Length; i++)
		{
			if (Enemies[i].EnemyType == enemyType)
			{
				return Enemies[i];
			}
		}
		return null;
	}

	public List<string> GetAllTwitchSpawnIDs()
	{
		List<string> list = new List<string>();
		for (int i = 0; i < Enemies.Length; i++)
		{
			// Like the cost list, this skips rows without a prefab or a Character; unlike it, it
			// doesn't skip cost -1, and the IDs keep their original case.
			Character component = Enemies[i].EnemyPrefab != null ? Enemies[i].EnemyPrefab.GetComponent<Character>() : null;
			if (component != null && !string.IsNullOrEmpty(component.SpawnID))
			{
				list.Add(component.SpawnID);
			}
		}
		list.Sort();
		return list;
	}
}
