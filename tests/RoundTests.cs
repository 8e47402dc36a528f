/*
 * Plays whole rounds through Do commands: title buttons, lift triggers, debug-menu kills, and key
 * and mouse input, then checks the resulting game state. The static properties fetch the player,
 * save data and lift target from their singletons on every read, so they follow a new player or a
 * reboot. winRoundAndRideDown and rideUp chain the lift steps that carry a run from one round to
 * the next.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The round from the title screen: story and endless runs, the lift, winning and losing, the player's controls.</summary>
public class RoundTests : GameTest {
	private static FirstPersonMover player => Singleton<CharacterTracker>.Instance.GetPlayer();
	private static GameDataManager data => Singleton<GameDataManager>.Instance;
	private static ArenaLiftPosition liftTarget => Singleton<ArenaLiftManager>.Instance.GetLiftTarget();

	/// <summary>
	/// DeltaAngle maps the tilt into -180 to 180, so a tilt stored as 354 reads as -6 and expected
	/// values can be signed.
	/// </summary>
	private static float tilt() => Mathf.DeltaAngle(0f, player.GetTilt());

	/// <summary>
	/// Only living enemies count, sorted by type so the comparison does not hinge on spawn order.
	/// </summary>
	private static List<EnemyType> livingEnemies() =>
		Singleton<CharacterTracker>.Instance.GetEnemyCharacters().Where(e => e.IsAlive()).Select(e => e.CharacterType).OrderBy(t => t).ToList();

	/// <summary>All enemies die, the player steps out of the lift and back in, and rides down to the next level.</summary>
	private void winRoundAndRideDown() =>
		Do("call DebugMenu.OnKillAllEnemiesClicked", "wait 5", "touch ArenaLiftExitTrigger", "touch ArenaLiftEnterTrigger", "wait 6");

	/// <summary>
	/// Used after winRoundAndRideDown to take the lift from the upgrade room back to the arena;
	/// during combat the lift stays in the arena instead.
	/// </summary>
	private void rideUp() => Do("touch ArenaLiftExitTrigger", "touch ArenaLiftEnterTrigger", "wait 7");

	[Fact]
	public void StoryRunFromTheTitleWinsTheFirstRoundAndSpawnsTheNextLevel() {
		Boot();
		// Before the lift is entered the enemy AI is expected to be off; it wakes only once combat
		// starts after the ride and the tutorial overlay is dismissed.
		Do("call TitleScreenUI.OnPlayStoryButtonClicked", "wait 12");
		FirstPersonMover human = player;
		Assert.False(string.IsNullOrEmpty(Singleton<HumanFactsManager>.Instance.GetCurrentHumanFacts().FirstName));
		Assert.Equal(ArenaLiftPosition.StartArea, liftTarget);
		Assert.Equal("Story1", data.GetCurrentLevelID());
		Assert.Equal(new[] { EnemyType.Swordsman1 }, livingEnemies());
		AIController enemyAI = Singleton<CharacterTracker>.Instance.GetEnemyCharacters()[0].GetComponent<AIController>();
		Assert.False(enemyAI.enabled);

		Do("touch ArenaLiftEnterTrigger", "wait 7", "call TutorialOverlay.OnOKClicked");
		Assert.Equal(ArenaLiftPosition.Arena, liftTarget);
		Assert.True(Singleton<GameFlowManager>.Instance.IsInCombat());
		Assert.True(enemyAI.enabled);

		// One win gives one skill point and moves the level ID to Story2 before the player rides
		// down.
		Do("call DebugMenu.OnKillAllEnemiesClicked", "wait 5");
		Assert.Equal(1, Singleton<UpgradeManager>.Instance.GetAvailableSkillPoints());
		Assert.Equal(1, data.GetNumberOfLevelsWon());
		Assert.Equal("Story2", data.GetCurrentLevelID());

		// Riding down puts the lift in the upgrade room and spawns Story2's three enemies, while
		// the same living player object carries over.
		Do("touch ArenaLiftExitTrigger", "touch ArenaLiftEnterTrigger", "wait 6");
		Assert.Equal(ArenaLiftPosition.UpgradeRoom, liftTarget);
		Assert.Equal(new[] { EnemyType.Swordsman1, EnemyType.Swordsman1, EnemyType.Bowman1 }, livingEnemies());
		Assert.Same(human, player);
		Assert.True(human.IsAlive());
	}

	[Fact]
	public void EndlessRunToDefeatSavesTheHighScoreAndListsIt() {
		PlayToRound("OnPlayEndlessButtonClicked");
		Assert.StartsWith("Bronze", data.GetCurrentLevelID());
		// The difficulty banner shows at the start of the endless run and is closed through its
		// animation callback; it is expected again only when the tier moves from Bronze to Silver
		// after two wins.
		DifficultyShiftUI banner = Singleton<GameUIRoot>.Instance.DifficultyShiftUI;
		Assert.True(banner.gameObject.activeSelf);
		Do("call DifficultyShiftUI.OnAnimationFinished");

		winRoundAndRideDown();
		rideUp();
		Assert.StartsWith("Bronze", data.GetCurrentLevelID());
		Assert.False(banner.gameObject.activeSelf);

		winRoundAndRideDown();
		rideUp();
		Assert.StartsWith("Silver", data.GetCurrentLevelID());
		Assert.True(banner.gameObject.activeSelf);

		string name = Singleton<HumanFactsManager>.Instance.GetCurrentHumanFacts().GetFullName();
		// Dying on the third level gives one high score with LevelReached 3, the results screen
		// plays its Intro state, and the first row carries the rank prefix "1. ".
		player.Kill(Singleton<CharacterTracker>.Instance.GetEnemyCharacters().Last());
		Do("wait 3");
		HighScoreData score = Assert.Single(data.GetHighScores());
		Assert.Equal(3, score.LevelReached);
		EndlessResultScreen results = Singleton<GameUIRoot>.Instance.EndlessResultScreen;
		Assert.True(results.IsShowing());
		Assert.Equal("Intro", results.GetComponent<Animator>().PlayedState);
		Assert.Equal("1. " + name, results.HighScoreDisplays[0].HumanNameLabel.text);
		Assert.Equal(name, results.HumanNameLabel.text);

		// After a reboot the same high score is still listed, so it was saved.
		Boot();
		Do("call TitleScreenUI.OnPlayEndlessButtonClicked");
		Assert.Equal(name, Assert.Single(data.GetHighScores()).HumanFacts.GetFullName());
	}

	[Fact]
	public void PlayerKilledWithNoCloneLosesTheRunAndItsDataIsReset() {
		PlayToRound("OnPlayStoryButtonClicked");
		winRoundAndRideDown();
		rideUp();
		// With no clones left the death ends the run: wins, skill points and the level ID return
		// to their starting values, and both the killer's AI and the player's input are switched
		// off.
		Assert.Equal(0, Singleton<CloneManager>.Instance.GetNumClones());
		Character killer = Singleton<CharacterTracker>.Instance.GetEnemyCharacters().Last();

		player.Kill(killer);
		Do("wait 3");
		Assert.True(Singleton<GameFlowManager>.Instance.HasLostRound());
		WinLoseDialog dialog = Singleton<GameUIRoot>.Instance.WinLoseDialog;
		Assert.True(dialog.gameObject.activeSelf);
		Assert.Equal("YOU LOSE!", dialog.TitleLabel.text);
		Assert.Equal(0, data.GetNumberOfLevelsWon());
		Assert.Equal(0, Singleton<UpgradeManager>.Instance.GetAvailableSkillPoints());
		Assert.Equal("Story1", data.GetCurrentLevelID());
		Assert.False(killer.GetComponent<AIController>().enabled);
		Assert.False(player.GetComponent<PlayerInputController>().enabled);
	}

	[Fact]
	public void HeldKeysMoveThePlayerAndTwoSwitchesToTheBowOnceUnlocked() {
		PlayToRound("OnPlayStoryButtonClicked");
		Vector3 start = player.transform.position;
		// About 6 units in 1 second forward and 3 in half a second sideways, so strafing runs at
		// the forward speed.
		Do("key W 1");
		Assert.InRange(player.transform.position.z - start.z, 5.5f, 6.5f);
		Do("key D 0.5");
		Assert.InRange(player.transform.position.x - start.x, 2.5f, 3.5f);

		// Alpha2 does nothing until the bow is bought with a granted skill point; afterwards only
		// the bow model is shown, and Alpha1 then Mouse0 brings the sword back for a strike.
		Do("key Alpha2", "wait 0.1");
		Assert.Equal(WeaponType.Sword, player.GetEquippedWeaponType());
		Do("call UpgradeManager.IncreaseSkillPoints", "call UpgradeManager.BuyUpgrade BowUnlock", "key Alpha2", "wait 0.1");
		Assert.Equal(WeaponType.Bow, player.GetEquippedWeaponType());
		Assert.True(player.GetCharacterModel().GetWeaponModel(WeaponType.Bow).gameObject.activeSelf);
		Assert.False(player.GetCharacterModel().GetWeaponModel(WeaponType.Sword).gameObject.activeSelf);
		Do("key Alpha1", "key Mouse0", "wait 0.1");
		Assert.Equal("ReadyStrike", player.GetCharacterModel().UpperAnimator.PlayedState);
	}

	[Fact]
	public void MouseLooksWithTheSensitivityAndInvertSettingsAndTheTiltStaysInRange() {
		PlayToRound("OnPlayStoryButtonClicked");
		SettingsManager settings = Singleton<SettingsManager>.Instance;
		// With sensitivity 2, mouse motion (10, 3) turns 20 degrees and tilts to -6; inverting
		// sends the same 3 the other way back to 0, and 500 is clamped at MaxCameraTilt.
		settings.SetMouseSensitivity(2f);
		Do("mouse 10 3", "wait 0.1");
		Assert.Equal(20f, player.transform.eulerAngles.y, 2);
		Assert.Equal(-6f, tilt(), 2);

		settings.SetInvertMouse(true);
		Do("mouse 0 3", "wait 0.1");
		Assert.Equal(0f, tilt(), 2);
		Do("mouse 0 500", "wait 0.1");
		Assert.Equal(player.MaxCameraTilt, tilt(), 2);
	}

	[Fact]
	public void InputWaitsWhileTheCursorIsShownAndSpaceJumpsOnceUntilTheFloorIsTouched() {
		Boot();
		// Boot is used so the tutorial overlay stays up; while it shows the cursor, W leaves the
		// player in place.
		Do("call TitleScreenUI.OnPlayStoryButtonClicked", "wait 12", "touch ArenaLiftEnterTrigger", "wait 7");
		Vector3 start = player.transform.position;
		Do("key W 1");
		Assert.Equal(start, player.transform.position);

		Do("call TutorialOverlay.OnOKClicked", "wait 1", "key Space");
		Assert.True(player.IsJumping());
		Assert.Equal(player.JumpVelocity, player.GetComponent<Rigidbody>().velocity);
		// Velocity is zeroed so a second jump would show; Space in mid-air must leave it at zero
		// until the floor probe ends the jump.
		player.GetComponent<Rigidbody>().velocity = Vector3.zero;
		Do("wait 0.5", "key Space");
		Assert.Equal(Vector3.zero, player.GetComponent<Rigidbody>().velocity);

		Do("touch FloorTriggerProbe ArenaFloor");
		Assert.False(player.IsJumping());
		Do("key Space");
		Assert.Equal(player.JumpVelocity, player.GetComponent<Rigidbody>().velocity);
	}

	[Fact]
	public void TheJetpackFliesWithItsUpgradeWhileEnergyLasts() {
		PlayToRound("OnPlayStoryButtonClicked");
		// Without the upgrade Shift does nothing; after buying it, a 0.3 press moves the player
		// more than 1 forward and draws energy below 1.
		Do("key LeftShift 0.3");
		Assert.False(player.IsJetpackEngaged());

		Do("call UpgradeManager.IncreaseSkillPoints", "call UpgradeManager.BuyUpgrade Jetpack", "wait 2");
		float z = player.transform.position.z;
		Do("key LeftShift 0.3");
		Assert.True(player.IsJetpackEngaged());
		Assert.True(player.transform.position.z > z + 1f);
		Assert.True(player.GetEnergySource().GetCurrentEnergy() < 1f);
		// A second after release the jetpack is off, and with the energy drained it will not
		// start.
		Do("wait 1");
		Assert.False(player.IsJetpackEngaged());

		EnergySource energy = player.GetEnergySource();
		energy.Consume(energy.GetCurrentEnergy());
		Do("key LeftShift");
		Assert.False(player.IsJetpackEngaged());
	}

	[Fact]
	public void TheLiftTakesOnlyTheLivingPlayerAndNotDuringARound() {
		Boot();
		// An enemy touching the enter trigger must not send the lift; only the player does.
		Do("call TitleScreenUI.OnPlayEndlessButtonClicked", "wait 12", "touch ArenaLiftEnterTrigger Swordsman1(Clone)", "wait 1");
		Assert.Equal(ArenaLiftPosition.StartArea, liftTarget);

		Do("touch ArenaLiftEnterTrigger", "wait 7", "call TutorialOverlay.OnOKClicked");
		Assert.Equal(ArenaLiftPosition.Arena, liftTarget);
		// During combat the lift stays in the arena and the round goes on.
		rideUp();
		Assert.Equal(ArenaLiftPosition.Arena, liftTarget);
		Assert.True(Singleton<GameFlowManager>.Instance.IsInCombat());
	}
}
