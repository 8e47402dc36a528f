/*
 * A singleton that spawns enemies from the Enemies table and answers lookups about it. Spawning by
 * type uses the first matching row, instantiates its prefab under the level root, places it and
 * turns it toward a point. Spawn-ID lookups build a lowercase map on first use. The cost string
 * and the ID list scan the table on every call. A row has a spawn ID only with a prefab, a
 * Character and a non-empty SpawnID; a cost of -1 keeps it out of the map and the cost string.
 */
using System.Collections.Generic;
using UnityEngine;

public class EnemyFactory : Singleton<EnemyFactory>
{
	public EnemyConfiguration[] Enemies;

	public FloorTriggerProbe FloorTriggerProbePrefab;

	public KickTriggerProbe KickTriggerProbePrefab;

	private Dictionary<string, Character> _enemyCharactersBySpawnID;

	public Transform SpawnEnemy(EnemyType enemyType, Vector3 spawnPosition, Vector3 lookAtPoint)
	{
		EnemyConfiguration enemyConfiguration = GetEnemyConfiguration(enemyType);
		return SpawnEnemy(enemyConfiguration.EnemyPrefab, spawnPosition, lookAtPoint);
	}

	public Transform SpawnEnemy(Transform enemyPrefab, Vector3 spawnPosition, Vector3 lookAtPoint)
	{
		Transform enemy = Object.Instantiate(enemyPrefab);
		// Parenting with worldPositionStays false comes first; the world position and yaw are then
		// set directly.
		enemy.SetParent(Singleton<LevelSpecificWorldRoot>.Instance.transform, false);
		enemy.position = spawnPosition;
		// Only yaw is set, taken from the horizontal direction to lookAtPoint; pitch and roll are
		// zero.
		enemy.eulerAngles = new Vector3(0f, WorldQueries.GetRotationYFromDirection(lookAtPoint - spawnPosition));
		Character character = enemy.GetComponent<Character>();
		if (character != null)
		{
			character.SetSpawnPosition(spawnPosition);
		}
		return enemy;
	}

	public Character GetEnemyPrefabFromSpawnID(string spawnID)
	{
		// The map is built once, so later changes to Enemies are not seen by this lookup.
		if (_enemyCharactersBySpawnID == null)
		{
			_enemyCharactersBySpawnID = new Dictionary<string, Character>();
			for (int i = 0; i < Enemies.Length; i++)
			{
				if (!(Enemies[i].EnemyPrefab != null))
				{
					continue;
				}
				Character character = Enemies[i].EnemyPrefab.GetComponent<Character>();
				if (character != null && !string.IsNullOrEmpty(character.SpawnID) && character.SpawnCost != -1)
				{
					// Keys are lowercased, and the lookup lowercases its argument too, so matching
					// ignores case. A later row with the same ID overwrites an earlier one.
					_enemyCharactersBySpawnID[character.SpawnID.ToLower()] = character;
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
		string spawnCostAndBetString = GetEnemySpawnCostString();
		spawnCostAndBetString += ", other (betting only)";
		return spawnCostAndBetString;
	}

	public string GetEnemySpawnCostString()
	{
		string spawnCostString = "Enemies: ";
		for (int i = 0; i < Enemies.Length; i++)
		{
			if (Enemies[i].EnemyPrefab != null)
			{
				Character character = Enemies[i].EnemyPrefab.GetComponent<Character>();
				if (character != null && !string.IsNullOrEmpty(character.SpawnID) && character.SpawnCost != -1)
				{
					// A separator is added only once an entry follows the prefix. For example, IDs
					// Drone and Tank with costs 2 and 5 give "Enemies: drone (2), tank (5)".
					if (spawnCostString.Length > "Enemies: ".Length)
					{
						spawnCostString += ", ";
					}
					spawnCostString += character.SpawnID.ToLower() + " (" + character.SpawnCost + ")";
				}
			}
		}
		return spawnCostString;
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
		// The first row with a matching type wins; with no match the result is null.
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
		List<string> spawnIDs = new List<string>();
		for (int i = 0; i < Enemies.Length; i++)
		{
			// Like the cost list, this skips rows without a prefab or a Character; unlike it, it
			// doesn't skip cost -1, and the IDs keep their original case.
			Character character = Enemies[i].EnemyPrefab != null ? Enemies[i].EnemyPrefab.GetComponent<Character>() : null;
			if (character != null && !string.IsNullOrEmpty(character.SpawnID))
			{
				spawnIDs.Add(character.SpawnID);
			}
		}
		// Sort uses the default string comparer, which is culture-sensitive.
		spawnIDs.Sort();
		return spawnIDs;
	}
}
