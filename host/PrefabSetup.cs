using System;
using System.Collections.Generic;
using System.Linq;
using PicaVoxel;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The prefabs whose parts the code looks up after Instantiate, with just those parts and blank art: the player
/// (GameFlowManager.PlayerPrefab) and its character model (voxel body parts joined to their parents, sword, bow and
/// hammer models, the sword block area, the floor collider, the animators, the construction props); one enemy for each
/// EnemyType the level tables name, in EnemyFactory, with the AI controller its type uses; one level per prefab name of
/// the tables, holding its floor and a SpawnPoint for each enemy its rows name, returned by
/// Resources.Load("Prefabs/Levels/NAME"). Also the scene's parts the round runs through: the lift's tween proxy (an
/// ITweenMover outside the lift), its start, upgrade-room and arena stops and travel times, its enter trigger, the spawn
/// points of the start and upgrade rooms, the clone room beside the upgrade room, a Camera on the arena camera mover, a
/// Light on the light tweener, the floor arrows with their blinkers, and the rows of the endless result screen's
/// high-score table.
/// Call it after SaveDataSetup (it reads the level tables) and before PartsSetup and CombatSetup.
/// </summary>
public static class PrefabSetup {
	private const float VoxelSize = 0.1f;
	private static readonly Color _patternColor = new Color(0.9f, 0.1f, 0.1f);

	public static void Configure() {
		Dictionary<string, Dictionary<EnemyType, int>> levels = readLevelTables();
		Singleton<GameFlowManager>.Instance.PlayerPrefab = buildPlayer();

		EnemyFactory enemyFactory = Singleton<EnemyFactory>.Instance;
		List<EnemyType> types = levels.Values.SelectMany(l => l.Keys).Append(EnemyType.Swordsman1).Distinct().ToList();
		enemyFactory.Enemies = types.Select(t => new EnemyConfiguration { EnemyType = t, EnemyPrefab = buildEnemy(t) }).ToArray();
		foreach (KeyValuePair<string, Dictionary<EnemyType, int>> level in levels) Resources.Register("Prefabs/Levels/" + level.Key, buildLevel(level.Key, level.Value));

		configureArena();
	}

	/// <summary>For each level prefab name, the most enemies of each type that one of its rows names.</summary>
	private static Dictionary<string, Dictionary<EnemyType, int>> readLevelTables() {
		var levels = new Dictionary<string, Dictionary<EnemyType, int>>();
		LevelManager levelManager = Singleton<LevelManager>.Instance;
		foreach (string table in new[] { levelManager.PathUnderAssets, levelManager.EndlessPathUnderAssets }) {
			string prefabName = null;
			foreach (string line in ((TextAsset)Resources.Load(table)).text.Split('\n').Skip(1)) {
				string[] cells = line.TrimEnd('\r').Split('\t');
				if (cells.Length < 5) continue;
				if (cells[2].Trim().Length > 0) prefabName = cells[2].Trim();
				if (prefabName == null || cells[3].Trim().Length == 0) continue;
				if (!levels.TryGetValue(prefabName, out Dictionary<EnemyType, int> counts)) levels[prefabName] = counts = new Dictionary<EnemyType, int>();
				var type = (EnemyType)Enum.Parse(typeof(EnemyType), cells[3].Trim());
				counts[type] = Math.Max(counts.TryGetValue(type, out int n) ? n : 0, int.Parse(cells[4].Trim()));
			}
		}
		return levels;
	}

	// ---- characters ----

	private static FirstPersonMover buildPlayer() {
		using (Engine.PrefabScope()) {
			FirstPersonMover player = newMover("Player", buildCharacterModel(true));
			player.gameObject.AddComponent<PlayerInputController>();
			Transform camera = Child(player.CameraHolderTransform, "PlayerCamera", Vector3.zero);
			camera.gameObject.tag = "MainCamera";
			player.PlayerCamera = camera.gameObject.AddComponent<Camera>();
			PlayerCameraMover cameraMover = camera.gameObject.AddComponent<PlayerCameraMover>();
			cameraMover.CenteredCameraRoot = player.CameraHolderTransform;
			cameraMover.CameraRoot = player.CameraHolderTransform;
			player.CameraHolderAnimator = player.CameraHolderTransform.gameObject.AddComponent<Animator>();
			player.MaxSpeed = 6f;
			// In the engine a positive x tilt looks down, so the mouse moving up (invert off) tilts by -1.
			player.CursorRotationSpeedVertical = -1f;
			return player;
		}
	}

	private static Transform buildEnemy(EnemyType type) {
		using (Engine.PrefabScope()) {
			if (type == EnemyType.Spidertron6000) return buildMortarWalker(type);
			if (type == EnemyType.Spidertron5000 || type == EnemyType.SummonWalker) return buildSummonWalker(type);
			FirstPersonMover enemy = newMover(type.ToString(), buildCharacterModel(false));
			bool bowman = type.ToString().Contains("Bowman");
			bool hammer = type.ToString().StartsWith("Hammer");
			enemy.MaxSpeed = type.ToString().Contains("Sprinter") ? 7f : 4.5f;
			describe(enemy, type);
			var upgrades = enemy.gameObject.AddComponent<UpgradeCollection>();
			if (bowman) upgrades.EnemyUpgrades.Add(new UpgradeCollection.UpgradeLevel { UpgradeType = UpgradeType.BowUnlock, Level = 1 });
			if (hammer) upgrades.EnemyUpgrades.Add(new UpgradeCollection.UpgradeLevel { UpgradeType = UpgradeType.Hammer, Level = 1 });
			// The higher swordsman tier blocks swords, and its block knocks a sword aside hard and its strike overpowers a block.
			if (type == EnemyType.Swordsman2) {
				upgrades.EnemyUpgrades.Add(new UpgradeCollection.UpgradeLevel { UpgradeType = UpgradeType.BlockSwords, Level = 1 });
				upgrades.EnemyUpgrades.Add(new UpgradeCollection.UpgradeLevel { UpgradeType = UpgradeType.UnbalanceOpponent, Level = 2 });
			}
			if (bowman) {
				AIBowmanController ai = enemy.gameObject.AddComponent<AIBowmanController>();
				ai.MaxRangeToAttack = 30f;
				ai.HorzinotalCursorMovementPerRelativeRotation = 0.05f;
				ai.VerticalCursorMovementPerRelativeRotation = 0.05f;
				ai.WaitBetweenAttacks = range(2f, 4f);
				ai.WaitBetweenJumps = range(6f, 12f);
				ai.JumpKickFrequency = range(6f, 12f);
				ai.AttackDuration = range(1f, 2f);
				ai.AimHeightRange = range(0f, 0.5f);
				ai.StrafeDuration = range(0.5f, 1.5f);
				ai.WaitbetweenStrafes = range(2f, 4f);
				ai.AllowStrafing = true;
				ai.AllowMovingTowardsPlayer = true;
				ai.TargetDistanceToPlayer = range(8f, 14f);
				ai.TimeToStayAtTargetDistance = range(2f, 4f);
				ai.WaitbetweenJetpacks = range(10f, 20f);
				ai.WaitBetweenAimMeasurements = 0.2f;
			} else {
				AISwordsmanController ai = enemy.gameObject.AddComponent<AISwordsmanController>();
				ai.EquippedWeapon = hammer ? WeaponType.Hammer : WeaponType.Sword;
				ai.HorzinotalCursorMovementPerRelativeRotation = 0.05f;
				ai.WaitBetweenAttacks = range(1f, 2.5f);
				ai.WaitBetweenJumps = range(6f, 12f);
				ai.JumpKickFrequency = range(6f, 12f);
				ai.StrafeDuration = range(0.5f, 1.5f);
				ai.WaitbetweenStrafes = range(2f, 4f);
				ai.WaitbetweenJetpacks = range(10f, 20f);
				ai.AllowStrafing = true;
				ai.ClosestAllyRefreshInterval = 1f;
				ai.ClosestAllyMoveAwayDuration = 0.5f;
			}
			return enemy.transform;
		}
	}

	/// <summary>The summoning walker: head, torso and two legs, two minion spawn points beside it.</summary>
	private static Transform buildSummonWalker(EnemyType type) {
		SummonWalker walker = newWalker<SummonWalker>(type);
		walker.MaxSpeed = 2f;
		walker.MinionType = EnemyType.Swordsman1;
		walker.MinionSpawnPoints = new[] { Child(walker.transform, "MinionSpawnLeft", new Vector3(-2f, 0f, 1f)), Child(walker.transform, "MinionSpawnRight", new Vector3(2f, 0f, 1f)) };
		walker.gameObject.AddComponent<AISummonWalker>().SummonInterval = range(8f, 12f);
		walkerBody(walker.transform, walker.transform);
		return walker.transform;
	}

	/// <summary>The mortar walker: the walker's body, its head on a pivot that turns, the fire point on it looking 45 degrees up.</summary>
	private static Transform buildMortarWalker(EnemyType type) {
		MortarWalker walker = newWalker<MortarWalker>(type);
		walker.MaxSpeed = 2f;
		walker.Head = Child(walker.transform, "HeadPivot", new Vector3(0f, 1.5f, 0f));
		walkerBody(walker.transform, walker.Head);
		walker.FirePoint = Child(walker.Head, "FirePoint", new Vector3(0f, 0.4f, 0.3f));
		walker.FirePoint.localEulerAngles = new Vector3(-45f, 0f, 0f);
		AIMortarWalkerController ai = walker.gameObject.AddComponent<AIMortarWalkerController>();
		ai.HorzinotalCursorMovementPerRelativeRotation = 0.05f;
		ai.WaitBetweenAttacks = range(3f, 5f);
		ai.AimTimeBeforeAttack = range(1f, 2f);
		ai.RandomAimError = new Vector3(1f, 0f, 1f);
		ai.WaitBetweenAimMeasurements = 0.5f;
		ai.StrafeDuration = range(1f, 2f);
		ai.WaitbetweenStrafes = range(4f, 8f);
		ai.AllowStrafing = true;
		ai.AllowMovingTowardsPlayer = true;
		ai.TargetDistanceToPlayer = range(10f, 16f);
		ai.TimeToStayAtTargetDistance = range(3f, 6f);
		return walker.transform;
	}

	/// <summary>A walker of that type on its own object, with its rigidbody.</summary>
	private static T newWalker<T>(EnemyType type) where T : Character {
		var walkerObject = new GameObject(type.ToString());
		walkerObject.AddComponent<Rigidbody>();
		T walker = walkerObject.AddComponent<T>();
		describe(walker, type);
		return walker;
	}

	/// <summary>A walker's torso and legs, and its head under the given bone; environment blades cannot cut them.</summary>
	private static void walkerBody(Transform root, Transform headBone) {
		MechBodyPart torso = bodyPart(root, MechBodyPartType.Torso, new Vector3(-0.5f, 1f, -0.5f), 10, 5, 10, null);
		// The head stands in the same place under either bone (the root stands at the origin).
		bodyPart(headBone, MechBodyPartType.Head, new Vector3(-0.2f, 1.5f, -0.2f) - headBone.localPosition, 4, 3, 4, torso);
		bodyPart(root, MechBodyPartType.LeftLeg, new Vector3(-0.5f, 0f, -0.1f), 2, 10, 2, torso);
		bodyPart(root, MechBodyPartType.RightLeg, new Vector3(0.3f, 0f, -0.1f), 2, 10, 2, torso);
		foreach (MechBodyPart part in root.GetComponentsInChildren<MechBodyPart>()) part.CanBeDamagedByEnvironment = false;
	}

	private static void describe(Character character, EnemyType type) {
		character.CharacterType = type;
		character.CharacterName = type.ToString();
		character.SpawnID = type.ToString().ToLower();
		character.SpawnCost = 10 + 5 * (int)type;
		character.MaxLegsRotation = 45f;
		character.NumFramesToSumCursorMovements = 5;
	}

	/// <summary>A FirstPersonMover with its rigidbody, camera holder and movement values, wearing the given model.</summary>
	private static FirstPersonMover newMover(string name, CharacterModel model) {
		var moverObject = new GameObject(name);
		moverObject.AddComponent<Rigidbody>();
		FirstPersonMover mover = moverObject.AddComponent<FirstPersonMover>();
		mover.CharacterModelPrefab = model;
		mover.CameraHolderTransform = Child(mover.transform, "CameraHolder", new Vector3(0f, 1.5f, 0f));
		mover.NumFramesToSumCursorMovements = 5;
		mover.MaxLegsRotation = 45f;
		mover.AttackSpeed = 1f;
		mover.CursorRotationSpeedHorizontal = 1f;
		mover.CursorRotationSpeedVertical = 1f;
		mover.VelocityKnockbackOnImpact = 8f;
		mover.DistanceToKnockback = 1f;
		mover.ArrowRotationPerScrollWheelDelta = 10f;
		mover.MinCameraTilt = -60f;
		mover.MaxCameraTilt = 60f;
		mover.JumpVelocity = new Vector3(0f, 8f, 0f);
		mover.KickVelocityMagnitude = 8f;
		mover.KickedVelocityMagnitude = 12f;
		mover.KickedTimeToStayDown = 1.5f;
		mover.HammerIdleRightFractionPerRotation = 0.01f;
		mover.HammerIdleRightFractionPerMoveRight = 0.5f;
		return mover;
	}

	/// <summary>
	/// A voxel robot about 1.6 tall: legs under the spine, the torso on the spine with head and arms; the sword and
	/// hammer in the right hand, the bow in the left; only the sword shown.
	/// </summary>
	private static CharacterModel buildCharacterModel(bool withConstructionProps) {
		var modelObject = new GameObject("CharacterModel");
		CharacterModel model = modelObject.AddComponent<CharacterModel>();
		model.PatternColor = _patternColor;
		model.LegsTransform = Child(model.transform, "Legs", Vector3.zero);
		model.LegsAnimator = model.LegsTransform.gameObject.AddComponent<Animator>();
		model.SpineTransform = Child(model.transform, "Spine", Vector3.zero);
		model.TorsoTransform = Child(model.SpineTransform, "Torso", new Vector3(0f, 0.8f, 0f));
		model.UpperAnimator = model.TorsoTransform.gameObject.AddComponent<Animator>();
		// The receivers of the legs' and the upper body's animation events, beside their animators.
		model.LegsTransform.gameObject.AddComponent<MechLegsAnimator>().OwnerModel = model;
		model.TorsoTransform.gameObject.AddComponent<UpperBodyAnimator>().OwnerModel = model;
		model.FloorCollider = Child(model.LegsTransform, "FloorCollider", Vector3.zero);
		model.FloorCollider.gameObject.AddComponent<BoxCollider>();

		MechBodyPart torso = bodyPart(model.TorsoTransform, MechBodyPartType.Torso, new Vector3(-0.3f, 0f, -0.15f), 6, 5, 3, null);
		MechBodyPart spine = bodyPart(model.SpineTransform, MechBodyPartType.Spine, new Vector3(-0.2f, 0.6f, -0.1f), 4, 2, 2, torso);
		bodyPart(model.TorsoTransform, MechBodyPartType.Head, new Vector3(-0.15f, 0.5f, -0.15f), 3, 3, 3, torso);
		MechBodyPart leftArm = bodyPart(model.TorsoTransform, MechBodyPartType.LeftArm, new Vector3(-0.5f, 0f, -0.1f), 2, 5, 2, torso);
		MechBodyPart rightArm = bodyPart(model.TorsoTransform, MechBodyPartType.RightArm, new Vector3(0.3f, 0f, -0.1f), 2, 5, 2, torso);
		model.LowerLegLeft = Child(bodyPart(model.LegsTransform, MechBodyPartType.LeftLeg, new Vector3(-0.2f, 0f, -0.1f), 2, 6, 2, spine).transform, "LowerLegLeft", new Vector3(0.1f, 0.1f, 0.1f));
		model.LowerLegRight = Child(bodyPart(model.LegsTransform, MechBodyPartType.RightLeg, new Vector3(0f, 0f, -0.1f), 2, 6, 2, spine).transform, "LowerLegRight", new Vector3(0.1f, 0.1f, 0.1f));
		paintPattern(torso);

		Transform rightHand = Child(rightArm.transform, "RightHand", new Vector3(0.1f, 0f, 0.2f));
		Transform leftHand = Child(leftArm.transform, "LeftHand", new Vector3(0.1f, 0f, 0.2f));
		model.WeaponModels = new[] { buildSword(rightHand), buildBow(leftHand), buildHammer(rightHand) };
		model.WeaponModels[1].gameObject.SetActive(false);
		model.WeaponModels[2].gameObject.SetActive(false);
		model.ArrowHolder = Child(leftHand, "ArrowHolder", new Vector3(0f, 0f, 0.3f));
		model.ArrowHolder.gameObject.SetActive(false);

		model.JetpackVFX = Child(model.TorsoTransform, "JetpackVFX", new Vector3(0f, 0.2f, -0.3f)).gameObject.AddComponent<JetpackVFX>();
		model.JetpackVFX.FlameParticleSystems = new ParticleSystem[0];
		if (withConstructionProps) {
			model.ConstructionProps = Child(model.transform, "ConstructionProps", Vector3.zero).gameObject.AddComponent<ConstructionProps>();
			model.ConstructionProps.UpperConstructionController = new RuntimeAnimatorController { name = "UpperConstruction" };
			model.ConstructionProps.LowerConstructionController = new RuntimeAnimatorController { name = "LowerConstruction" };
		}
		return model;
	}

	/// <summary>The sword: a blade volume with its cut area (two edge points) and the block area the code finds.</summary>
	private static WeaponModel buildSword(Transform hand) {
		WeaponModel sword = weapon(hand, "Sword", WeaponType.Sword);
		Transform blade = bladeVolume(sword.transform, 1, 10, 1);
		SwordHitArea hitArea = blade.gameObject.AddComponent<SwordHitArea>();
		hitArea.EdgePoint1 = Child(blade, "EdgePoint1", new Vector3(0.05f, 0f, 0.05f));
		hitArea.EdgePoint2 = Child(blade, "EdgePoint2", new Vector3(0.05f, 1f, 0.05f));
		sword.MeleeImpactArea = hitArea;
		Transform blockArea = Child(blade, "SwordBlockArea", new Vector3(0.05f, 0.5f, 0.05f));
		blockArea.gameObject.AddComponent<BoxCollider>();
		blockArea.gameObject.AddComponent<SwordBlockArea>().SwordHitArea = hitArea;
		sword.PartsToDrop = new[] { blade };
		return sword;
	}

	private static WeaponModel buildHammer(Transform hand) {
		WeaponModel hammer = weapon(hand, "Hammer", WeaponType.Hammer);
		Transform head = bladeVolume(hammer.transform, 3, 3, 3);
		head.localPosition = new Vector3(-0.15f, 0.8f, -0.15f);
		HammerImpactMeleeArea impactArea = head.gameObject.AddComponent<HammerImpactMeleeArea>();
		impactArea.ImpactCenterPoint = Child(head, "ImpactCenterPoint", new Vector3(0.15f, 0.15f, 0.15f));
		impactArea.NumOfPieces = 3;
		hammer.MeleeImpactArea = impactArea;
		hammer.PartsToDrop = new[] { head };
		return hammer;
	}

	private static WeaponModel buildBow(Transform hand) {
		WeaponModel bow = weapon(hand, "Bow", WeaponType.Bow);
		bow.PartsToDrop = new[] { bladeVolume(bow.transform, 1, 8, 1) };
		return bow;
	}

	private static WeaponModel weapon(Transform hand, string name, WeaponType type) {
		WeaponModel weaponModel = Child(hand, name, Vector3.zero).gameObject.AddComponent<WeaponModel>();
		weaponModel.WeaponType = type;
		return weaponModel;
	}

	/// <summary>A weapon's voxel piece (a trigger volume, not a body part).</summary>
	private static Transform bladeVolume(Transform parent, int x, int y, int z) {
		Volume volume = volumeOn(Child(parent, "Volume", Vector3.zero), x, y, z, Color.gray);
		return volume.transform;
	}

	/// <summary>A body part: a solid volume of x*y*z voxels at the local position, joined to its parent part where they touch.</summary>
	private static MechBodyPart bodyPart(Transform bone, MechBodyPartType type, Vector3 localPosition, int x, int y, int z, MechBodyPart parentPart) {
		Transform partTransform = Child(bone, type.ToString(), localPosition);
		volumeOn(partTransform, x, y, z, Color.white);
		MechBodyPart part = partTransform.gameObject.AddComponent<MechBodyPart>();
		part.PartType = type;
		part.ParentConnection = new BodyPartConnection();
		if (parentPart != null) connect(part, parentPart);
		return part;
	}

	private static Volume volumeOn(Transform transform, int x, int y, int z, Color color) {
		Volume volume = transform.gameObject.AddComponent<Volume>();
		volume.XSize = x;
		volume.YSize = y;
		volume.ZSize = z;
		volume.VoxelSize = VoxelSize;
		Frame frame = volume.GetCurrentFrame();
		for (int i = 0; i < frame.Voxels.Length; i++) frame.Voxels[i] = new Voxel { State = VoxelState.Active, Color = color };
		return volume;
	}

	/// <summary>The joint: each voxel of the child next to (one voxel away from) a voxel of the parent, pairwise.</summary>
	private static void connect(MechBodyPart childPart, MechBodyPart parentPart) {
		BodyPartConnection connection = childPart.ParentConnection;
		connection.ParentBodyPart = parentPart;
		connection.ChildBodyPart = childPart;
		Frame childFrame = childPart.GetComponent<Volume>().GetCurrentFrame();
		Frame parentFrame = parentPart.GetComponent<Volume>().GetCurrentFrame();
		Vector3[] steps = { Vector3.up, Vector3.down, Vector3.left, Vector3.right, Vector3.forward, Vector3.back };
		for (int x = 0; x < childFrame.XSize; x++) for (int y = 0; y < childFrame.YSize; y++) for (int z = 0; z < childFrame.ZSize; z++) {
			foreach (Vector3 step in steps) {
				Vector3 neighbour = childFrame.GetVoxelWorldPosition(x, y, z) + step * VoxelSize;
				if (parentFrame.GetVoxelAtWorldPosition(neighbour) == null) continue;
				connection.PositionsInChild.Add(childFrame.GetArrayIndex(x, y, z));
				connection.PositionsInParent.Add(parentFrame.GetArrayIndex(parentFrame.GetVoxelArrayPosition(neighbour)));
			}
		}
	}

	/// <summary>The chest stripe in the pattern colour, which the human's favourite colour replaces.</summary>
	private static void paintPattern(MechBodyPart torso) {
		Frame frame = torso.GetComponent<Volume>().GetCurrentFrame();
		for (int x = 0; x < frame.XSize; x++) frame.SetVoxelAtArrayPosition(x, 2, 0, new Voxel { State = VoxelState.Active, Color = _patternColor });
	}

	// ---- levels ----

	/// <summary>A level: its floor (an Environment collider, named ArenaFloor) and one SpawnPoint per enemy, on a circle 10 units around the arena's centre.</summary>
	private static Transform buildLevel(string name, Dictionary<EnemyType, int> counts) {
		using (Engine.PrefabScope()) {
			Transform level = new GameObject(name).transform;
			Transform floor = Child(level, "ArenaFloor", new Vector3(0f, -0.5f, 10f));
			floor.localScale = new Vector3(40f, 1f, 40f);
			floor.gameObject.tag = "Environment";
			floor.gameObject.AddComponent<BoxCollider>();
			List<EnemyType> slots = counts.SelectMany(c => Enumerable.Repeat(c.Key, c.Value)).ToList();
			for (int i = 0; i < slots.Count; i++) {
				float angle = Mathf.PI * 2f * i / slots.Count;
				Child(level, "SpawnPoint" + slots[i], new Vector3(Mathf.Sin(angle) * 10f, 0f, 10f + Mathf.Cos(angle) * 10f)).gameObject.AddComponent<SpawnPoint>().EnemyType = slots[i];
			}
			return level;
		}
	}

	// ---- the lift, the arena camera and light ----

	private static void configureArena() {
		ArenaLift lift = Singleton<ArenaLiftManager>.Instance.Lift;
		// The stops and the proxy stand in the world, not on the lift that moves to them.
		foreach (Transform stop in new[] { lift.StartPosition, lift.UpgradeRoomPosition, lift.UpPosition, lift.TweenProxy }) stop.SetParent(null, true);
		lift.StartPosition.position = new Vector3(0f, -40f, -10f);
		lift.UpgradeRoomPosition.position = new Vector3(0f, -20f, 0f);
		lift.UpPosition.position = Vector3.zero;
		lift.MoveUpHash.TimeToTravel = 4f;
		lift.MoveUpFromStartHash.TimeToTravel = 6f;
		lift.MoveDownHash.TimeToTravel = 4f;
		lift.TweenProxy.gameObject.AddComponent<ITweenMover>();
		lift.ExitTrigger.Lift = lift;
		lift.ExitTrigger.gameObject.AddComponent<BoxCollider>();
		Transform enterTrigger = Child(lift.transform, "ArenaLiftEnterTrigger", Vector3.zero);
		enterTrigger.gameObject.AddComponent<BoxCollider>();
		enterTrigger.gameObject.AddComponent<ArenaLiftEnterTrigger>().Lift = lift;

		GameFlowManager gameFlow = Singleton<GameFlowManager>.Instance;
		gameFlow.StartRoomSpawnPoint.position = lift.StartPosition.position + new Vector3(0f, 0f, -3f);
		gameFlow.UpgradeRoomSpawnPoint.position = lift.UpgradeRoomPosition.position + new Vector3(0f, 0f, -3f);
		// The clone room beside the upgrade room: clones come out of its door and line up along it, facing the lift.
		CloneArea cloneRoom = Singleton<CloneManager>.Instance.CloneArea;
		cloneRoom.transform.position = lift.UpgradeRoomPosition.position + new Vector3(8f, 0f, -3f);
		cloneRoom.PlayerEndPoint.localPosition = new Vector3(-3f, 0f, 2f);
		cloneRoom.DistanceBetweenClones = new Vector3(0f, 0f, -1.5f);
		cloneRoom.CloneRotation = new Vector3(0f, -90f, 0f);

		ArenaCameraManager cameras = Singleton<ArenaCameraManager>.Instance;
		cameras.ArenaCameraMover.gameObject.AddComponent<Camera>();
		ArenaLightManager lights = Singleton<ArenaLightManager>.Instance;
		lights.DirectionalLight = lights.DirectionalLightTweener.gameObject.AddComponent<Light>();

		// The floor arrows ArenaArrowManager shows: to the lift in the start room and the arena, to the arena or the
		// upgrades in the upgrade room; each row blinks.
		ArenaArrowManager arrows = Singleton<ArenaArrowManager>.Instance;
		arrows.TopGotoArenaArrows = new[] { arrowRow(arrows.transform, "TopGotoArenaArrows", gameFlow.StartRoomSpawnPoint.position) };
		arrows.TopGotoElevatorArrows = new[] { arrowRow(arrows.transform, "TopGotoElevatorArrows", new Vector3(0f, 0f, 3f)) };
		arrows.UpgradeRoomGoToArenaArrows = new[] { arrowRow(arrows.transform, "UpgradeRoomGoToArenaArrows", gameFlow.UpgradeRoomSpawnPoint.position) };
		arrows.UpgradeRoomGoToUpgradeArrows = new[] { arrowRow(arrows.transform, "UpgradeRoomGoToUpgradeArrows", gameFlow.UpgradeRoomSpawnPoint.position + new Vector3(-3f, 0f, 0f)) };

		// The endless result screen's high-score table: five rows, and the row for a score below them.
		EndlessResultScreen results = Singleton<GameUIRoot>.Instance.EndlessResultScreen;
		results.HighScoreDisplays = Enumerable.Range(1, 5).Select(i => highScoreRow(results.transform, "HighScoreRow" + i)).ToArray();
		results.NotTopDisplay.gameObject.AddComponent<Animator>();
	}

	/// <summary>Three ground arrows in a row, of which ArrowBlinker lights every third, moving on every 0.3 s.</summary>
	private static GameObject arrowRow(Transform parent, string name, Vector3 position) {
		ArrowBlinker blinker = Child(parent, name, Vector3.zero).gameObject.AddComponent<ArrowBlinker>();
		blinker.transform.position = position;
		blinker.NumNotActiveBetweenActives = 3;
		blinker.TimeToGlowChange = 0.3f;
		blinker.Arrows = new List<GroundArrow>();
		Material lit = new Material { name = "ArrowLit" }, dark = new Material { name = "ArrowDark" };
		for (int i = 0; i < 3; i++) {
			GroundArrow arrow = Child(blinker.transform, "GroundArrow" + i, new Vector3(0f, 0f, i)).gameObject.AddComponent<GroundArrow>();
			arrow.gameObject.AddComponent<Renderer>();
			arrow.ActiveMaterial = lit;
			arrow.InactiveMaterial = dark;
			blinker.Arrows.Add(arrow);
		}
		return blinker.gameObject;
	}

	private static EndlessHighScoreDisplay highScoreRow(Transform table, string name) {
		EndlessHighScoreDisplay row = Child(table, name, Vector3.zero).gameObject.AddComponent<EndlessHighScoreDisplay>();
		row.gameObject.AddComponent<Animator>();
		row.LevelReachedLabel = Child(row.transform, "LevelReachedLabel", Vector3.zero).gameObject.AddComponent<Text>();
		row.HumanNameLabel = Child(row.transform, "HumanNameLabel", Vector3.zero).gameObject.AddComponent<Text>();
		row.WaitBeforeShowingPlayerName = 1f;
		return row;
	}

	// ---- helpers ----

	private static MinMaxRange range(float min, float max) => new MinMaxRange { Min = min, Max = max };

	public static Transform Child(Transform parent, string name, Vector3 localPosition) {
		Transform transform = new GameObject(name).transform;
		transform.SetParent(parent, false);
		transform.localPosition = localPosition;
		return transform;
	}

	/// <summary>A prefab (outside the scene) holding T and the given parts, its blank fields filled as the scene loader does.</summary>
	public static T Prefab<T>(string name, bool isUi, params Type[] parts) where T : Component {
		using (Engine.PrefabScope()) {
			GameObject prefabObject = isUi ? new GameObject(name, typeof(RectTransform)) : new GameObject(name);
			foreach (Type part in parts) prefabObject.AddComponent(part);
			T main = prefabObject.AddComponent<T>();
			foreach (MonoBehaviour component in prefabObject.GetComponents<MonoBehaviour>()) BlankScene.Fill(component, prefabObject.transform, true, 0);
			return main;
		}
	}
}
