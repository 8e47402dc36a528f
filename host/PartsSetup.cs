using System;
using System.Linq;
using UnityEngine;
using static PrefabSetup;

/// <summary>
/// The garbage parts a blank scene lacks: a GarbageTarget on the player, every enemy and the
/// severed-part prefab (their code reads it unchecked); the garbage robot prefabs with the parts
/// their code looks up, and their idle speech; how many robots go out, from where, and after what wait;
/// the garbage room's belts and shredder blades. The arena hazards: the fall-out catcher under the arena
/// floor, spike panels, a saw blade and an AI trigger in the hazard level, the pooled floor spike. Call it
/// after the player, enemy and level prefabs are built.
/// </summary>
public static class PartsSetup {
	/// <summary>The level prefab of Titanium1, where the Spidertron5000 fights (also Bronze3's, whose bowman waits for the trigger).</summary>
	public const string HazardLevel = "Arena1";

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
		buildGarbageRoom(garbageManager);

		Transform catcher = Child(Singleton<WorldRoot>.Instance.transform, "FalloutCatcher", new Vector3(0f, -10f, 10f));
		catcher.localScale = new Vector3(80f, 1f, 80f);
		catcher.gameObject.AddComponent<BoxCollider>();
		catcher.gameObject.AddComponent<FalloutCatcher>();
		Singleton<GameFlowManager>.Instance.ArenaPlayerRestorePosition.position = new Vector3(0f, 0f, 3f);
		using (Engine.PrefabScope()) {
			Singleton<FloorSpikeManager>.Instance.FloorSpikePool.Prefab = floorSpike(new GameObject("FloorSpike").transform).transform;
			addHazards(Resources.Load<Transform>("Prefabs/Levels/" + HazardLevel));
		}
	}

	/// <summary>
	/// Two spike panels of four spikes on either side of the arena's centre, a saw blade running 20 across its far side,
	/// and a trigger line 5 in front of the lift that wakes the bowman's AI.
	/// </summary>
	private static void addHazards(Transform level) {
		foreach (float x in new[] { -5f, 5f }) {
			Transform panelTransform = Child(level, "FloorSpikePanel", new Vector3(x, 0f, 10f));
			panelTransform.gameObject.AddComponent<BoxCollider>();
			FloorSpikePanel panel = panelTransform.gameObject.AddComponent<FloorSpikePanel>();
			panel.WaitBetweenSpikes = 0.2f;
			panel.WaitBeforeNextActivation = 1f;
			panel.Spikes = new[] { -0.75f, -0.25f, 0.25f, 0.75f }.Select(z => floorSpike(Child(panelTransform, "FloorSpike", new Vector3(-0.1f, -1f, z)))).ToArray();
		}
		SawBladeSpawner spawner = Child(level, "SawBladeSpawner", new Vector3(-10f, 0f, 20f)).gameObject.AddComponent<SawBladeSpawner>();
		spawner.MoveToTransform = Child(spawner.transform, "MoveTo", new Vector3(20f, 0f, 0f));
		spawner.MoveTime = 4f;
		spawner.SawBladePrefab = buildSawBlade();

		Transform trigger = Child(level, "EnableAITrigger", new Vector3(0f, 1f, 5f));
		trigger.localScale = new Vector3(40f, 2f, 1f);
		trigger.gameObject.AddComponent<BoxCollider>();
		level.GetComponentsInChildren<SpawnPoint>().First(s => s.EnemyType == EnemyType.Bowman1).ActivationTrigger = trigger.gameObject.AddComponent<EnableAITrigger>();
	}

	/// <summary>A spike hidden 1 under the floor: it rises 1.5 in 0.3 s cutting, sinks in 0.5 s.</summary>
	private static FloorSpike floorSpike(Transform transform) {
		FloorSpike spike = transform.gameObject.AddComponent<FloorSpike>();
		spike.MinY = -1f;
		spike.MaxY = 0.5f;
		spike.UpTime = 0.3f;
		spike.DownTime = 0.5f;
		environmentBlade(transform, new Vector3(-0.2f, 0f, 0f), new Vector3(0.2f, 0f, 0f));
		transform.gameObject.SetActive(false);
		return spike;
	}

	/// <summary>A saw blade 1 high: a spinning disc, a trigger that throws characters off, and a cut area at its front and back edge.</summary>
	private static SawBlade buildSawBlade() {
		var bladeObject = new GameObject("SawBlade");
		bladeObject.AddComponent<BoxCollider>();
		SawBlade saw = bladeObject.AddComponent<SawBlade>();
		saw.BladeRotator = Child(saw.transform, "Disc", new Vector3(0f, 0.5f, 0f)).gameObject.AddComponent<Rotator>();
		saw.BladeRotator.RotationSpeed = new Vector3(0f, 0f, 720f);
		saw.CutAreas = new[] { 0.5f, -0.5f }.Select(x => environmentBlade(Child(saw.transform, "CutArea", new Vector3(x, 0.5f, 0f)), new Vector3(0f, -0.5f, 0f), new Vector3(0f, 0.5f, 0f))).ToArray();
		foreach (BladeCutArea cutArea in saw.CutAreas) cutArea.StartEnabled = true;
		return saw;
	}

	/// <summary>
	/// The garbage room beside the upgrade room: garbage dropped at its drop point rides two belts (+x, 2 a second) into
	/// two spinning shredder blades.
	/// </summary>
	private static void buildGarbageRoom(GarbageManager garbageManager) {
		Transform room = Child(garbageManager.transform, "GarbageRoom", new Vector3(20f, -20f, 0f));
		garbageManager.GarbageRoomDropPoint.position = room.position;
		garbageManager.ConveyorBelts = new[] { 0f, 6f }.Select(x => conveyorBelt(room, x)).ToArray();
		foreach (float y in new[] { 0.2f, 1f }) {
			ShredderBlade shredder = Child(room, "ShredderBlade", new Vector3(10f, y, 0f)).gameObject.AddComponent<ShredderBlade>();
			shredder.gameObject.AddComponent<Rotator>().RotationSpeed = new Vector3(0f, 0f, y < 0.5f ? 360f : -360f);
			shredder.BladeCutAreas = new[] { environmentBlade(Child(shredder.transform, "CutArea", new Vector3(0f, 0.4f, 0f)), new Vector3(0f, 0f, -2f), new Vector3(0f, 0f, 2f)) };
		}
	}

	private static ConveyorBelt conveyorBelt(Transform room, float x) {
		ConveyorBelt belt = Child(room, "ConveyorBelt", new Vector3(x, 0f, 0f)).gameObject.AddComponent<ConveyorBelt>();
		belt.transform.localEulerAngles = new Vector3(0f, 90f, 0f);
		belt.ScrollMaterials = new ScrollMaterial[0];
		Transform area = Child(belt.transform, "ConveyorMoveArea", new Vector3(0f, 0.5f, 0f));
		area.localScale = new Vector3(4f, 1f, 6f);
		area.gameObject.AddComponent<BoxCollider>();
		belt.MoveArea = area.gameObject.AddComponent<ConveyorMoveArea>();
		belt.MoveArea.MoveSpeed = 2f;
		return belt;
	}

	/// <summary>An environment blade's cut area (the Spidertron's parts resist it) with its edge between two points, and its trigger.</summary>
	private static BladeCutArea environmentBlade(Transform transform, Vector3 edgePoint1, Vector3 edgePoint2) {
		transform.gameObject.AddComponent<BoxCollider>();
		BladeCutArea blade = transform.gameObject.AddComponent<BladeCutArea>();
		blade.IsEnvironmentBlade = true;
		blade.EdgePoint1 = Child(transform, "EdgePoint1", edgePoint1);
		blade.EdgePoint2 = Child(transform, "EdgePoint2", edgePoint2);
		return blade;
	}

	/// <summary>A garbage robot: GarbageRobot with the given controller, speaker, rigidbody and GarbageTarget, its other fields blank.</summary>
	private static Transform buildGarbageRobotPrefab(string name, Type controllerType) {
		GarbageRobot garbageRobot = Prefab<GarbageRobot>(name, false, typeof(Rigidbody), typeof(GarbageTarget), typeof(EnemySpeaker), controllerType);
		garbageRobot.MaxSpeed = 10f;
		garbageRobot.MoveStopDistance = 0.5f;
		garbageRobot.RadiusToPickUpGarbage = 3f;
		garbageRobot.MaxPiecesToPickUp = 4;
		garbageRobot.RotationSpeed = 5f;
		EnemySpeaker speaker = garbageRobot.GetComponent<EnemySpeaker>();
		speaker.IdleSpeechName = "GarbageRobotIdle";
		speaker.WaitBetweenIdleSpeak = new MinMaxRange { Min = 8f, Max = 15f };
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
