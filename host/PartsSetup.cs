using System;
using UnityEngine;
using static PrefabSetup;

/// <summary>
/// The garbage parts a blank scene lacks: a GarbageTarget on the player, every enemy and the
/// severed-part prefab (their code reads it unchecked); the garbage robot prefabs with the parts
/// their code looks up; how many robots go out, from where, and after what wait. Call it after the
/// player and enemy prefabs are built.
/// </summary>
public static class PartsSetup {
	public static void Configure() {
		Singleton<GameFlowManager>.Instance.PlayerPrefab.gameObject.AddComponent<GarbageTarget>();
		Singleton<SeveredVolumeGenerator>.Instance.SeveredBodyPartPrefab.Prefab.gameObject.AddComponent<GarbageTarget>();
		foreach (EnemyConfiguration enemy in Singleton<EnemyFactory>.Instance.Enemies) enemy.EnemyPrefab.gameObject.AddComponent<GarbageTarget>();
		GarbageManager garbageManager = Singleton<GarbageManager>.Instance;
		garbageManager.CleanerRobotPrefab = buildGarbageRobotPrefab("CleanerRobot", typeof(AIGarbageRobotController));
		garbageManager.NumCleanerRobots = 2;
		garbageManager.NumEscapeRobots = 3;
		garbageManager.EscapeRobotOffset = new Vector3(3f, 2f, 0f);
		garbageManager.RobotSpawnPoints = new[] { garbageManager.FlyBackTarget };
		garbageManager.DelayBeforeGarbageCollection = 2f;
		garbageManager.GarbageRoomDropRadius = 2f;
		addEscapeRobotRow(Singleton<EnemyFactory>.Instance);
	}

	/// <summary>A garbage robot: GarbageRobot with the given controller, speaker, rigidbody and GarbageTarget, its other fields blank.</summary>
	private static Transform buildGarbageRobotPrefab(string name, Type controllerType) {
		GarbageRobot garbageRobot = Prefab<GarbageRobot>(name, false, typeof(Rigidbody), typeof(GarbageTarget), typeof(EnemySpeaker), controllerType);
		garbageRobot.MaxSpeed = 10f;
		garbageRobot.MoveStopDistance = 0.5f;
		garbageRobot.RadiusToPickUpGarbage = 3f;
		garbageRobot.MaxPiecesToPickUp = 4;
		garbageRobot.RotationSpeed = 5f;
		return garbageRobot.transform;
	}

	/// <summary>The escape robots come from EnemyFactory's EscapeGarbageRobot row (no level table names that type).</summary>
	private static void addEscapeRobotRow(EnemyFactory enemyFactory) {
		Transform prefab = buildGarbageRobotPrefab("EscapeGarbageRobot", typeof(AIGarbageRobotEscapeController));
		prefab.GetComponent<GarbageRobot>().CharacterType = EnemyType.EscapeGarbageRobot;
		Array.Resize(ref enemyFactory.Enemies, enemyFactory.Enemies.Length + 1);
		enemyFactory.Enemies[enemyFactory.Enemies.Length - 1] = new EnemyConfiguration { EnemyType = EnemyType.EscapeGarbageRobot, EnemyPrefab = prefab };
	}
}
