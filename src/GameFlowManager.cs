/*
 * Runs the game loop. Start initializes the managers in order and shows the title screen. A
 * Start*Game call sets the mode and spawns the level and player. Round progress lives in three
 * flags that are advanced by the lift callbacks and by the CharacterKilled handler. The lift
 * carries the player to the arena, and its arrival starts the round. Killing the last enemy marks
 * the win. Re-entering the lift sends it to the upgrade room, and that arrival spawns the next
 * level and clears the flags. A player death either hands control to the next clone or ends the
 * run. The mode stored here also decides which save record GameDataManager uses.
 */
using UnityEngine;

public class GameFlowManager : Singleton<GameFlowManager> {

	// References
	public FirstPersonMover PlayerPrefab;
	/// <summary>
	/// StartRoomSpawnPoint is used until the first level has been passed, and UpgradeRoomSpawnPoint
	/// after that.
	/// </summary>
	public Transform StartRoomSpawnPoint;
	public Transform UpgradeRoomSpawnPoint;
	public Transform ArenaPlayerRestorePosition;

	// Configuration
	public float CommentatorDelayAfterRoundEnd;
	/// <summary>
	/// Times in seconds. CommentatorDelayAfterRoundEnd is passed as the PlaySequence delay, while
	/// the other two schedule delegates on DelegateScheduler.
	/// </summary>
	public float AnnouncerDelayAfterRoundEnd;
	public float VictoryMusicDelayAfterRoundEnd;

	/// <summary>
	/// Set when the lift reaches the arena. Cleared by a death with clones left, by setUpNextLevel
	/// and by CleanUpLevelObjects. It stays true after a win until the next level is set up.
	/// </summary>
	private bool _hasRoundStarted;
	/// <summary>
	/// Set when the last enemy dies and cleared when the next level is set up.
	/// </summary>
	private bool _hasWonRound;
	/// <summary>
	/// Set when the player dies with clones left and cleared on a win. While set, the next ride to
	/// the arena skips destroying garbage.
	/// </summary>
	private bool _hasPlayerDied;

	/// <summary>
	/// None until a Start*Game call. ShowTitleScreen does not reset it.
	/// </summary>
	private GameMode _gameMode;

	/// <summary>
	/// Still true after a win, until setUpNextLevel runs.
	/// </summary>
	public bool IsInCombat() {
		return _hasRoundStarted;
	}

	public bool IsStoryMode() {
		return _gameMode == GameMode.Story;
	}

	/// <summary>
	/// HumanFactsManager is initialized before GameDataManager, whose fresh records draw a fact set
	/// from it. The corruption check comes after the managers that load data.
	/// </summary>
	void Start() {

		// Events
		Singleton<GlobalEventManager>.Instance.AddEventListener<Character>("CharacterKilled", onCharacterKilled);

		// Data
		_gameMode = GameMode.None;
		Singleton<HumanFactsManager>.Instance.Initialize();
		Singleton<GameDataManager>.Instance.Initialize();
		Singleton<MetagameProgressManager>.Instance.Initialize();
		Singleton<EmperorArrivalManager>.Instance.Initialize();
		Singleton<CentauriStationCinematicManager>.Instance.Initialize();
		Singleton<CutSceneManager>.Instance.HideCutsceneGameObjects();

		// Settings & Audio
		Singleton<SettingsManager>.Instance.Initialize();
		Singleton<AudioManager>.Instance.Initialize();
		Singleton<SpeechAudioManager>.Instance.Initialize();

		// Twitch Integration
		Singleton<TwitchManager>.Instance.Initialize();

		// Seeder
		Singleton<SeveredVolumeGenerator>.Instance.Initialize();		

		// Save Data Corruption Check
		System.Collections.Generic.List<string> corruptDataList = Singleton<DataRepository>.Instance.GetLoadedDataCorruptWithNoRecovery();
		// Shows only the entries DataRepository reports as corrupt with no recovery.
		if(corruptDataList.Count > 0) {		
			Singleton<GameUIRoot>.Instance.SaveDataResetDialog.Show(corruptDataList);
		}

		// Start the game!
		ShowTitleScreen();

	}

	/// <summary>
	/// Leaves _gameMode and the round flags unchanged.
	/// </summary>
	public void ShowTitleScreen() {

		// Log out from Twitch
		Singleton<TwitchManager>.Instance.LogOut();

		// Stop Speech Sequence
		Singleton<SpeechAudioManager>.Instance.StopCurrentSequence();

		// Show Title Screen Camera
		Singleton<ArenaCameraManager>.Instance.ShowTitleScreenCamera();

		// Hide UIs that don't apply to Title Screen
		Singleton<GameUIRoot>.Instance.EnergyUI.Hide();
		Singleton<GameUIRoot>.Instance.CloneUI.Hide();

		// Show the UI that is relevant to the Title Screen
		Singleton<GameUIRoot>.Instance.TitleScreenUI.Show();

		// Hide the Feedback Overlay
		Singleton<GameUIRoot>.Instance.FeedbackOverlay.Hide();

		// Cursor Enabled
		Singleton<GameUIRoot>.Instance.RefreshCursorEnabled();

		// Hide Win/Lose Dialog if currently showing
		Singleton<GameUIRoot>.Instance.WinLoseDialog.Hide();

		// Battle Cruiser
		Singleton<EmperorArrivalManager>.Instance.SetBattleCruiserVisible(false);

	}

	public void HideTitleScreen() {

		// Hide Title Screen Camera
		Singleton<ArenaCameraManager>.Instance.HideTitleScreenCamera();

		// Show UIs that don't apply to Title Screen
		Singleton<GameUIRoot>.Instance.EnergyUI.Show();
		Singleton<GameUIRoot>.Instance.CloneUI.Show();

		// Hide the UI that is relevant to the Title Screen
		Singleton<GameUIRoot>.Instance.TitleScreenUI.Hide();

		// Hide the Feedback Overlay
		Singleton<GameUIRoot>.Instance.FeedbackOverlay.Hide();

		// Cursor Enabled
		Singleton<GameUIRoot>.Instance.RefreshCursorEnabled();

		// Reset Difficulty Shift UI
		Singleton<GameUIRoot>.Instance.DifficultyShiftUI.Reset();

		// Battle Cruiser
		Singleton<EmperorArrivalManager>.Instance.SetBattleCruiserVisible(true);

	}

	public void StartStoryModeGame(bool resetData = false) {

		// Set the Game Mode
		_gameMode = GameMode.Story;

		// Check for any save data migrations
		Singleton<MetagameProgressManager>.Instance.MigrateMetagameProgressFromOldVersions();

		// Wipe any old save data
		if(resetData) {
			ResetGameDataToStart();
		}

		startGameFromTitleScreen();
	}

	public void StartEndlessModeGame() {

		_gameMode = GameMode.Endless;

		startGameFromTitleScreen();

	}

	/// <summary>
	/// The Twitch managers are re-initialized on every Twitch start, before anything is spawned.
	/// </summary>
	public void StartTwitchModeGame() {

		_gameMode = GameMode.Twitch;

		// Managers
		Singleton<TwitchCurrencyManager>.Instance.Initialize();
		Singleton<TwitchAudienceEmoteManager>.Instance.Initialize();
		Singleton<TwitchEnemySpawnManager>.Instance.Initialize();
		Singleton<TwitchBettingManager>.Instance.Initialize();

		// Show the UIs relevant to Twitch
		Singleton<GameUIRoot>.Instance.TwitchKillerBetPoolDisplay.Show();
		Singleton<GameUIRoot>.Instance.TwitchGameOverBetPoolDisplay.Show();

		startGameFromTitleScreen();

	}

	/// <summary>
	/// Order: hide the title, rewrite the current mode's high scores, spawn the level, then place
	/// the player and lift, and last tell listeners the game restarted.
	/// </summary>
	private void startGameFromTitleScreen() {
		
		// Hide the Title Screen
		HideTitleScreen();
			
		// Save the High Score Data in Storage
		Singleton<GameDataManager>.Instance.SaveHighScoreDataWithoutModifyingIt();

		// Spawn the Level
		Singleton<LevelManager>.Instance.SpawnCurrentLevel();

		// Spawn player, and set the lift to where it should be		
		createPlayerAndSetLift();

		// Event
		Singleton<GlobalEventManager>.Instance.Dispatch("GameRestarted");

	}

	/// <summary>
	/// Until the first level is passed, new human facts are generated before SpawnPlayer reads the
	/// current colour from HumanFactsManager. The player then starts in the start room with
	/// construction props kept for the construction sequence. Otherwise the clone appears in the
	/// upgrade room without props.
	/// </summary>
	private void createPlayerAndSetLift() {
	
		Singleton<GarbageManager>.Instance.ResetGarbageDoors();

		if(!Singleton<LevelManager>.Instance.HasPassedFirstLevel()) {
		
			Singleton<HumanFactsManager>.Instance.GenerateNewHumanFacts();

			Singleton<ArenaLiftManager>.Instance.SetToStartArea();
			FirstPersonMover player = SpawnPlayer(StartRoomSpawnPoint, false, true);

			// play construction sequence
			Singleton<CutSceneManager>.Instance.StartConstructionSequence(player);
			
		} else {

			Singleton<ArenaLiftManager>.Instance.SetToUpgradeRoom();
			FirstPersonMover player = SpawnPlayer(UpgradeRoomSpawnPoint, true, true);
			player.PlayCloneActivationAnimation();

			// play muzak
			Singleton<AudioManager>.Instance.PlayMusicClip(Singleton<AudioLibrary>.Instance.UpgradeRoomMusic);
		}
	
	}

	public FirstPersonMover SpawnPlayer(Transform spawnPoint, bool destroyConstructionProps, bool assignMainPlayer) {
		return SpawnPlayer(spawnPoint, destroyConstructionProps, assignMainPlayer, Singleton<HumanFactsManager>.Instance.GetCurrentColorValue());
	}

	/// <summary>
	/// The player is parented with worldPositionStays false, then placed at the spawn point's world
	/// position and rotation. When assignMainPlayer is false, CharacterTracker keeps its current
	/// player.
	/// </summary>
	public FirstPersonMover SpawnPlayer(Transform spawnPoint, bool destroyConstructionProps, bool assignMainPlayer, Color favouriteColor) {
	
		FirstPersonMover player = Instantiate(PlayerPrefab);
		player.transform.SetParent(Singleton<WorldRoot>.Instance.transform, false);
		player.transform.position = spawnPoint.position;
		player.transform.eulerAngles = spawnPoint.eulerAngles;

		if(assignMainPlayer) {
			Singleton<CharacterTracker>.Instance.SetPlayer(player);
		}

		if(destroyConstructionProps) {
			player.GetCharacterModel().DestroyConstructionProps();
		}
		player.GetCharacterModel().OverridePatternColor(favouriteColor);

		return player;
	}

	/// <summary>
	/// Before a round, the lift goes to the arena. After a won round it goes down to the upgrade
	/// room, unless the lift is already headed there or the level keeps the player in the arena.
	/// During a round that has not been won, this does nothing.
	/// </summary>
	public void OnPlayerEnteredLift() {

		Singleton<ReturnToElevatorManager>.Instance.StopReturnSpeech();

		if(!_hasRoundStarted) {
		
			Singleton<ArenaLiftManager>.Instance.SendLiftToArena();
			if(!_hasPlayerDied) {
				// Fires halfway up. A 6-second MoveUpHash travel time destroys garbage after 3
				// seconds.
				Singleton<DelegateScheduler>.Instance.Schedule(Singleton<GarbageManager>.Instance.DestroyAllGarbage, Singleton<ArenaLiftManager>.Instance.Lift.MoveUpHash.TimeToTravel / 2f);
			}
		
		} else if(_hasWonRound && Singleton<ArenaLiftManager>.Instance.GetLiftTarget() != ArenaLiftPosition.UpgradeRoom) {

			if(!Singleton<LevelManager>.Instance.ShouldReturnToElevatorAfterVictory()) {
				return;
			}

			// at bottom
			Singleton<ArenaLiftManager>.Instance.SendLiftToUpgradeRoom();			

			// If they still have the win/lose dialog up when they get back on the elevator, turn it off
			Singleton<GameUIRoot>.Instance.WinLoseDialog.Hide();
		}
		
	}

	/// <summary>
	/// The first branch is the arrival at the arena, and the second is the arrival back at the
	/// upgrade room after a win. An arrival during an unwon round does nothing.
	/// </summary>
	public void OnLiftArrived() {
		
		if(!_hasRoundStarted) {

			Singleton<AIManager>.Instance.ActivateEnemyAI();
			_hasRoundStarted = true;

			if(!Singleton<SettingsManager>.Instance.HasSeenTutorialOverlay()) {			
				Singleton<SettingsManager>.Instance.MarkTutorialOverlaySeen();
				Singleton<GameUIRoot>.Instance.TutorialOverlay.Show();
			}
			
			// Uses the cutscene's music override once if one is set, otherwise combat music.
			AudioClipDefinition overrideClip = Singleton<CutSceneManager>.Instance.GetAndClearMusicOverride();
			if(overrideClip != null) {
				Singleton<AudioManager>.Instance.PlayMusicClip(overrideClip);
			} else {
				Singleton<AudioManager>.Instance.PlayMusicClip(Singleton<AudioLibrary>.Instance.CombatMusic);
			}

			// Handle difficulty shift UI
			if(_gameMode == GameMode.Endless || _gameMode == GameMode.Twitch) {
				if(Singleton<EndlessModeManager>.Instance.IsCurrentLevelFirstInDifficultyTier()) {
					Singleton<GameUIRoot>.Instance.DifficultyShiftUI.ShowDifficultyShift();
				}
			}

		} else if(_hasWonRound) {
		
			// set up next battle while waiting in upgrade room
			setUpNextLevel();
			
			Singleton<GarbageManager>.Instance.MoveUnclaimedGarbageToGarbageRoom();

			Singleton<AudioManager>.Instance.PlayMusicClip(Singleton<AudioLibrary>.Instance.UpgradeRoomMusic);

		}
		
	}

	/// <summary>
	/// The old level is cleaned up before the new one spawns. The flags are cleared last, so the
	/// next lift ride counts as a ride to the arena.
	/// </summary>
	private void setUpNextLevel() {

		Singleton<GarbageManager>.Instance.ResetGarbageDoors();

		Singleton<ReturnToElevatorManager>.Instance.StopReturnSpeech();

		// de-spawn last level
		Singleton<LevelManager>.Instance.CleanUpLevel();
		
		// spawn selected level
		Singleton<LevelManager>.Instance.SpawnCurrentLevel();

		// Play Speech
		PlayCurrentLevelIntroSpeech();

		_hasRoundStarted = false;
		_hasWonRound = false;

	}

	/// <summary>
	/// Precedence: a metagame override, then the first-endless-level intro when no level has been
	/// won, then "LevelIntro-" plus the level ID.
	/// </summary>
	public void PlayCurrentLevelIntroSpeech() {

		string overrideSequence = Singleton<MetagameProgressManager>.Instance.GetLevelIntroOverrideForCurrentLevel();

		if(!string.IsNullOrEmpty(overrideSequence)) {
			Singleton<SpeechAudioManager>.Instance.PlaySequence(overrideSequence, true, 0f);
		} else {

			if(_gameMode == GameMode.Endless && Singleton<GameDataManager>.Instance.GetNumberOfLevelsWon() == 0) {
				Singleton<SpeechAudioManager>.Instance.PlaySequence("FirstEndlessLevelIntro", true, 0f);
			} else {
				string levelSequence = "LevelIntro-" + Singleton<LevelManager>.Instance.GetCurrentLevelDescription().LevelID;
				Singleton<SpeechAudioManager>.Instance.PlaySequence(levelSequence, true, 0f);
			}
		}

	}
		
	public void ResetGameToStart() {
		
		ResetGameDataToStart();
		CleanUpLevelObjects();

	}

	/// <summary>
	/// Resets data only. The scene is left as it is, and GameDataManager writes go to the current
	/// mode's record.
	/// </summary>
	public void ResetGameDataToStart() {

		Singleton<CloneManager>.Instance.ResetData();
		Singleton<UpgradeManager>.Instance.ResetPlayerUpgrades();
		Singleton<LevelManager>.Instance.ResetCurrentLevelToStart();	
		Singleton<GameDataManager>.Instance.SetTwitchNumClones(0);

	}

	/// <summary>
	/// Clears the round flags but not _hasPlayerDied.
	/// </summary>
	public void CleanUpLevelObjects() {
		
		_hasRoundStarted = false;
		_hasWonRound = false;

		FirstPersonMover player = Singleton<CharacterTracker>.Instance.GetPlayer();
		if(player != null) {
			Object.Destroy(player.gameObject);
		}

		Singleton<LevelManager>.Instance.CleanUpLevel();		
		Singleton<ProjectileManager>.Instance.DestroyAllProjectiles();

		Singleton<ReturnToElevatorManager>.Instance.StopReturnSpeech();
		Singleton<GarbageManager>.Instance.ResetGarbageDoors();
		Singleton<CutSceneManager>.Instance.HideCutsceneGameObjects();

		Singleton<ArenaLiftManager>.Instance.SetToUpgradeRoom();

	}

	/// <summary>
	/// Unlike startGameFromTitleScreen, this does not rewrite high scores. It also forces the
	/// cursor, menus and gameplay UI into their in-round state.
	/// </summary>
	public void ResetGameAndSpawnHuman() {
		
		ResetGameToStart();

		createPlayerAndSetLift();		
		Singleton<LevelManager>.Instance.SpawnCurrentLevel();

		Singleton<InputManager>.Instance.SetCursorEnabled(false);
		Singleton<GameUIRoot>.Instance.EnergyUI.Show();
		Singleton<GameUIRoot>.Instance.CloneUI.Show();
		Singleton<GameUIRoot>.Instance.EscMenu.Hide();
		Singleton<GameUIRoot>.Instance.SettingsMenu.Hide();
		Singleton<GameUIRoot>.Instance.WinLoseDialog.Hide();
		Singleton<GameUIRoot>.Instance.UpgradeUI.Hide();
		Singleton<GameUIRoot>.Instance.DifficultyShiftUI.Reset();

		HideTitleScreen();

		Singleton<GlobalEventManager>.Instance.Dispatch("GameRestarted");

	}

	public void ResetMetagameProgress() {
		Singleton<MetagameProgressManager>.Instance.ResetProgress();
		Singleton<SettingsManager>.Instance.ResetData();
		ResetGameAndSpawnHuman();
	}

	/// <summary>
	/// Handles three outcomes: a neutral character dies, the player dies, or the last enemy dies
	/// and the round is won.
	/// </summary>
	private void onCharacterKilled(Character character) {
		
		// Neutral deaths end here, and only a player-flagged neutral notifies CloneManager.
		if(character.IsNeutral) {
			if(character.IsPlayer) {
				Singleton<CloneManager>.Instance.OnPlayerKilledClone();
			}
			return;
		}

		if(character != null && character.IsPlayer) {

			PlayerInputController playerInputController = character.GetComponent<PlayerInputController>();
			if(playerInputController != null) {
				playerInputController.enabled = false;
			}

			Singleton<AudioManager>.Instance.PlayClipGlobal(Singleton<AudioLibrary>.Instance.RoundDefeat, 0f);
			// Slow motion at 0.1 time scale for 2 seconds.
			Singleton<TimeManager>.Instance.SetTimeScaleForSeconds(0.1f, 2f);
			Singleton<AIManager>.Instance.DeactivateEnemyAI();

			if(Singleton<CloneManager>.Instance.GetNumClones() > 0) {

				_hasRoundStarted = false;
				_hasPlayerDied = true;

				// In Twitch, a positive bet UI time replaces the 2-second wait. A bet time of 3
				// gives 4 seconds, while 0 keeps 2.
				float waitTime = 2f;
				if(_gameMode == GameMode.Twitch) {
					float killerBetWaitTime = Singleton<TwitchBettingManager>.Instance.SettleKillerBetAndGetUIWaitTime(character.GetKiller());
					if(killerBetWaitTime > 0f) {
						waitTime = 1f + killerBetWaitTime;
					}

				}
				Singleton<CloneManager>.Instance.ActivateNextCloneAfterWait(waitTime);

			} else {

				// With no clones left, the run ends.
				Singleton<DelegateScheduler>.Instance.Schedule(() => {
					Singleton<SpeechAudioManager>.Instance.PlayOneOffAudioClip("AnnounceDefeat", 0f);
				}, AnnouncerDelayAfterRoundEnd);

				Singleton<InputManager>.Instance.SetCursorEnabled(true);

				if(_gameMode == GameMode.Endless || _gameMode == GameMode.Twitch) {

					float displayResultsWaitTime = 0f;
					if(_gameMode == GameMode.Twitch) {
						displayResultsWaitTime += Singleton<TwitchBettingManager>.Instance.SettleKillerBetAndGetUIWaitTime(character.GetKiller());
					}
					
					// The high score is recorded before ResetGameDataToStart runs below, so it is
					// taken from the run's data as it stood before the reset.
					HighScoreData currentHighScoreData = Singleton<GameDataManager>.Instance.SaveCurrentEndlessOrTwitchDataAsHighScore();
					Singleton<GameUIRoot>.Instance.EndlessResultScreen.Show(currentHighScoreData, displayResultsWaitTime);

				} else {
					Singleton<GameUIRoot>.Instance.WinLoseDialog.ShowLoss();
				}

				ResetGameDataToStart();

				if(_gameMode == GameMode.Endless || _gameMode == GameMode.Twitch) {
					DifficultyTier difficultyTier = Singleton<LevelManager>.Instance.GetLastSpawnedLevelDescription().DifficultyTier;
					// The sequence name is "EndlessDefeat" plus the tier's enum name.
					Singleton<SpeechAudioManager>.Instance.PlaySequence("EndlessDefeat" + difficultyTier.ToString(), false, CommentatorDelayAfterRoundEnd);
				} else {					
					Singleton<SpeechAudioManager>.Instance.PlaySequence("GenericDefeat", false, CommentatorDelayAfterRoundEnd);
				}

				Singleton<AudioManager>.Instance.StopMusic();

				Singleton<GlobalEventManager>.Instance.Dispatch("PlayerKilledWithNoClones");
			}
			
			// Dispatched for every player death, after PlayerKilledWithNoClones when that one
			// fires.
			Singleton<GlobalEventManager>.Instance.Dispatch("PlayerKilled");
			
		} else if(!Singleton<CharacterTracker>.Instance.HasLivingEnemies() && !Singleton<TwitchEnemySpawnManager>.Instance.IsWaitingToSpawnEnemies() && !_hasWonRound && !HasLostRound()) {

			bool forceLiftReturn = true;
			bool playVictoryMusic = true;

			// Levels that keep the player in the arena award no skill point and pick no next
			// level. GarbageEscape skips victory music, and GarbageBotEscape plays its own audio.
			if(!Singleton<LevelManager>.Instance.ShouldReturnToElevatorAfterVictory()) {

				forceLiftReturn = false;

				if(Singleton<LevelManager>.Instance.LastSpawnedLevelHasTag(LevelTags.GarbageEscape)) {

					Singleton<CutSceneManager>.Instance.ShowGhostLowerForcefield();

					playVictoryMusic = false;

				} else if(Singleton<LevelManager>.Instance.LastSpawnedLevelHasTag(LevelTags.GarbageBotEscape)) {
					Singleton<CutSceneManager>.Instance.StartGarbageBotEscape();
					Singleton<GarbageManager>.Instance.ScheduleGarbageCollection();
					Singleton<SpeechAudioManager>.Instance.PlaySequence("LevelVictory-Story20", false, CommentatorDelayAfterRoundEnd);
					playVictoryMusic = false;
					Singleton<AudioManager>.Instance.PlayClipGlobal(Singleton<AudioLibrary>.Instance.RoundVictory, 0f);

					Singleton<DelegateScheduler>.Instance.Schedule(() => {
						Singleton<SpeechAudioManager>.Instance.PlayOneOffAudioClip("AnnounceVictory", 0f);
					}, AnnouncerDelayAfterRoundEnd);

					Singleton<AudioManager>.Instance.PlayMusicClip(Singleton<AudioLibrary>.Instance.Chapter2GarbageChaseMusic);
				}

			} else {
				// A shorter slow motion, used only on a normal victory.
				Singleton<TimeManager>.Instance.SetTimeScaleForSeconds(0.1f, 1f);
			}
			
			if(playVictoryMusic) {

				Singleton<AudioManager>.Instance.StopMusic();
				Singleton<AudioManager>.Instance.PlayClipGlobal(Singleton<AudioLibrary>.Instance.RoundVictory, 0f);

				Singleton<DelegateScheduler>.Instance.Schedule(() => {
					Singleton<SpeechAudioManager>.Instance.PlayOneOffAudioClip("AnnounceVictory", 0f);
				}, AnnouncerDelayAfterRoundEnd);

				Singleton<DelegateScheduler>.Instance.Schedule(() => {			
					Singleton<AudioManager>.Instance.PlayMusicClip(Singleton<AudioLibrary>.Instance.VictoryMusic);					
				}, VictoryMusicDelayAfterRoundEnd);

			}

			if(forceLiftReturn) {

				// The skill point, the win record and the next level's selection all happen here,
				// before the lift returns.
				Singleton<UpgradeManager>.Instance.IncreaseSkillPoints();
				Singleton<LevelManager>.Instance.MarkCurrentLevelAsWon();
				Singleton<LevelManager>.Instance.PickNextLevel();			

				if(_gameMode == GameMode.Endless || _gameMode == GameMode.Twitch) {
					
					DifficultyTier difficultyTier = Singleton<LevelManager>.Instance.GetLastSpawnedLevelDescription().DifficultyTier;
					Singleton<SpeechAudioManager>.Instance.PlaySequence("EndlessVictory" + difficultyTier.ToString(), false, CommentatorDelayAfterRoundEnd);
				
				} else {

					string desiredVictorySequence = "LevelVictory-" + Singleton<LevelManager>.Instance.GetLastSpawnedLevelID();
								
					bool useDesiredVictorySequence = false;
					if(Singleton<SpeechAudioManager>.Instance.HasSpeechWithNameVariant(desiredVictorySequence)) {
						
						int desiredVictoryMinCount = Singleton<SpeechAudioManager>.Instance.GetMinListenCountOfSequence(desiredVictorySequence);
						int genericVictoryMinCount = Singleton<SpeechAudioManager>.Instance.GetMinListenCountOfSequence("GenericVictory");

						// The level-specific line is used only when it has been heard fewer times
						// than GenericVictory. Counts of 1 and 2 pick the specific line, and 2 and
						// 2 pick the generic one.
						useDesiredVictorySequence = desiredVictoryMinCount < genericVictoryMinCount;
						
					}
					
					if(useDesiredVictorySequence) {
						Singleton<SpeechAudioManager>.Instance.PlaySequence(desiredVictorySequence, false, CommentatorDelayAfterRoundEnd);
					} else {
						Singleton<SpeechAudioManager>.Instance.PlaySequence("GenericVictory", false, CommentatorDelayAfterRoundEnd);
					}
					
				}
				
				// Twitch mode never starts the return-to-elevator speech timer.
				if(_gameMode != GameMode.Twitch) {
					Singleton<ReturnToElevatorManager>.Instance.StartReturnSpeechTimer();
				}

				Singleton<GarbageManager>.Instance.ScheduleGarbageCollection();
			}

			SawBlade[] sawBlades = Object.FindObjectsOfType<SawBlade>();
			for(int i = 0; i < sawBlades.Length; ++i) {
				sawBlades[i].StopWhenReturnedToStart();
			}

			_hasWonRound = true;
			_hasPlayerDied = false;
			
			Singleton<GlobalEventManager>.Instance.Dispatch("LevelDefeated");

			// If the lift is already targeting the upgrade room, the next level is set up now
			// rather than on a lift arrival.
			if(Singleton<ArenaLiftManager>.Instance.GetLiftTarget() == ArenaLiftPosition.UpgradeRoom) {
				setUpNextLevel();			
			}
			
		}

	}

	public bool HasWonRound() {
		return _hasWonRound;
	}

	public bool HasLostRound() {
		// A run is lost only when the player is dead and zero clones remain.
		return !Singleton<CharacterTracker>.Instance.IsPlayerAlive() && Singleton<CloneManager>.Instance.GetNumClones() == 0;
	}

	public GameMode GetCurrentGameMode() {
		return _gameMode;
	}

}
