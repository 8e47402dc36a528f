/*
 * Exercises combat inside the running game. Each test boots and starts a game through the title
 * screen or PlayToRound, then drives it with action lines or direct calls. The helpers carry what
 * tests share: part finds a body part by type, chunk gives the collider a blade touches, voxels
 * counts what is left of a part, startGame pins the level's one swordsman at the origin, and
 * strike plays a sword swing against a part. Afterwards the tests read voxel counts, animator
 * states, positions, energy and events heard through the global event manager.
 */
using System.Collections.Generic;
using System.Linq;
using PicaVoxel;
using UnityEngine;
using Xunit;

/// <summary>
/// Upgrades, melee, projectiles, enemy AI and arena hazards, run through the game's own code. Where only the physics
/// engine or an animation would call the game (a trigger touched, a swing's animation event, a blade moved), the test
/// makes that call.
/// </summary>
public class CombatTests : GameTest {
	/// <summary>
	/// Takes the first match in the owner's children and throws when the owner has no part of that
	/// type.
	/// </summary>
	private static MechBodyPart part(Component owner, MechBodyPartType type) => owner.GetComponentsInChildren<MechBodyPart>().First(p => p.PartType == type);

	/// <summary>
	/// Returns the collider on the part's first voxel chunk, which is what blade and projectile
	/// touches are sent with here.
	/// </summary>
	private static Collider chunk(MechBodyPart bodyPart) => bodyPart.GetComponentInChildren<Chunk>().GetComponent<Collider>();

	/// <summary>
	/// Counts only active voxels in the current frame, so a cut lowers it, and severed debris is
	/// counted in its own volume.
	/// </summary>
	private static int voxels(MechBodyPart bodyPart) => bodyPart.GetComponent<Volume>().GetCurrentFrame().Voxels.Count(v => v.Active);

	/// <summary>An endless game: the player in the start room, the level's swordsman moved to the origin facing +z, its AI off.</summary>
	private (FirstPersonMover player, FirstPersonMover enemy) startGame() {
		Boot();
		Do("call TitleScreenUI.OnPlayEndlessButtonClicked", "wait 2");
		// Single throws unless the level spawned exactly one enemy.
		var enemy = (FirstPersonMover)Singleton<CharacterTracker>.Instance.GetEnemyCharacters().Single();
		enemy.transform.position = Vector3.zero;
		enemy.transform.eulerAngles = Vector3.zero;
		Do("wait 0.1");
		return (Singleton<CharacterTracker>.Instance.GetPlayer(), enemy);
	}

	/// <summary>A sword swing: its animation event turns damage on, the blade moves in one physics step and touches the part on its way.</summary>
	private void strike(FirstPersonMover attacker, MechBodyPart target, Quaternion bladeRotation, Vector3 from, Vector3 to) {
		SwordHitArea sword = attacker.GetComponentInChildren<SwordHitArea>();
		// The order matters. The swing starts first so damage is on, then the blade is placed at
		// the start and a step passes, so the later move to the end is one step's travel.
		attacker.GetCharacterModel().OnSwordSwingStarted();
		sword.transform.rotation = bladeRotation;
		sword.transform.position = from;
		Do("wait 0.05");
		sword.SendMessage("OnTriggerEnter", chunk(target));
		sword.transform.position = to;
		Do("wait 0.05");
	}

	[Fact]
	public void BuyingAnUpgrade_SpendsThePoint_SavesTheLevel_AndChangesThePlayer() {
		FirstPersonMover player = startGame().player;
		var bought = new List<UpgradeDescription>();
		int closed = 0;
		Singleton<GlobalEventManager>.Instance.AddEventListener<UpgradeDescription>("UpgradeCompleted", bought.Add);
		Singleton<GlobalEventManager>.Instance.AddEventListener("UpgradeUIClosed", () => closed++);
		// One skill point buys Energy Capacity, so Bow Unlock finds no point left and only one
		// UpgradeCompleted arrives.
		Do("call UpgradeManager.IncreaseSkillPoints", "call UpgradeUI.Show", "call UpgradeUI.OnUpgradeButtonClicked EnergyCapacity",
			"call UpgradeUI.OnUpgradeButtonClicked BowUnlock", "call UpgradeUI.OnCloseButtonClicked", "wait 0.1");

		Assert.Equal("Energy Capacity", Assert.Single(bought).UpgradeName);
		Assert.Equal(1, closed);
		Assert.Equal(0, Singleton<UpgradeManager>.Instance.GetAvailableSkillPoints());
		Assert.Equal(0, Singleton<UpgradeManager>.Instance.GetPlayerUpgradeLevel(UpgradeType.BowUnlock));
		Assert.Equal(2, player.GetEnergySource().GetMaxEnergy());

		// startGame boots again, so the level and max energy below come from what was saved.
		startGame();
		Assert.Equal(1, Singleton<UpgradeManager>.Instance.GetPlayerUpgradeLevel(UpgradeType.EnergyCapacity));
		Assert.Equal(2, Singleton<CharacterTracker>.Instance.GetPlayer().GetEnergySource().GetMaxEnergy());
	}

	[Fact]
	public void SwordStrikeThroughTheHead_CutsItsVoxels_ThrowsOffItsTop_AndKillsCreditingTheStriker() {
		var (player, enemy) = startGame();
		var killed = new List<Character>();
		Singleton<GlobalEventManager>.Instance.AddEventListener<Character>("CharacterKilled", killed.Add);
		MechBodyPart head = part(enemy, MechBodyPartType.Head);

		// Turned -90 about z the blade lies flat, and sweeping it from z -0.5 to 0.5 at height 1.5
		// crosses the head front to back. The head keeps 9 voxels, and the cut-off top, also 9,
		// flies off as debris.
		strike(player, head, Quaternion.Euler(0f, 0f, -90f), new Vector3(-0.5f, 1.5f, -0.5f), new Vector3(-0.5f, 1.5f, 0.5f));

		Assert.Equal(9, voxels(head));
		SeveredBodyPart debris = Assert.Single(Object.FindObjectsOfType<SeveredBodyPart>());
		Assert.Equal(9, voxels(debris.RootBodyPart));
		Assert.False(enemy.IsAlive());
		Assert.Same(player, enemy.GetKiller());
		// The kill event fires exactly once, for this enemy.
		Assert.Equal(new Character[] { enemy }, killed);
	}

	[Fact]
	public void SwordClash_OnlyABlockerBlocks_Swordsman2sBlockKnocksTheStrikerAside_AndItsStrikeOverpowersABlock() {
		var (player, _) = startGame();
		// A Swordsman1's block area does not block: no block sound is printed and the player's
		// swing goes on.
		Assert.DoesNotContain("SwordBlocks", Printed("call CharacterModel.OnSwordSwingStarted", "touch SwordBlockArea Swordsman1(Clone)/SwordBlockArea"));
		Assert.True(player.IsSwingingMeleeWeapon());

		// Loading Gold1 brings in a Swordsman2, whose block area does stop the swing.
		Do("call GameDataManager.SetCurrentLevelID Gold1", "call LevelManager.CleanUpLevel", "call LevelManager.SpawnCurrentLevel", "wait 0.1");
		var swordsman2 = GameObject.Find("Swordsman2(Clone)").GetComponent<FirstPersonMover>();
		Assert.Contains("[sound] SwordBlocks", Printed("touch SwordBlockArea Swordsman2(Clone)/SwordBlockArea"));
		Assert.False(player.IsSwingingMeleeWeapon());
		// Holding attack right after being blocked does not ready a strike; once the upper body is
		// back in sword idle, it does.
		Do("call FirstPersonMover.SetAttackKeyDown true", "wait 0.1");
		Assert.NotEqual("ReadyStrike", player.GetCharacterModel().UpperAnimator.PlayedState);
		Do("call CharacterModel.PlayUpper Idle.Idle_Sword", "wait 0.1");
		Assert.Equal("ReadyStrike", player.GetCharacterModel().UpperAnimator.PlayedState);

		// Even with Block Swords bought, Swordsman2's swing touching the player's block area keeps
		// going and knocks the player's sword aside.
		Do("call CharacterModel.PlayUpper Idle.Idle_Sword", "call FirstPersonMover.SetAttackKeyDown false", "wait 0.1",
			"call UpgradeManager.IncreaseSkillPoints", "call UpgradeManager.BuyUpgrade BlockSwords",
			"call Swordsman2(Clone)/CharacterModel.OnSwordSwingStarted", "touch Swordsman2(Clone)/SwordBlockArea Player(Clone)/SwordBlockArea");
		Assert.True(swordsman2.IsSwingingMeleeWeapon());
		Assert.StartsWith("KnockAwaySword", player.GetCharacterModel().UpperAnimator.PlayedState);
	}

	[Fact]
	public void CuttingEveryJointVoxel_SeversTheArmAsGarbage_AndItsOwnerLivesOn() {
		var (player, enemy) = startGame();
		MechBodyPart torso = part(enemy, MechBodyPartType.Torso);
		MechBodyPart leftArm = part(enemy, MechBodyPartType.LeftArm);

		// Down through the torso's column beside the left arm.
		strike(player, torso, Quaternion.identity, new Vector3(-0.3f, 0.6f, -0.5f), new Vector3(-0.3f, 0.6f, 0.5f));

		// The cut takes the torso column holding every voxel of the left arm's joint, leaving 75
		// in the torso. The arm loses its owner and becomes garbage, while the right arm stays on
		// a living, damaged enemy.
		Assert.Equal(75, voxels(torso));
		Assert.True(leftArm.ParentConnection.HasBeenSevered());
		Assert.Null(leftArm.GetOwner());
		Assert.Equal(GarbageState.ReadyToCollect, leftArm.GetComponentInParent<GarbageTarget>().State);
		Assert.Same(enemy, part(enemy, MechBodyPartType.RightArm).GetOwner());
		Assert.True(enemy.IsAlive());
		Assert.True(enemy.IsDamaged(MechBodyPartType.LeftArm));
	}

	[Fact]
	public void AFloatingIslandSmallerThanTwoIslandsWithChildren_IsSplitOffOnce() {
		var (_, enemy) = startGame();
		MechBodyPart torso = part(enemy, MechBodyPartType.Torso);
		Frame frame = torso.GetComponent<Volume>().GetCurrentFrame();
		// Turns a flat voxel index into a point with x fastest. In a 4 × 5 frame, index 25 is (1,
		// 1, 1): 25 % 4 = 1, 25 / 4 % 5 = 1 and 25 / 20 = 1.
		PicaVoxelPoint point(int i) => new PicaVoxelPoint(i % frame.XSize, i / frame.XSize % frame.YSize, i / (frame.XSize * frame.YSize));
		// Islands: one joint voxel of the head, the left arm's joint voxels, and all the rest.
		int headJoint = part(enemy, MechBodyPartType.Head).ParentConnection.PositionsInParent[0];
		List<int> armJoints = part(enemy, MechBodyPartType.LeftArm).ParentConnection.PositionsInParent;
		// The third island takes every other index, active or not.
		var islands = new List<List<PicaVoxelPoint>> { new List<PicaVoxelPoint> { point(headJoint) }, armJoints.Select(point).ToList(),
			Enumerable.Range(0, frame.Voxels.Length).Where(i => i != headJoint && !armJoints.Contains(i)).Select(point).ToList() };

		// Three islands go in, and the asserts expect exactly two severed pieces, neither of them
		// empty.
		torso.DisconnectSegmentsAfterCut(islands, 1, Vector3.up);

		SeveredBodyPart[] pieces = Object.FindObjectsOfType<SeveredBodyPart>();
		Assert.Equal(2, pieces.Length);
		Assert.All(pieces, debris => Assert.NotEqual(0, voxels(debris.RootBodyPart)));
	}

	[Fact]
	public void KickWithKickPower_LandsThroughTheLegsProbe_AndKnocksTheEnemyDownHarder() {
		var (player, enemy) = startGame();
		// Two points buy the kick and Kick Power. Kicking and touching the swordsman's collider
		// before the leg probe is armed knocks nothing down.
		Do("call UpgradeManager.IncreaseSkillPoints", "call UpgradeManager.IncreaseSkillPoints", "call UpgradeUI.OnUpgradeButtonClicked KickUnlock",
			"call UpgradeUI.OnUpgradeButtonClicked KickPower", "key Mouse1", "touch KickTriggerProbe AISwordsmanController");
		Assert.False(enemy.IsOnFloorFromKick());
		Do("call MechLegsAnimator.EnableRightLegKickProbe", "touch KickTriggerProbe AISwordsmanController");
		Assert.True(enemy.IsOnFloorFromKick());
		// With Kick Power the knock is 1.5 times the enemy's set kick speed, checked to three
		// decimals.
		Assert.Equal(1.5f * enemy.KickedVelocityMagnitude, enemy.GetComponent<Rigidbody>().velocity.magnitude, 3);
	}

	[Fact]
	public void BlockArrowsUpgrade_DeflectsAnArrowAtTheNearestEnemy_WhichItCuts_ThenTheArrowGoesBackToItsPool() {
		var (player, enemy) = startGame();
		// Two points buy two levels of Block Arrows.
		Do("call UpgradeManager.IncreaseSkillPoints", "call UpgradeManager.IncreaseSkillPoints",
			"call UpgradeUI.OnUpgradeButtonClicked BlockArrows", "call UpgradeUI.OnUpgradeButtonClicked BlockArrows");
		player.transform.position = new Vector3(0f, 0f, -10f);
		player.transform.eulerAngles = Vector3.zero;
		MechBodyPart torso = part(enemy, MechBodyPartType.Torso);
		ArrowProjectile arrow = Singleton<ProjectileManager>.Instance.CreateInactiveArrow();
		// From (4, 1.2, -4) along (-4, 0, -6), the arrow's x and z reach (0, -10) after one full
		// length of that vector. That is where the player stands facing it, with the enemy as its
		// shooter.
		arrow.StartFlying(new Vector3(4f, 1.2f, -4f), new Vector3(-4f, 0f, -6f).normalized, false, enemy);
		Do("wait 0.1");

		// Touching the player's sword block area turns the arrow, which must then point within 1°
		// of the enemy's chest.
		arrow.SendMessage("OnTriggerEnter", player.GetComponentInChildren<SwordBlockArea>().GetComponent<Collider>());

		Assert.InRange(Vector3.Angle(enemy.GetCenterOfChestPosition() - arrow.transform.position, arrow.transform.forward), 0f, 1f);
		// The loop runs 30 frames of 0.0167 s, about half a second. Whenever the arrow is within
		// 1.5 of the torso, the blade-cut touch is sent by hand.
		for (int i = 0; i < 30; i++) {
			if (Vector3.Distance(arrow.transform.position, torso.transform.position) < 1.5f) arrow.BladeCutArea.SendMessage("OnTriggerEnter", chunk(torso));
			Do("wait 0.0167");
		}
		// The torso must be cut but not gone: between 1 and 89 voxels.
		Assert.InRange(voxels(torso), 1, 89);
		Do("wait 4");
		Assert.False(arrow.gameObject.activeSelf);
		// After 4 s the arrow is inactive, and the next arrow asked for is that same object,
		// reused from the pool.
		Assert.Same(arrow, Singleton<ProjectileManager>.Instance.CreateInactiveArrow());
	}

	[Fact]
	public void SwordsmanAI_DoesNothingBeforeTheRound_ThenAttacksThePlayerInReach() {
		var (player, enemy) = startGame();
		// The player stands 2 units in front, yet before the round the swordsman neither readies a
		// strike nor leaves the origin.
		player.transform.position = new Vector3(0f, 0f, 2f);
		Do("wait 3");
		Assert.NotEqual("ReadyStrike", enemy.GetCharacterModel().UpperAnimator.PlayedState);
		Assert.Equal(Vector3.zero, enemy.transform.position);

		Do("touch ArenaLiftEnterTrigger", "wait 7", "call TutorialOverlay.OnOKClicked");
		// After the lift and tutorial, the player is put 2 units in front again, and within 3 s
		// the swordsman readies a strike.
		player.transform.position = enemy.transform.position + enemy.transform.forward * 2f;
		Do("wait 3");
		Assert.Equal("ReadyStrike", enemy.GetCharacterModel().UpperAnimator.PlayedState);
	}

	[Fact]
	public void FloorSpikePanel_SteppedOn_RaisesASpikeThatCutsTheFoot_AndThrowsTheCharacterUp() {
		FirstPersonMover enemy = startGame().enemy;
		MechBodyPart leg = part(enemy, MechBodyPartType.LeftLeg);
		// The level's panel, moved so that its first spike rises through the enemy's left foot.
		FloorSpikePanel panel = The<FloorSpikePanel>();
		// The first spike's local z is subtracted so that this spike, not the panel's origin, ends
		// at z 0.05.
		panel.transform.position = new Vector3(0f, 0f, 0.05f - panel.Spikes[0].transform.localPosition.z);
		BladeCutArea blade = panel.Spikes[0].GetComponent<BladeCutArea>();

		// The enemy stepping on the panel raises the spikes; for 20 frames the spike's blade touch
		// is sent to the left leg by hand.
		Do("touch FloorSpikePanel AISwordsmanController");
		for (int i = 0; i < 20; i++) {
			blade.SendMessage("OnTriggerEnter", chunk(leg));
			Do("wait 0.0167");
		}

		// The foot is cut but not gone, the enemy reacts and is thrown above 0.3, and the spike's
		// damage is off again by the end.
		Assert.InRange(voxels(leg), 1, 23);
		Assert.StartsWith("HitReaction", enemy.GetCharacterModel().UpperAnimator.PlayedState);
		Assert.True(enemy.transform.position.y > 0.3f);
		Assert.False(blade.IsDamageActive());
	}

	[Fact]
	public void MortarWalkersShell_LandsAndExplodes_IntoShrapnelThatCuts() {
		// The Titanium2 round is expected to fire a mortar within 6 s.
		PlayToRound("OnPlayEndlessButtonClicked", "call GameDataManager.SetCurrentLevelID Titanium2", "call LevelManager.CleanUpLevel", "call LevelManager.SpawnCurrentLevel");
		Assert.Contains("MortarFire", Printed("wait 6"));
		MortarProjectile shell = The<MortarProjectile>();

		// Touching the floor lands the shell; within 1.1 s it explodes, goes inactive and leaves
		// six bullet projectiles as shrapnel.
		string landed = Printed("touch MortarProjectile ArenaFloor", "wait 1.1");
		Assert.Contains("MortarProjectileLand", landed);
		Assert.Contains("MortarExplosion", landed);
		Assert.False(shell.gameObject.activeSelf);
		Assert.Equal(6, Object.FindObjectsOfType<BulletProjectile>().Length);

		// The player stands where a piece flies.
		FirstPersonMover player = Singleton<CharacterTracker>.Instance.GetPlayer();
		MechBodyPart torso = part(player, MechBodyPartType.Torso);
		Frame frame = torso.GetComponent<Volume>().GetCurrentFrame();
		// The player is shifted by the gap between a shrapnel piece and torso voxel (3, 2, 1), so
		// that voxel sits where the piece is.
		player.transform.position += The<BulletProjectile>().transform.position - frame.GetVoxelWorldPosition(3, 2, 1);
		Do("touch BulletProjectile Player(Clone)/Torso", "wait 0.05");
		Assert.InRange(voxels(torso), 1, 89);
	}

	[Fact]
	public void PredictiveAiming_OfTheBowmanAndTheMortarWalker_LeadsAPlayerWhoKeepsMoving() {
		FirstPersonMover player = startGame().player;
		player.transform.position = new Vector3(0f, 0f, 20f);
		var bowman = Singleton<EnemyFactory>.Instance.SpawnEnemy(EnemyType.Bowman1, new Vector3(-3f, 0f, 0f), player.transform.position).GetComponent<AIBowmanController>();
		var walker = Singleton<EnemyFactory>.Instance.SpawnEnemy(EnemyType.Spidertron6000, new Vector3(3f, 0f, 0f), player.transform.position).GetComponent<AIMortarWalkerController>();
		Do("wait 0.1");
		// Movement and random aim error are off, and the walker's timing is fixed at 3 s between
		// attacks and 2 s of aiming, leaving prediction as the only source of lead.
		bowman.AllowStrafing = bowman.AllowMovingTowardsPlayer = walker.AllowStrafing = walker.AllowMovingTowardsPlayer = false;
		bowman.UsePredictiveAiming = walker.UsePredictiveAiming = true;
		bowman.RandomAimError = walker.RandomAimError = Vector3.zero;
		walker.WaitBetweenAttacks = new MinMaxRange { Min = 3f, Max = 3f };
		walker.AimTimeBeforeAttack = new MinMaxRange { Min = 2f, Max = 2f };
		bowman.enabled = walker.enabled = true;

		// The player runs to the right at 5 a second; in the walker's aim window both aim ahead of it.
		for (int i = 0; i < 150; i++) {
			player.transform.position += new Vector3(5f * Actions.FrameTime, 0f, 0f);
			Do("wait " + Actions.FrameTime);
		}
		// Gives the yaw from a shooter to the player from x and z. From (-3, 0, 0) to (2, 0, 20)
		// it is atan2(5, 20), about 14°.
		float bearing(Component from) => Mathf.Atan2(player.transform.position.x - from.transform.position.x, player.transform.position.z - from.transform.position.z) * Mathf.Rad2Deg;
		// A positive DeltaAngle means the shooter faces past the player toward +x, the way the
		// player runs. The bowman must lead by 1° to 20°, and the walker's head by 1° to 60°.
		Assert.InRange(Mathf.DeltaAngle(bearing(bowman), bowman.transform.eulerAngles.y), 1f, 20f);
		Assert.InRange(Mathf.DeltaAngle(bearing(walker), walker.GetComponent<MortarWalker>().Head.eulerAngles.y), 1f, 60f);
	}

	[Fact]
	public void GarbageRobots_AnArrivalMayChainTheNextMove_AndAnotherEscapeRobotTakesThePlayerWhenTheChaserDies() {
		PlayToRound("OnPlayStoryButtonClicked", "call GameDataManager.SetCurrentLevelID Story7", "call LevelManager.CleanUpLevel", "call LevelManager.SpawnCurrentLevel");
		var robot = Singleton<EnemyFactory>.Instance.SpawnEnemy(Singleton<GarbageManager>.Instance.CleanerRobotPrefab, new Vector3(0f, 5f, 0f), Vector3.zero).GetComponent<GarbageRobot>();
		var arrivals = new List<string>();
		// The first arrival callback sets the next target itself, so both arrivals must come in
		// order within 2 s.
		robot.SetTargetMovePosition(new Vector3(3f, 5f, 0f), () => {
			arrivals.Add("first");
			robot.SetTargetMovePosition(new Vector3(3f, 5f, 3f), () => arrivals.Add("second"));
		});
		Do("wait 2");
		Assert.Equal(new[] { "first", "second" }, arrivals);

		int pickedUp = 0;
		Singleton<GlobalEventManager>.Instance.AddEventListener("EscapeBotPickedUpPlayer", () => pickedUp++);
		// Killing all enemies brings three escape robots. Killing robots[0] must still end in
		// exactly one pickup.
		Do("call DebugMenu.OnKillAllEnemiesClicked", "wait 2.1");
		List<Character> robots = Singleton<CharacterTracker>.Instance.GetAllLivingCharactersOfType(EnemyType.EscapeGarbageRobot);
		Assert.Equal(3, robots.Count);
		robots[0].Kill(null);
		Do("wait 8");
		Assert.Equal(1, pickedUp);
	}

	[Fact]
	public void FalloutCatcher_PutsFallenCharactersBack_AndTheGarbageRoomsBelt_CarriesWhatLiesOnIt() {
		PlayToRound("OnPlayEndlessButtonClicked");
		FirstPersonMover player = Singleton<CharacterTracker>.Instance.GetPlayer();
		Character enemy = Singleton<CharacterTracker>.Instance.GetEnemyCharacters().Single();
		// Both characters are dropped to y -30, with the player falling at 20 a second.
		player.transform.position = enemy.transform.position = new Vector3(3f, -30f, 3f);
		player.GetComponent<Rigidbody>().velocity = Vector3.down * 20f;

		Do("touch FalloutCatcher", "touch FalloutCatcher AISwordsmanController");
		// The player goes back to the arena restore point with its velocity cleared, and the enemy
		// to within 0.2 of its spawn position.
		Assert.Equal(0f, Vector3.Distance(Singleton<GameFlowManager>.Instance.ArenaPlayerRestorePosition.position, player.transform.position), 3);
		Assert.Equal(Vector3.zero, player.GetComponent<Rigidbody>().velocity);
		Assert.InRange(Vector3.Distance(enemy.GetSpawnPosition(), enemy.transform.position), 0f, 0.2f);

		Vector3 dropPoint = Singleton<GarbageManager>.Instance.GarbageRoomDropPoint.position;
		player.transform.position = dropPoint;
		// On the belt for 1 s the player moves about 2 along x. Tripled, one more second adds
		// about 6, making 8.
		Do("touch ConveyorMoveArea", "wait 1");
		Assert.InRange(player.transform.position.x - dropPoint.x, 1.9f, 2.1f);
		Do("call GarbageManager.SetGarbageConveyorBeltSpeedMultiplier 3", "wait 1");
		Assert.InRange(player.transform.position.x - dropPoint.x, 7.8f, 8.2f);
	}

	[Fact]
	public void SawBlade_StartedPartway_TravelsAtFullSpeed_AndTurnsBackAtTheEnd() {
		Boot();
		var sawObject = new GameObject("SawBlade");
		SawBlade saw = sawObject.AddComponent<SawBlade>();
		saw.BladeRotator = sawObject.AddComponent<Rotator>();
		saw.CutAreas = new BladeCutArea[0];
		saw.SetMoveValues(new Vector3(10f, 0f, 0f), 2f, 0.5f);

		// The asserted positions fit a blade starting halfway along 10 units and covering them in
		// 2 s, so 5 a second. After 0.5 s it is at 5 + 0.5 × 5 = 7.5; it reaches 10 at 1 s and
		// comes back 0.1 × 5 = 0.5, to 9.5.
		Do("wait 0.5");
		Assert.InRange(saw.transform.position.x, 7.3f, 7.7f);
		Do("wait 0.6");
		Assert.InRange(saw.transform.position.x, 9.3f, 9.7f);
	}

	[Fact]
	public void Tracker_TellsPlayerEnemiesAndAlliesByTeamLifeAngleAndDistance_AndReportsAKillOnceTheVictimCountsDead() {
		var (player, enemy) = startGame();
		CharacterTracker tracker = Singleton<CharacterTracker>.Instance;
		player.transform.position = new Vector3(0f, 0f, -10f);
		player.transform.eulerAngles = Vector3.zero;
		var bowman = Singleton<EnemyFactory>.Instance.SpawnEnemy(EnemyType.Bowman1, new Vector3(6f, 0f, 0f), Vector3.zero).GetComponent<Character>();
		// A neutral swordsman stands 2 units in front of the player, at z -8.
		var neutral = Singleton<EnemyFactory>.Instance.SpawnEnemy(EnemyType.Swordsman1, new Vector3(0f, 0f, -8f), Vector3.zero).GetComponent<FirstPersonMover>();
		neutral.IsNeutral = true;
		Do("wait 0.1");
		var heard = new List<string>();
		Singleton<GlobalEventManager>.Instance.AddEventListener<Character>("CharacterKilled", c => heard.Add(c.name + " alive " + c.IsAlive() + " enemies left " + tracker.HasLivingEnemies()));

		Assert.True(tracker.IsPlayerAlive());
		// The enemies come in spawn order, without the neutral one. From z -10 the swordsman at 10
		// is nearer than the bowman at about 11.7, and the bowman is the swordsman's nearest ally.
		Assert.Equal(new[] { enemy, bowman }, tracker.GetEnemyCharacters());
		Assert.Same(enemy, tracker.GetClosestLivingEnemyCharacter(player.transform.position));
		Assert.Same(bowman, tracker.GetClosestLivingAllyTo(enemy));
		Assert.Same(neutral, tracker.GetAllLivingCharactersOfType(EnemyType.Swordsman1).Last());
		// The swordsman lies straight ahead at 0°, and the bowman is atan(6 / 10), about 31°, off
		// the facing.
		Assert.Same(enemy, tracker.GetEnemyAtClosestAngleInDirection(player, player.transform, 40f));
		// Around (0, 0, -9) with radius 1.5, the player and the neutral swordsman are each 1 away.
		Assert.Equal(new[] { player, neutral }, tracker.GetLivingUprightCharactersAround(new Vector3(0f, 0f, -9f), 1.5f));
		Assert.Equal(9f, tracker.GetDistanceToPlayer(new Vector3(0f, 0f, -1f)));

		enemy.Kill(player);
		// With the swordsman dead, the bowman at 31° is found inside 40° but not inside 30°.
		Assert.Same(bowman, tracker.GetEnemyAtClosestAngleInDirection(player, player.transform, 40f));
		Assert.Null(tracker.GetEnemyAtClosestAngleInDirection(player, player.transform, 30f));
		bowman.Kill(player);
		// Each kill event already sees its victim dead, and the last one sees no living enemies
		// left.
		Assert.Equal(new[] { enemy.name + " alive False enemies left True", bowman.name + " alive False enemies left False" }, heard);
		// Dead enemies stay in the enemy list.
		Assert.Equal(2, tracker.GetEnemyCharacters().Count);
	}

	[Fact]
	public void EnergySource_FillsAtItsRateToTheMaximum_AndRefusesWhatItCannotPay() {
		Boot();
		var maxima = new List<int>();
		Singleton<GlobalEventManager>.Instance.AddEventListener<int>("MaxEnergyChanged", maxima.Add);
		EnergySource energy = new GameObject("Energy").AddComponent<EnergySource>();
		energy.SetMaxEnergy(2);
		// Spending 1.5 of 2 leaves 0.5, so the request for 1 is refused and nothing more is taken.
		energy.Consume(1.5f);
		energy.Consume(1f);
		Assert.False(energy.CanConsume(1f));
		Assert.Equal(0.5f, energy.GetCurrentEnergy(), 3);

		energy.SetFillRateMultiplier(2f);
		// At double the rate, 0.5 s brings 0.5 up to about 1, which is 1 a second. Two more
		// seconds reach the cap of 2.
		Do("wait 0.5");
		Assert.Equal(1f, energy.GetCurrentEnergy(), 1);
		Do("wait 2");
		Assert.Equal(2f, energy.GetCurrentEnergy(), 3);
		// Setting the maximum to 2 fired one MaxEnergyChanged event.
		Assert.Equal(new[] { 2 }, maxima);
	}
}
