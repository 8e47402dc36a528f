using System.Linq;
using UnityEngine;
using static PrefabSetup;

/// <summary>
/// The story scenes' parts the code looks up and the blank scene lacks: the Animators the cutscenes play (their clips
/// would call the animation-event methods; the host or a test calls them instead); the garbage escape cutscene's win
/// scene being the cut-scene manager's one, and its trigger (with the chute's) in the scene; the garbage-bot escape
/// scene prefab (travel points, one speeding-building band with its building pool, the hideout building with its
/// route, containers, trigger and under-room animator); the station scene prefab (jetpack spawn and destination points,
/// a jetpack bot pool) and the harvest rates; and a dramatic pillar for each enemy in the level of the station arrival row.
/// Also the emperor's section with its animation-event receiver and holder, and the ghost's moving face.
/// Call it after PrefabSetup (it adds to a level prefab).
/// </summary>
public static class StorySetup {
	public static void Configure() {
		CutSceneManager cutScenes = Singleton<CutSceneManager>.Instance;
		GarbageEscapeCutscene escape = cutScenes.GarbageEscapeCutScene;
		escape.gameObject.AddComponent<Animator>();
		escape.InitialMoveTime = 1f;
		Object.DestroyImmediate(escape.GhostWinScene.gameObject);
		escape.GhostWinScene = cutScenes.GhostWinCutscene;
		cutScenes.GhostWinCutscene.gameObject.AddComponent<Animator>();
		trigger(cutScenes.CityEscapeArea.transform).AddComponent<GarbageEscapeCutsceneTrigger>().CutScene = escape;
		trigger(cutScenes.transform).AddComponent<GarbageShuteEnterTrigger>();
		cutScenes.GarbageBotEscapeScenePrefab = buildGarbageBotEscapeScene();

		CentauriStationCinematicManager station = Singleton<CentauriStationCinematicManager>.Instance;
		station.ScenePrefab = buildStationScene();
		station.JetpackBotSpawnTime = 2f;
		station.HarvestRates = new[] { new HumanHarvestRate { HumansPerSecond = 2f, TransitionRateAfter = 20 }, new HumanHarvestRate { HumansPerSecond = 10f } };
		addPillars();
		placeEmperorSection(Singleton<EmperorArrivalManager>.Instance);
		placeGhostFace(cutScenes.GhostLowerForcefieldPrefab);
	}

	/// <summary>
	/// The emperor's section holds its animator, whose object takes the clip's events, and under it the holder that
	/// keeps the emperor's model at its height while the model's legs move.
	/// </summary>
	private static void placeEmperorSection(EmperorArrivalManager emperor) {
		Transform animator = emperor.EmperorSectionAnimator.transform;
		animator.SetParent(emperor.EmperorSectionGO.transform, false);
		animator.gameObject.AddComponent<EmperorSectionAnimationCallbacks>();
		EmperorHolder holder = Child(animator, "EmperorHolder", Vector3.zero).gameObject.AddComponent<EmperorHolder>();
		holder.ChildTransform = emperor.EmperorCharacterModel.transform;
		holder.ChildTransform.SetParent(holder.transform, false);
		holder.LegsCollider = emperor.EmperorCharacterModel.FloorCollider;
	}

	/// <summary>The ghost's face: two face points and two hair points that drift and turn.</summary>
	private static void placeGhostFace(GhostLowerForcefieldCutscene ghost) {
		using (Engine.PrefabScope()) {
			GhostFace face = ghost.GhostFaceMover.gameObject.AddComponent<GhostFace>();
			face.FacePoints = new[] { Child(face.transform, "FacePoint1", new Vector3(-0.3f, 0f, 0f)), Child(face.transform, "FacePoint2", new Vector3(0.3f, 0f, 0f)) };
			face.HairPoints = new[] { Child(face.transform, "HairPoint1", new Vector3(-0.3f, 0.6f, 0f)), Child(face.transform, "HairPoint2", new Vector3(0.3f, 0.6f, 0f)) };
			face.FaceRotationSpeed = new Vector3(0f, 30f, 0f);
			face.HairRotationSpeed = new Vector3(0f, -60f, 0f);
			face.FaceMoveRange = new MinMaxRange { Min = -0.2f, Max = 0.2f };
			face.HairMoveRange = new MinMaxRange { Min = -0.5f, Max = 0.5f };
		}
	}

	private static GarbageBotEscapeScene buildGarbageBotEscapeScene() {
		using (Engine.PrefabScope()) {
			GarbageBotEscapeScene scene = blank<GarbageBotEscapeScene>(new GameObject("GarbageBotEscapeScene"));
			scene.GarbageBotTravelPoints = new[] { Child(scene.TravelPointsRoot.transform, "TravelPoint1", new Vector3(0f, 15f, 10f)),
				Child(scene.TravelPointsRoot.transform, "TravelPoint2", new Vector3(0f, 15f, 30f)) };
			SpeedingBuildingContainer band = blank<SpeedingBuildingContainer>(Child(scene.transform, "SpeedingBuildings", Vector3.zero).gameObject);
			band.BuildingMinZ.localPosition = new Vector3(0f, 0f, 40f);
			band.BuildingMaxZ.localPosition = new Vector3(0f, 0f, 80f);
			band.BuildingTravelSpeed = 20f;
			band.PaddingBetweenBuildings = 2f;
			band.StopScrollingDuration = 1f;
			scene.SpeedingBuildingContainers = new[] { band };
			scene.SpeedingBuildingPools = new[] { new PooledPrefab { Prefab = building(new GameObject("SpeedingBuilding")).transform } };
			scene.HideoutBuildingPrefab = buildHideout();
			scene.WaitBeforeHidingFloor = 1f;
			return scene;
		}
	}

	/// <summary>A building 10 long in z; the hideout is one too, with its route down the shaft and its rooms.</summary>
	private static SpeedingBuilding building(GameObject gameObject) {
		SpeedingBuilding building = gameObject.AddComponent<SpeedingBuilding>();
		building.MinZTransform = Child(building.transform, "MinZ", new Vector3(0f, 0f, -5f));
		building.MaxZTransform = Child(building.transform, "MaxZ", new Vector3(0f, 0f, 5f));
		return building;
	}

	private static Transform buildHideout() {
		GameObject hideoutObject = new GameObject("HideoutBuilding");
		building(hideoutObject);
		HideoutBuilding hideout = blank<HideoutBuilding>(hideoutObject);
		hideout.GarbageBotTravelPoints = new[] { Child(hideout.TravelPointsRoot.transform, "ShaftTop", new Vector3(0f, 15f, 0f)),
			Child(hideout.TravelPointsRoot.transform, "ShaftBottom", new Vector3(0f, 3f, 0f)) };
		hideout.PlayerParentMoveTime = 1f;
		hideout.CameraReparentTime = 1f;
		hideout.UnderRoomAnimator.gameObject.AddComponent<HideoutAnimationTrigger>();
		trigger(hideout.transform).AddComponent<HideoutPlayerTrigger>().Hideout = hideout;
		return hideout.transform;
	}

	private static CentauriStationScene buildStationScene() {
		using (Engine.PrefabScope()) {
			GameObject stationObject = new GameObject("CentauriStationScene");
			stationObject.AddComponent<Animator>();
			CentauriStationScene scene = blank<CentauriStationScene>(stationObject);
			scene.JetpackSpawnPoints = new[] { Child(scene.transform, "JetpackSpawn1", new Vector3(-5f, 30f, 60f)), Child(scene.transform, "JetpackSpawn2", new Vector3(5f, 30f, 60f)) };
			scene.JetpackDestinationPoints = new[] { Child(scene.transform, "JetpackDestination1", new Vector3(-20f, 10f, 20f)), Child(scene.transform, "JetpackDestination2", new Vector3(20f, 10f, 20f)) };
			GameObject bot = new GameObject("CentauriJetpacker");
			bot.AddComponent<CentauriJetpackMover>().MoveSpeed = 20f;
			scene.CentauriJetpackerPrefab = new PooledPrefab { Prefab = bot.transform };
			scene.TimeBetweenInitialJetpackSpawns = new MinMaxRange { Min = 0.5f, Max = 1f };
			scene.TimeBetweenJetpackSpawns = new MinMaxRange { Min = 2f, Max = 4f };
			scene.WaitBeforeExplodingStation = 2f;
			return scene;
		}
	}

	/// <summary>One pillar for each enemy of the station arrival row, at a spawn point of its type, so that each lifts its own enemy.</summary>
	private static void addPillars() {
		LevelManager levels = Singleton<LevelManager>.Instance;
		string[] row = ((TextAsset)Resources.Load(levels.PathUnderAssets)).text.Split('\n')
			.First(line => line.Contains("\t" + MetagameProgress.P3_ReachedAlphaCentauri + "\t")).Split('\t');
		Transform level = Resources.Load<Transform>("Prefabs/Levels/" + row[2].Trim());
		foreach (SpawnPoint spawnPoint in level.GetComponentsInChildren<SpawnPoint>().Where(p => p.EnemyType.ToString() == row[3].Trim()).Take(int.Parse(row[4])))
			addPillar(level, spawnPoint.transform.localPosition);
	}

	/// <summary>A pillar that rises 5 over a second, lifting the enemy nearest it.</summary>
	private static void addPillar(Transform level, Vector3 localPosition) {
		using (Engine.PrefabScope()) {
			DramaticPillar pillar = blank<DramaticPillar>(Child(level, "DramaticPillar", localPosition).gameObject);
			pillar.PillarMover.gameObject.AddComponent<ITweenMover>();
			pillar.PillarMover.EndLocalPosition = new Vector3(0f, 5f, 0f);
			pillar.PillarMover.MoveHash.TimeToTravel = 1f;
			pillar.PillarMover.MoveHash.IsLocal = true;
			pillar.AlreadySeenOverrideHash.TimeToTravel = 0.3f;
			pillar.AlreadySeenOverrideHash.IsLocal = true;
		}
	}

	private static T blank<T>(GameObject gameObject) where T : MonoBehaviour {
		T component = gameObject.AddComponent<T>();
		BlankScene.Fill(component, gameObject.transform, true, 0);
		return component;
	}

	private static GameObject trigger(Transform parent) {
		Transform transform = Child(parent, "Trigger", Vector3.zero);
		transform.gameObject.AddComponent<BoxCollider>();
		return transform.gameObject;
	}
}
