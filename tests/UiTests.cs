/*
 * Checks boot, the title screen, options, the pause menu, error handling, clone replacement and
 * the debug menu by driving the game with Boot, scripted steps and direct calls on singleton UI
 * objects. Many tests change a setting, Boot again and read it back, proving it was saved in the
 * data folder. Printed returns the text a step writes, matched by regex or substring. Tests that
 * change the real display set it back to 1920×1080 fullscreen at quality level 5 so later tests
 * start from the same state.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Jobs 1, 12, 13, 23, 25 (and 5, 24): boot, options, pause, analytics and version, errors, clones, debug menu.</summary>
public class UiTests : GameTest {
	private static GameUIRoot Ui => Singleton<GameUIRoot>.Instance;

	[Fact]
	public void Boot_AfterTheSplash_InitialisesManagers_ShowsTitleScreen_AndNamesACorruptSaveWithNoBackup() {
		Directory.CreateDirectory(DataDir);
		// A settings file that is not valid JSON, written before the splash scene loads.
		File.WriteAllText(Path.Combine(DataDir, "SettingsData.json"), "{ not json");
		SplashScene.Load();
		// Within 3.1 seconds the splash must play the whoosh, bark and zap sounds in that order,
		// then go to the next scene and load Gameplay.
		Assert.Matches("(?s)PlayWhooshSound.*PlayBarkSound.*PlayZapSound.*GoToNextScene.*loading Gameplay", Printed("wait 3.1"));
		TitleScreenUI title = Ui.TitleScreenUI;
		Assert.True(title.gameObject.activeSelf);
		Assert.Equal("Version: 0.5.0", title.VersionLabel.text);
		Assert.False(title.NewVersionPanel.gameObject.activeSelf);
		Assert.False(title.ChapterSelectUI.gameObject.activeSelf);
		Assert.True(Ui.SaveDataResetDialog.gameObject.activeSelf);
		// The reset dialog names the bad file without its .json ending; with no backup the
		// settings fall back to defaults, mouse sensitivity 2, which are written back over the bad
		// file.
		Assert.Equal("SettingsData", Ui.SaveDataResetDialog.SaveFileLabel.text);
		Assert.Equal(2f, Singleton<SettingsManager>.Instance.GetMouseSensitivity());
		Assert.Contains("\"MouseSensitivity\": 2.0", File.ReadAllText(Path.Combine(DataDir, "SettingsData.json")));
		// A save file missing at boot is created.
		Assert.True(File.Exists(Path.Combine(DataDir, "StoryModeData.json")));
		Assert.True(Singleton<InputManager>.Instance.IsCursorEnabled());
		// On the title screen the cursor is free and no game mode is set.
		Assert.Equal(GameMode.None, Singleton<GameFlowManager>.Instance.GetCurrentGameMode());
	}

	[Fact]
	public void Settings_ChangedInTheOptionsMenu_AreSavedAndBackAtTheNextStart() {
		Boot();
		Do("call TitleScreenUI.OnOptionsButtonClicked");
		SettingsMenu menu = Ui.SettingsMenu;
		// Controls are set directly on the widgets; the return click must save them, which the
		// second half checks after a restart.
		menu.MouseSensitivitySlider.value = 3.5f;
		menu.InvertMouseToggle.isOn = true;
		menu.MusicVolume.value = 0.25f;
		menu.SubtitlesToggle.isOn = false;
		menu.QualityDropDown.value = 2;
		menu.ScreenResolutionDropDown.value = 0;
		Do("call SettingsMenu.OnReturnToGameClicked");

		// A new start: the display is as the desktop left it.
		QualitySettings.SetQualityLevel(5);
		Screen.SetResolution(1920, 1080, true);
		Boot();
		// Boot reapplies quality 2 and the resolution at dropdown index 0, whose width is 1280.
		Assert.Equal(2, QualitySettings.GetQualityLevel());
		Assert.Equal(1280, Screen.width);
		Do("call TitleScreenUI.OnOptionsButtonClicked");
		menu = Ui.SettingsMenu;
		Assert.Equal(3.5f, menu.MouseSensitivitySlider.value);
		Assert.True(menu.InvertMouseToggle.isOn);
		Assert.Equal(0.25f, menu.MusicVolume.value);
		Assert.False(menu.SubtitlesToggle.isOn);
		Assert.Equal(2, menu.QualityDropDown.value);
		Assert.Equal(0, menu.ScreenResolutionDropDown.value);
		QualitySettings.SetQualityLevel(5);
		// Puts the display back for the tests that follow.
		Screen.SetResolution(1920, 1080, true);
	}

	[Fact]
	public void OptionsMenu_OpenedWithAWindowSizeNotListed_KeepsThatSize() {
		Boot();
		Do("call TitleScreenUI.OnOptionsButtonClicked", "call SettingsMenu.OnReturnToGameClicked");
		// A 1000×700 window is in no list of resolutions; reopening the options must not snap it
		// to a listed size.
		Screen.SetResolution(1000, 700, false);
		Do("call TitleScreenUI.OnOptionsButtonClicked");
		int width = Screen.width;
		// The width is read first and the display restored before asserting, so a failing check
		// still leaves the screen as it was.
		Screen.SetResolution(1920, 1080, true);
		Assert.Equal(1000, width);
	}

	[Fact]
	public void ChatEnemyLimits_SetInTheirMenu_AreSavedPerPlayerAndPerEnemy() {
		Boot();
		Do("call SettingsMenu.OnTwitchEnemyLimitButtonClicked");
		TwitchEnemySettingsMenu limits = Ui.TwitchEnemySettingsMenu;
		// Set to 4.7, the slider shows and saves 4, so the value is rounded down.
		limits.MaxEnemiesPerPlayerSlider.value = 4.7f;
		// The first grid row holds one enemy's limit, keyed by its label text.
		TwitchEnemySettingDiplay row = limits.GridContainer.GetChild(0).GetComponent<TwitchEnemySettingDiplay>();
		row.MaxEnemiesSlider.value = 1f;
		row.OnSliderValueChanged();
		Assert.Equal("4", limits.MaxEnemiesPerPlayerLabel.text);

		Boot();
		Assert.Equal(4, Singleton<SettingsManager>.Instance.GetMaxTwitchEnemiesPerPlayerPerRound());
		Assert.Equal(1, Singleton<SettingsManager>.Instance.GetMaxNumTwitchEnemiesPerRound(row.EnemyLabel.text));
		// An enemy with no saved limit gets 3.
		Assert.Equal(3, Singleton<SettingsManager>.Instance.GetMaxNumTwitchEnemiesPerRound("unlisted"));
	}

	[Fact]
	public void AnalyticsEvent_IsSentWithItsContext_OnlyWhenEnabled() {
		Boot();
		// With analytics off, the exit event prints nothing marked "Analytics:".
		Assert.DoesNotContain("Analytics:", Printed("call AnalyticsManager.OnExitGame"));
		SetEnv("GAME_ANALYTICS", "1");
		Boot();
		// After GAME_ANALYTICS is set to 1 and the game boots again, the same call prints the
		// event name and its context fields; Level is empty on the title screen.
		Assert.Contains("Analytics: ExitGame {PlayerIsAlive=False, Version=0.5.0, Level=, LiftTarget=StartArea}", Printed("call AnalyticsManager.OnExitGame"));
	}

	[Fact]
	public void NewVersionPanel_ShowsOnlyForANewerMajorOrMinorVersionOnTheWeb_MajorTextFirst() {
		Boot();
		NewVersionPanel panel = Ui.TitleScreenUI.NewVersionPanel;
		// No fetched text (null), a newer patch number and an older minor number all keep the
		// panel hidden; only a higher major or minor number shows it.
		foreach (string older in new[] { null, "0.5.9", "0.4.7" }) {
			OnTheWeb("game.example/version.txt", older);
			Do("call GameFlowManager.ShowTitleScreen", "wait 0.1");
			Assert.False(panel.gameObject.activeSelf, older);
		}
		// A trailing newline in the fetched text is ignored, and a minor rise shows the minor
		// text.
		OnTheWeb("game.example/version.txt", "0.6.0\n");
		Do("call GameFlowManager.ShowTitleScreen", "wait 0.1");
		Assert.True(panel.gameObject.activeSelf);
		Assert.Equal(("0.5.0", "0.6.0"), (panel.LocalVersionLabel.text, panel.RemoteVersionLabel.text));
		Assert.Equal(panel.MinorVersionText, panel.NewVersionBody.text);
		Assert.NotEmpty(panel.NewVersionBody.text);
		// A two-part number counts too; a major rise shows the major text with ||| replaced by
		// line breaks, two lines here.
		OnTheWeb("game.example/version.txt", "1.0");
		Do("call GameFlowManager.ShowTitleScreen", "wait 0.1");
		Assert.Equal(panel.MajorVersionText.Replace("|||", Environment.NewLine), panel.NewVersionBody.text);
		Assert.Equal(2, panel.NewVersionBody.text.Split(Environment.NewLine).Length);
	}

	[Fact]
	public void ThrownError_ShowsTheErrorWindow_AndPausesForGood() {
		Boot();
		Do("call DebugMenu.OnThrowErrorClicked");
		ErrorWindow window = Singleton<ErrorManager>.Instance.ErrorWindow;
		Assert.True(window.gameObject.activeSelf);
		// The window shows the exception type first, then the stack through the debug handler.
		Assert.StartsWith("NullReferenceException", window.stackTraceLabel.text);
		Assert.Contains("DebugMenu.OnThrowErrorClicked", window.stackTraceLabel.text);
		// The context line joins version, level and lift target with " | ", the level being empty.
		Assert.Equal("0.5.0 |  | StartArea", window.contextInfoLabel.text);
		Assert.True(Singleton<ErrorManager>.Instance.HasCrashed());
		Assert.Equal(0f, Time.timeScale);
		Do("call EscMenu.OnReturnToGameClicked");
		// The resume button does not undo a crash: the time scale stays 0.
		Assert.Equal(0f, Time.timeScale);
		Do("call ErrorWindow.OnExitClicked");
		// Exiting from the error window sets QuitRequested.
		Assert.True(Engine.QuitRequested);
	}

	[Fact]
	public void HandledException_IsOnlyLogged() {
		Boot();
		// A logged exception with null as the second argument leaves the window hidden, the game
		// not crashed and time running.
		Singleton<ErrorManager>.Instance.LogExceptionWithoutPausingGame(new InvalidOperationException("handled"), null);
		Assert.False(Singleton<ErrorManager>.Instance.ErrorWindow.gameObject.activeSelf);
		Assert.False(Singleton<ErrorManager>.Instance.HasCrashed());
		Assert.Equal(1f, Time.timeScale);
	}

	[Fact]
	public void SlowMotion_EndsOnTimeCountedInRealTime() {
		Boot();
		// Slow motion at 0.2 for 1 second. After 0.9 seconds it is still on; 0.2 more passes the
		// second and the scale returns to 1. Counted in scaled time, the 1.1 seconds waited would
		// be only 0.22, so it would still be on.
		Do("call TimeManager.SetTimeScaleForSeconds 0.2 1", "wait 0.9");
		Assert.Equal(0.2f, Time.timeScale);
		Do("wait 0.2");
		Assert.Equal(1f, Time.timeScale);
	}

	/// <summary>
	/// The step that starts endless mode, shared by the pause and debug tests.
	/// </summary>
	private const string PlayEndless = "call TitleScreenUI.OnPlayEndlessButtonClicked";

	[Fact]
	public void Esc_PausesTheGame_AndResumeRestoresTime() {
		Boot();
		Do(PlayEndless, "wait 1", "key Escape");
		Assert.True(Ui.EscMenu.gameObject.activeSelf);
		Assert.True(Singleton<InputManager>.Instance.IsCursorEnabled());
		// Time.time stops while paused, since the scale is 0; after resuming, one second of
		// waiting moves it on by more than 0.9.
		float pausedAt = Time.time;
		Do("wait 1");
		Assert.Equal(pausedAt, Time.time);
		Do("call EscMenu.OnReturnToGameClicked", "wait 1");
		Assert.False(Ui.EscMenu.gameObject.activeSelf);
		Assert.False(Singleton<InputManager>.Instance.IsCursorEnabled());
		Assert.Equal(1f, Time.timeScale);
		Assert.True(Time.time > pausedAt + 0.9f);
	}

	[Fact]
	public void Esc_DoesNothingOnTheTitleScreenOrWhileDisabled_AndClosesAnOpenMenu() {
		Boot();
		// Escape on the title screen opens nothing.
		Do("key Escape");
		Assert.False(Ui.EscMenu.gameObject.activeSelf);
		// With the menu disabled, Escape during endless play opens nothing and time keeps scale 1.
		Do(PlayEndless, "wait 1", "call GameUIRoot.SetEscMenuDisabled true", "key Escape");
		Assert.False(Ui.EscMenu.gameObject.activeSelf);
		Assert.Equal(1f, Time.timeScale);
		Do("call GameUIRoot.SetEscMenuDisabled false", "key Escape");
		Assert.True(Ui.EscMenu.gameObject.activeSelf);
		// A second press closes the open menu and restores scale 1.
		Do("key Escape");
		Assert.False(Ui.EscMenu.gameObject.activeSelf);
		Assert.Equal(1f, Time.timeScale);
	}

	[Fact]
	public void EscMenu_RestartGivesANewHumanRunning_AndMainMenuGoesBackToTheTitle() {
		Boot();
		Do(PlayEndless, "wait 1");
		HumanFactSet human = Singleton<HumanFactsManager>.Instance.GetCurrentHumanFacts();
		// Resetting game data from the settings, opened through the pause menu, closes both menus,
		// resumes time and brings a new human, checked by reference.
		Do("key Escape", "call EscMenu.OnSettingsClicked", "call SettingsMenu.OnResetGameDataClicked");
		Assert.False(Ui.EscMenu.gameObject.activeSelf);
		Assert.False(Ui.SettingsMenu.gameObject.activeSelf);
		Assert.Equal(1f, Time.timeScale);
		Assert.NotSame(human, Singleton<HumanFactsManager>.Instance.GetCurrentHumanFacts());
		// The main menu button returns to the title with no game mode set.
		Do("key Escape", "call EscMenu.OnMainMenuClicked", "wait 0.5");
		Assert.True(Ui.TitleScreenUI.gameObject.activeSelf);
		Assert.Equal(GameMode.None, Singleton<GameFlowManager>.Instance.GetCurrentGameMode());
	}

	[Fact]
	public void KilledPlayerWithACloneLeft_IsReplacedByTheNextCloneAfterAWait() {
		PlayToRound("OnPlayEndlessButtonClicked", "call CloneManager.CreateClone true", "wait 2");
		Assert.Equal(1, Singleton<CloneManager>.Instance.GetNumClones());
		// One clone gives one entry in the clone UI.
		Assert.Equal(1, Ui.CloneUI.transform.childCount);
		FirstPersonMover player = Singleton<CharacterTracker>.Instance.GetPlayer();
		player.Kill(null);
		// For 2 seconds after the kill the same player object stays and the round is not lost.
		Do("wait 2");
		Assert.Same(player, Singleton<CharacterTracker>.Instance.GetPlayer());
		Assert.False(Singleton<GameFlowManager>.Instance.HasLostRound());
		Do("wait 2");
		// After 2 more seconds a different, living, non-neutral mover is the player, the clone
		// count and UI are empty, and the lift targets the upgrade room.
		FirstPersonMover clone = Singleton<CharacterTracker>.Instance.GetPlayer();
		Assert.NotSame(player, clone);
		Assert.True(clone.IsAlive());
		Assert.False(clone.IsNeutral);
		Assert.Equal(0, Singleton<CloneManager>.Instance.GetNumClones());
		Assert.Equal(0, Ui.CloneUI.transform.childCount);
		Assert.Equal(ArenaLiftPosition.UpgradeRoom, Singleton<ArenaLiftManager>.Instance.GetLiftTarget());
	}

	[Fact]
	public void KillingOnesOwnClone_TakesItFromTheCount_SoTheNextDeathLosesTheRound() {
		PlayToRound("OnPlayEndlessButtonClicked", "call CloneManager.CreateClone true", "wait 2");
		// The waiting clone is the only neutral mover and stands at the clone area's end point.
		FirstPersonMover waitingClone = UnityEngine.Object.FindObjectsOfType<FirstPersonMover>().Single(m => m.IsNeutral);
		Assert.True(Vector3.Distance(Singleton<CloneManager>.Instance.CloneArea.PlayerEndPoint.position, waitingClone.transform.position) < 0.01f);
		// Killed by the player, it leaves the count at once, so the player's own death then loses
		// the round with no replacement.
		waitingClone.Kill(Singleton<CharacterTracker>.Instance.GetPlayer());
		Do("wait 0.1");
		Assert.Equal(0, Singleton<CloneManager>.Instance.GetNumClones());
		Assert.Equal(0, Ui.CloneUI.transform.childCount);
		Singleton<CharacterTracker>.Instance.GetPlayer().Kill(null);
		Assert.True(Singleton<GameFlowManager>.Instance.HasLostRound());
	}

	[Fact]
	public void DebugKillAllEnemies_WinsTheRound() {
		PlayToRound("OnPlayEndlessButtonClicked");
		// Killing all enemies from the debug menu wins the round, gives one skill point and counts
		// one level won.
		Do("call DebugMenu.OnKillAllEnemiesClicked");
		Assert.All(Singleton<CharacterTracker>.Instance.GetEnemyCharacters(), enemy => Assert.False(enemy.IsAlive()));
		Assert.True(Singleton<GameFlowManager>.Instance.HasWonRound());
		Assert.Equal(1, Singleton<UpgradeManager>.Instance.GetAvailableSkillPoints());
		Assert.Equal(1, Singleton<GameDataManager>.Instance.GetNumberOfLevelsWon());
	}

	[Fact]
	public void DebugMenu_DisablesEnemyAi_AddsASkillPoint_AndResetsTheRun() {
		PlayToRound("OnPlayEndlessButtonClicked");
		Do("call DebugMenu.OnDisableAllEnemiesClicked", "call DebugMenu.OnIncreaseSkillPointsClicked");
		// Each enemy's AIController is turned off; the reset then clears the added skill point and
		// leaves combat.
		Assert.All(Singleton<CharacterTracker>.Instance.GetEnemyCharacters(), enemy => Assert.False(enemy.GetComponent<AIController>().enabled));
		Assert.Equal(1, Singleton<UpgradeManager>.Instance.GetAvailableSkillPoints());
		Do("call DebugMenu.OnResetDataClicked");
		Assert.Equal(0, Singleton<UpgradeManager>.Instance.GetAvailableSkillPoints());
		Assert.False(Singleton<GameFlowManager>.Instance.IsInCombat());
	}
}
