using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A walker that summons minions: when a scheduled spawn comes due (in game time, while it lives)
/// it spawns one MinionType enemy at each of MinionSpawnPoints through EnemyFactory, facing the
/// player, and hands each to AIManager as an enemy spawned during combat. It dies when it loses a
/// vital part (head, torso or spine) or both legs.
/// </summary>
public class SummonWalker : Character
{
	public EnemyType MinionType;

	public Transform[] MinionSpawnPoints = new Transform[0];

	private bool _hasScheduledSpawn;

	private float _timeToSpawn;

	public bool HasScheduledSpawn()
	{
		return _hasScheduledSpawn;
	}

	public void ScheduleNextSpawn(float delaySeconds)
	{
		_hasScheduledSpawn = true;
		_timeToSpawn = Time.time + delaySeconds;
	}

	protected override void Update()
	{
		base.Update();
		if (!IsAlive() || !_hasScheduledSpawn || Time.time < _timeToSpawn)
		{
			return;
		}
		_hasScheduledSpawn = false;
		spawnMinions();
	}

	private void spawnMinions()
	{
		Transform playerTransform = Singleton<CharacterTracker>.Instance.GetPlayerTransform();
		for (int i = 0; i < MinionSpawnPoints.Length; i++)
		{
			Vector3 spawnPosition = MinionSpawnPoints[i].position;
			Vector3 lookAtPoint = playerTransform != null ? playerTransform.position : spawnPosition + transform.forward;
			Transform minion = Singleton<EnemyFactory>.Instance.SpawnEnemy(MinionType, spawnPosition, lookAtPoint);
			Singleton<AIManager>.Instance.OnEnemySpawnedWhileCombatActive(minion);
		}
	}

	public override void OnBodyPartsDamaged(MechBodyPart damagedBodyPart, List<MechBodyPart> disconnectedBodyParts, Vector3 impactDirection, int attackID, bool knockbackOnImpact, Character damageOrigin)
	{
		if (!IsAlive())
		{
			return;
		}
		base.OnBodyPartsDamaged(damagedBodyPart, disconnectedBodyParts, impactDirection, attackID, knockbackOnImpact, damageOrigin);
		for (int i = 0; i < disconnectedBodyParts.Count; i++)
		{
			_damagedBodyParts[disconnectedBodyParts[i].PartType] = true;
		}
		if (_damagedBodyParts.ContainsKey(MechBodyPartType.Head) || _damagedBodyParts.ContainsKey(MechBodyPartType.Torso) || _damagedBodyParts.ContainsKey(MechBodyPartType.Spine)
			|| (_damagedBodyParts.ContainsKey(MechBodyPartType.LeftLeg) && _damagedBodyParts.ContainsKey(MechBodyPartType.RightLeg)))
		{
			Kill(damageOrigin);
		}
	}
}
