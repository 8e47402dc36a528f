using UnityEngine;

/// <summary>
/// A walker that summons minions: when a scheduled spawn comes due (in game time, while it lives)
/// it spawns one MinionType enemy at each of MinionSpawnPoints through EnemyFactory, facing the
/// player, and hands each to AIManager as an enemy spawned during combat.
/// </summary>
public class SummonWalker : Walker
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
}
