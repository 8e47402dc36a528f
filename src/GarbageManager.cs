using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Knows all garbage in the world and runs its collection after a won round: cleaner robots fly
/// out through the garbage doors, take the garbage to the chute and fly back, and the doors close
/// when the last one is back or dead. On the garbage-bot escape level escape robots come for the
/// player instead. It also holds the force field before the chute and the garbage room's belts.
/// </summary>
public class GarbageManager : Singleton<GarbageManager>
{
	public Transform CleanerRobotPrefab;

	public int NumCleanerRobots;

	public int NumEscapeRobots;

	/// <summary>
	/// Escape robot i (after the first, which grabs the player) trails the player by i times this.
	/// </summary>
	public Vector3 EscapeRobotOffset;

	public Transform[] RobotSpawnPoints;

	public Transform FlyBackTarget;

	public Transform GarbageDropTransform;

	public Transform GarbageRoomDropPoint;

	public float GarbageRoomDropRadius;

	public float DelayBeforeGarbageCollection;

	public float MinXToEngageObstacleAvoidance;

	public GameObject GarbageForceField;

	public ConveyorBelt[] ConveyorBelts;

	/// <summary>
	/// Animators with "Open" and "Close" states.
	/// </summary>
	public Animator[] GarbageDoors;

	private readonly List<GarbageTarget> _garbageTargets = new List<GarbageTarget>();

	private int _numRobotsOut;

	public void RegisterGarbageTarget(GarbageTarget garbageTarget)
	{
		if (!_garbageTargets.Contains(garbageTarget))
		{
			_garbageTargets.Add(garbageTarget);
		}
	}

	public void UnregisterGarbageTarget(GarbageTarget garbageTarget)
	{
		_garbageTargets.Remove(garbageTarget);
	}

	public void ScheduleGarbageCollection()
	{
		Invoke("StartGarbageCollection", DelayBeforeGarbageCollection);
	}

	/// <summary>
	/// Sends out one cleaner per piece of ready garbage, up to NumCleanerRobots; each claims its
	/// first piece on assignment. On the garbage-bot escape level it sends the escape robots at the
	/// player.
	/// </summary>
	public void StartGarbageCollection()
	{
		CancelInvoke("StartGarbageCollection");
		if (Singleton<LevelManager>.Instance.LastSpawnedLevelHasTag(LevelTags.GarbageBotEscape))
		{
			Transform playerTransform = Singleton<CharacterTracker>.Instance.GetPlayerTransform();
			for (int i = 0; i < NumEscapeRobots; i++)
			{
				Transform escapeRobot = Singleton<EnemyFactory>.Instance.SpawnEnemy(EnemyType.EscapeGarbageRobot, sendOutRobot(), playerTransform.position);
				escapeRobot.GetComponent<AIGarbageRobotEscapeController>().AssignTarget(playerTransform.GetComponent<GarbageTarget>(), i == 0, EscapeRobotOffset * i);
			}
			return;
		}
		for (int i = 0; i < NumCleanerRobots; i++)
		{
			GarbageTarget garbageTarget = GetNextAvailableGarbageTarget();
			if (garbageTarget == null)
			{
				return;
			}
			Transform cleanerRobot = Singleton<EnemyFactory>.Instance.SpawnEnemy(CleanerRobotPrefab, sendOutRobot(), garbageTarget.transform.position);
			cleanerRobot.GetComponent<AIGarbageRobotController>().AssignTarget(garbageTarget);
		}
	}

	public GarbageTarget GetNextAvailableGarbageTarget()
	{
		for (int i = 0; i < _garbageTargets.Count; i++)
		{
			if (_garbageTargets[i].State == GarbageState.ReadyToCollect)
			{
				return _garbageTargets[i];
			}
		}
		return null;
	}

	public List<GarbageTarget> GetUnclaimedGarbageAround(Vector3 position, float radius)
	{
		List<GarbageTarget> garbageAround = new List<GarbageTarget>();
		for (int i = 0; i < _garbageTargets.Count; i++)
		{
			if (_garbageTargets[i].State == GarbageState.ReadyToCollect && Vector3.Distance(_garbageTargets[i].transform.position, position) <= radius)
			{
				garbageAround.Add(_garbageTargets[i]);
			}
		}
		return garbageAround;
	}

	public Transform GetFlyBackTarget()
	{
		return FlyBackTarget;
	}

	public Transform GetTargetGarbageDropTransform()
	{
		return GarbageDropTransform;
	}

	public float GetMinXToEnagageObstacleAvoidance()
	{
		return MinXToEngageObstacleAvoidance;
	}

	public void OnRobotArrivedBack()
	{
		onRobotGone();
	}

	public void OnRobotKilled()
	{
		onRobotGone();
	}

	/// <summary>
	/// Puts the garbage no robot has claimed into the garbage room, out of the level, as if it had
	/// gone down the chute.
	/// </summary>
	public void MoveUnclaimedGarbageToGarbageRoom()
	{
		GarbageTarget[] garbageTargets = _garbageTargets.ToArray();
		for (int i = 0; i < garbageTargets.Length; i++)
		{
			if (garbageTargets[i].State == GarbageState.ReadyToCollect)
			{
				garbageTargets[i].transform.SetParent(Singleton<GarbageWorldRoot>.Instance.transform, true);
				garbageTargets[i].transform.position = GarbageRoomDropPoint.position + new Vector3(Random.Range(-GarbageRoomDropRadius, GarbageRoomDropRadius), 0f, Random.Range(-GarbageRoomDropRadius, GarbageRoomDropRadius));
				garbageTargets[i].State = GarbageState.InGarbageShute;
			}
		}
	}

	/// <summary>
	/// Removes every piece of garbage (pooled pieces go back to their pool), then dispatches
	/// AllGarbageDestroyed. Characters that are not garbage are left alone.
	/// </summary>
	public void DestroyAllGarbage()
	{
		GarbageTarget[] garbageTargets = _garbageTargets.ToArray();
		for (int i = 0; i < garbageTargets.Length; i++)
		{
			if (garbageTargets[i].State == GarbageState.NotGarbage)
			{
				continue;
			}
			PooledPrefabReference pooledPrefabReference = garbageTargets[i].GetComponent<PooledPrefabReference>();
			if (pooledPrefabReference != null)
			{
				pooledPrefabReference.OwnerPool.DestroyObject(garbageTargets[i].gameObject);
			}
			else
			{
				Object.Destroy(garbageTargets[i].gameObject);
			}
		}
		Singleton<GlobalEventManager>.Instance.Dispatch("AllGarbageDestroyed");
	}

	/// <summary>
	/// Back to the start of a level: no collection pending, doors closed, force field up, belts at
	/// normal speed.
	/// </summary>
	public void ResetGarbageDoors()
	{
		CancelInvoke("StartGarbageCollection");
		_numRobotsOut = 0;
		playDoors("Close");
		GarbageForceField.SetActive(true);
		SetGarbageConveyorBeltSpeedMultiplier(1f);
	}

	public void DisableGarbageForcefield()
	{
		GarbageForceField.SetActive(false);
	}

	public void SetGarbageConveyorBeltSpeedMultiplier(float speedMultiplier)
	{
		for (int i = 0; i < ConveyorBelts.Length; i++)
		{
			ConveyorBelts[i].SetSpeedMultiplier(speedMultiplier);
		}
	}

	/// <summary>
	/// Opens the doors for a robot leaving and returns where it starts; spawn points are used in turn.
	/// </summary>
	private Vector3 sendOutRobot()
	{
		playDoors("Open");
		_numRobotsOut++;
		return RobotSpawnPoints[_numRobotsOut % RobotSpawnPoints.Length].position;
	}

	/// <summary>
	/// A robot from before the last reset no longer counts.
	/// </summary>
	private void onRobotGone()
	{
		if (_numRobotsOut > 0 && --_numRobotsOut == 0)
		{
			playDoors("Close");
		}
	}

	private void playDoors(string stateName)
	{
		for (int i = 0; i < GarbageDoors.Length; i++)
		{
			GarbageDoors[i].Play(stateName);
		}
	}
}
