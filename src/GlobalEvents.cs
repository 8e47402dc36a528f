/// <summary>
/// Event names passed to GlobalEventManager's Dispatch and AddEventListener calls, so a sender and
/// its listeners connect only through exact string equality. Each value equals its member name. The
/// callers in the other files pass literals such as "LevelSpawned" rather than these members, so
/// changing a value here without changing those literals disconnects them. Most members are const
/// and are folded into callers at compile time.
/// </summary>
public class GlobalEvents
{
	public const string RemoteVersionLoaded = "RemoteVersionLoaded";

	public const string ExitGame = "ExitGame";

	public const string CharacterAdded = "CharacterAdded";

	public const string InsufficientEnergyAttempt = "InsufficientEnergyAttempt";

	public const string CharacterKilled = "CharacterKilled";

	public const string PlayerKilled = "PlayerKilled";

	public const string PlayerKilledWithNoClones = "PlayerKilledWithNoClones";

	public const string AvailableSkillPointsChanged = "AvailableSkillPointsChanged";

	public const string ArenaLiftStartedUp = "ArenaLiftStartedUp";

	public const string ArenaLiftStartedDown = "ArenaLiftStartedDown";

	public const string ArenaLiftStarted = "ArenaLiftStarted";

	public const string ArenaLiftPassedHalfwayPoint = "ArenaLiftPassedHalfwayPoint";

	public const string ArenaLiftArrived = "ArenaLiftArrived";

	public const string ArenaLiftArrivedAtArena = "ArenaLiftArrivedAtArena";

	public const string PlayerExitedLift = "PlayerExitedLift";

	public const string ArenaLiftPositionSet = "ArenaLiftPositionSet";

	/// <summary>
	/// Dispatched by InputManager.SetCursorEnabled only when the cursor is locked and hidden, never
	/// when it is shown.
	/// </summary>
	public const string CursorDisabled = "CursorDisabled";

	public const string UpgradeCompleted = "UpgradeCompleted";

	public const string UpgradeUIClosed = "UpgradeUIClosed";

	public const string MaxEnergyChanged = "MaxEnergyChanged";

	public const string PlayerWeaponChanged = "PlayerWeaponChanged";

	/// <summary>
	/// Dispatched by LevelManager.SpawnCurrentLevel right after LevelSpawned, with the level's
	/// ProgressTrigger as the argument, and only when that trigger is nonzero.
	/// </summary>
	public const string LevelSpawnedWithProgressTrigger = "LevelSpawnedWithProgressTrigger";

	public const string LevelSpawned = "LevelSpawned";

	public const string SpeechSentenceStarted = "SpeechSentenceStarted";

	public const string SpeechSequenceFinished = "SpeechSequenceFinished";

	public const string SpeechSentenceCancelled = "SpeechSentenceCancelled";

	public const string LastSpeechSentenceInSequenceStarted = "LastSpeechSentenceInSequenceStarted";

	public const string CloneCreated = "CloneCreated";

	public const string CloneDestroyed = "CloneDestroyed";

	/// <summary>
	/// HumanFactsUI refreshes its labels on this event, as it does on GameRestarted and
	/// ArenaLiftArrived.
	/// </summary>
	public const string HumanFactsGenerated = "HumanFactsGenerated";

	public const string GameRestarted = "GameRestarted";

	/// <summary>
	/// Dispatched by MetagameProgressManager.ResetProgress after progress has been set to P0_None
	/// and saved.
	/// </summary>
	public const string MetagameDataReset = "MetagameDataReset";

	public const string AllGarbageDestroyed = "AllGarbageDestroyed";

	public const string SoundVolumeChanged = "SoundVolumeChanged";

	public const string MusicVolumeChanged = "MusicVolumeChanged";

	public const string CommentatorVolumeChanged = "CommentatorVolumeChanged";

	public const string LevelDefeated = "LevelDefeated";

	public const string PlayerJetpackEngaged = "PlayerJetpackEngaged";

	public const string PlayerJetpackDisengaged = "PlayerJetpackDisengaged";

	public const string EnvironmentBladeFailedToCut = "EnvironmentBladeFailedToCut";

	public const string HideoutBuildingSpawned = "HideoutBuildingSpawned";

	public const string EscapeBotPickedUpPlayer = "EscapeBotPickedUpPlayer";

	public const string PlayerEnteredHideoutShaft = "PlayerEnteredHideoutShaft";

	/// <summary>
	/// Unlike the constants above, these are static fields, so they cannot be used as case labels
	/// or attribute arguments and can be reassigned at run time.
	/// </summary>
	public static string TwitchLoginSuccess = "TwitchLoginSuccess";

	public static string TwitchLoginFailed = "TwitchLoginFailed";

	public static string TwitchKillerBetAmountChanged = "TwitchKillerBetAmountChanged";

	public static string TwitchKillerBetSettled = "TwitchKillerBetSettled";

	public static string TwitchGameOverBetAmountChanged = "TwitchGameOverBetAmountChanged";

	public static string TwitchGameOverBetSettled = "TwitchGameOverBetSettled";

	public static string TwitchGameOverBetPoolInerestAdded = "TwitchGameOverBetPoolInerestAdded";
}
