/*
 * Checks story progress across restarts: a second Boot in the same test must read back what the
 * first one saved, which is how persistence is proven. Tests set progress and move through levels
 * with scripted steps, then compare the current and highest progress, the current level ID and the
 * saved JSON. The static properties are expression-bodied and so look up the singleton on every
 * access, always giving the instance from the latest Boot.
 */
using System.IO;
using Xunit;

/// <summary>Story progress and cutscenes (job 15), and the progress rules: the highest only rises, the chapter select, old saves.</summary>
public class StoryTests : GameTest {
	private static MetagameProgressManager progress => Singleton<MetagameProgressManager>.Instance;
	private static string level => Singleton<GameDataManager>.Instance.GetCurrentLevelID();

	[Fact]
	public void WinningTheGarbageEscapeLevel_RecordsP2_AndSavesTheEscapedHuman_ThenChapter2Starts() {
		Boot();
		// Places the player in Story4 at P1, enters the lift, dismisses the tutorial and kills all
		// enemies; afterwards the garbage force field is off but progress is still P1, so winning
		// the round alone does not advance the story.
		Do("call MetagameProgressManager.SetProgress P1_EmperorArrived", "call TitleScreenUI.OnPlayStoryButtonClicked",
			"call GameDataManager.SetCurrentLevelID Story4", "call LevelManager.CleanUpLevel", "call LevelManager.SpawnCurrentLevel",
			"touch ArenaLiftEnterTrigger", "wait 7", "call TutorialOverlay.OnOKClicked", "call DebugMenu.OnKillAllEnemiesClicked", "wait 8");
		Assert.False(Singleton<GarbageManager>.Instance.GarbageForceField.activeSelf);
		Assert.Equal(MetagameProgress.P1_EmperorArrived, progress.GetProgress());
		// The human played now, kept to check it becomes the recorded first escaped human.
		HumanFactSet facts = Singleton<HumanFactsManager>.Instance.GetCurrentHumanFacts();
		string human = facts.GetFullName();

		Do("touch GarbageEscapeCutsceneTrigger", "call GarbageEscapeCutscene.StartSynchingPlayerCamera", "call GarbageEscapeCutscene.ReparentPlayerToBarge",
			"call GarbageEscapeCutscene.ShowGhostWinScene", "wait 5");
		Assert.True(Singleton<GameUIRoot>.Instance.GhostWinUI.ContinuePanel.activeInHierarchy);
		// Continuing moves to Story5 with a new human; P2 and the escaped human's name are checked
		// only after another Boot, showing they were saved.
		Do("call GhostWinUI.OnContinueButtonClicked", "wait 1");
		Assert.Equal("Story5", level);
		Assert.NotSame(facts, Singleton<HumanFactsManager>.Instance.GetCurrentHumanFacts());

		Boot();
		Assert.Equal(MetagameProgress.P2_FirstHumanEscaped, progress.GetProgress());
		Assert.Equal(human, progress.GetFirstEscapedHumanData().HumanFacts.GetFullName());
	}

	[Fact]
	public void TheStationsJetpackBots_ComeFastForTheSetTimeFromWhenSpawningBegins() {
		Boot();
		Do("wait 5");
		CentauriStationScene station = UnityEngine.Object.Instantiate(Singleton<CentauriStationCinematicManager>.Instance.ScenePrefab);
		// Cut to 3 seconds so the fast spawns are still running when the count is taken at 1.9
		// seconds; a range of 4 to 6 is accepted rather than one exact count.
		station.TimeToTransitionToSlowerSpawns = 3f;
		station.BeginSpawningJetpackBots();
		Do("wait 1.9");
		Assert.InRange(UnityEngine.Object.FindObjectsOfType<CentauriJetpackMover>().Length, 4, 6);
	}

	[Fact]
	public void HighestProgress_OnlyRises_AndComesBackAtTheNextStart() {
		Boot();
		// Setting P3 then P1 lowers the current progress but not the highest, and the next Boot
		// shows both values were saved.
		Do("call MetagameProgressManager.SetProgress P3_ReachedAlphaCentauri", "call MetagameProgressManager.SetProgress P1_EmperorArrived");
		Boot();
		Assert.Equal(MetagameProgress.P1_EmperorArrived, progress.GetProgress());
		// True for stages up to the highest reached and false above it.
		Assert.True(progress.HighestProgressReached(MetagameProgress.P3_ReachedAlphaCentauri));
		Assert.False(progress.HighestProgressReached(MetagameProgress.P4_HarvestStarted));
	}

	[Fact]
	public void ChapterSelect_OpensOnlyOnceP5IsReached_AndEachChapterRestartsAtItsFirstLevel() {
		Boot();
		// Below P5 the play button goes straight into story mode with the chapter select hidden.
		Do("call MetagameProgressManager.SetProgress P4_HarvestStarted", "call TitleScreenUI.OnPlayStoryButtonClicked", "wait 0.5");
		Assert.False(The<StoryModeChapterSelect>().gameObject.activeSelf);
		Assert.True(Singleton<GameFlowManager>.Instance.IsStoryMode());

		Boot();
		Do("call MetagameProgressManager.SetProgress P5_DestroyedAlphaCentauri", "call TitleScreenUI.OnPlayStoryButtonClicked");
		Assert.True(The<StoryModeChapterSelect>().gameObject.activeSelf);
		Do("call StoryModeChapterSelect.OnChapter2Clicked", "wait 0.5");
		// Chapter 2 starts at Story5 and sets the current progress back to P2.
		Assert.Equal(("Story5", MetagameProgress.P2_FirstHumanEscaped), (level, progress.GetProgress()));

		Boot();
		// The chapter select still opens here although the current progress is P2, since the
		// highest is still P5; chapter 1 resets to P0 at Story1 without lowering the highest.
		Do("call TitleScreenUI.OnPlayStoryButtonClicked", "call StoryModeChapterSelect.OnChapter1Clicked", "wait 0.5");
		Assert.Equal(("Story1", MetagameProgress.P0_None), (level, progress.GetProgress()));
		Assert.True(progress.HighestProgressReached(MetagameProgress.P5_DestroyedAlphaCentauri));
	}

	[Fact]
	public void AnOldSaveWithEscapedHumans_MovesToP2_WithAFirstHuman_AndRestartsAtChapter2() {
		Directory.CreateDirectory(DataDir);
		// A save written before Boot with two escaped humans and a lower highest value than the
		// current one.
		File.WriteAllText(Path.Combine(DataDir, "MetagameData.json"), "{\"CurrentProgress\": 1, \"HighestProgressReached\": 0, \"NumHumansEscaped\": 2}");
		Boot();
		Do("call TitleScreenUI.OnPlayStoryButtonClicked", "wait 0.5");
		// Loading it moves straight to P2 and Story5, raises the highest to at least P1 and
		// creates a first escaped human; the file is then rewritten with the escaped count at 0.
		Assert.Equal(("Story5", MetagameProgress.P2_FirstHumanEscaped), (level, progress.GetProgress()));
		Assert.True(progress.HighestProgressReached(MetagameProgress.P1_EmperorArrived));
		Assert.NotNull(progress.GetFirstEscapedHumanData().HumanFacts);
		Assert.Contains("\"NumHumansEscaped\": 0", File.ReadAllText(Path.Combine(DataDir, "MetagameData.json")));
	}
}
