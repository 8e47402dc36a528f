using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Registry of the characters in play and of the current player. A character is tracked from its
/// Start until it is destroyed, dead or alive; the queries filter on IsAlive. An enemy is a
/// character that is neither the player's side nor neutral.
/// </summary>
public class CharacterTracker : Singleton<CharacterTracker>
{
	private readonly List<Character> _characters = new List<Character>();

	private FirstPersonMover _player;

	public void TrackLivingCharacter(Character character)
	{
		if (!_characters.Contains(character))
		{
			_characters.Add(character);
		}
		Singleton<GlobalEventManager>.Instance.Dispatch<Character>("CharacterAdded", character);
	}

	/// <summary>
	/// The victim's IsAlive is already false here, so the CharacterKilled listeners see it as dead
	/// in every query.
	/// </summary>
	public void OnCharacterDied(Character victim, Character killer)
	{
		Singleton<GlobalEventManager>.Instance.Dispatch<Character>("CharacterKilled", victim);
	}

	public void OnCharacterDestroyed(Character character)
	{
		_characters.Remove(character);
	}

	/// <summary>
	/// Nothing in the game reads a count of enemies spawned, so there is none to reset.
	/// </summary>
	public void ResetEnemySpawnedCount()
	{
	}

	public void SetPlayer(FirstPersonMover player)
	{
		_player = player;
	}

	/// <summary>
	/// Null when no player was set or the player object was destroyed.
	/// </summary>
	public FirstPersonMover GetPlayer()
	{
		return _player;
	}

	public Transform GetPlayerTransform()
	{
		if (_player == null)
		{
			return null;
		}
		return _player.transform;
	}

	public bool IsPlayerAlive()
	{
		return _player != null && _player.IsAlive();
	}

	/// <summary>
	/// No player gives float.MaxValue, so no distance check passes.
	/// </summary>
	public float GetDistanceToPlayer(Vector3 position)
	{
		if (_player == null)
		{
			return float.MaxValue;
		}
		return Vector3.Distance(_player.transform.position, position);
	}

	/// <summary>
	/// A new list each call, dead enemies included; callers check IsAlive.
	/// </summary>
	public List<Character> GetEnemyCharacters()
	{
		List<Character> enemies = new List<Character>();
		for (int i = 0; i < _characters.Count; i++)
		{
			if (_characters[i] != null && isEnemy(_characters[i]))
			{
				enemies.Add(_characters[i]);
			}
		}
		return enemies;
	}

	public bool HasLivingEnemies()
	{
		for (int i = 0; i < _characters.Count; i++)
		{
			if (isLiving(_characters[i]) && isEnemy(_characters[i]))
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// The player's side is left out, since its CharacterType is only a default value.
	/// </summary>
	public List<Character> GetAllLivingCharactersOfType(EnemyType enemyType)
	{
		List<Character> result = new List<Character>();
		for (int i = 0; i < _characters.Count; i++)
		{
			if (isLiving(_characters[i]) && !_characters[i].IsPlayer && _characters[i].CharacterType == enemyType)
			{
				result.Add(_characters[i]);
			}
		}
		return result;
	}

	/// <summary>
	/// The closest other living character on the same team, or null.
	/// </summary>
	public Character GetClosestLivingAllyTo(FirstPersonMover character)
	{
		return closestLiving(character.transform.position, other => other != character && character.IsOnSameTeam(other));
	}

	public Character GetClosestLivingEnemyCharacter(Vector3 position)
	{
		return closestLiving(position, isEnemy);
	}

	/// <summary>
	/// Among the living, non-neutral characters on the other team from owner, the one whose
	/// direction from `from` is closest to from.forward, within maxAngle degrees; null if none.
	/// </summary>
	public FirstPersonMover GetEnemyAtClosestAngleInDirection(Character owner, Transform from, float maxAngle)
	{
		FirstPersonMover closest = null;
		float closestAngle = maxAngle;
		for (int i = 0; i < _characters.Count; i++)
		{
			FirstPersonMover candidate = _characters[i] as FirstPersonMover;
			if (!isLiving(candidate) || candidate == owner || candidate.IsNeutral || owner.IsOnSameTeam(candidate))
			{
				continue;
			}
			float angle = Vector3.Angle(from.forward, candidate.transform.position - from.position);
			if (angle <= closestAngle)
			{
				closestAngle = angle;
				closest = candidate;
			}
		}
		return closest;
	}

	public List<FirstPersonMover> GetLivingUprightCharactersAround(Vector3 position, float range)
	{
		List<FirstPersonMover> result = new List<FirstPersonMover>();
		for (int i = 0; i < _characters.Count; i++)
		{
			FirstPersonMover mover = _characters[i] as FirstPersonMover;
			if (isLiving(mover) && !mover.HasFallenDown() && Vector3.Distance(mover.transform.position, position) <= range)
			{
				result.Add(mover);
			}
		}
		return result;
	}

	private Character closestLiving(Vector3 position, Predicate<Character> accept)
	{
		Character closest = null;
		float closestDistance = float.MaxValue;
		for (int i = 0; i < _characters.Count; i++)
		{
			if (!isLiving(_characters[i]) || !accept(_characters[i]))
			{
				continue;
			}
			float distance = Vector3.Distance(_characters[i].transform.position, position);
			if (distance < closestDistance)
			{
				closestDistance = distance;
				closest = _characters[i];
			}
		}
		return closest;
	}

	private static bool isLiving(Character character)
	{
		return character != null && character.IsAlive();
	}

	private static bool isEnemy(Character character)
	{
		return !character.IsPlayer && !character.IsNeutral;
	}
}
