/*
 * Checks what survives a restart by calling Boot again, with save files under DataDir read or
 * overwritten between boots: run data, high scores, settings, metagame progress, the options-menu
 * reset and unreadable files. It also reads the human name table from Resources to check a new
 * human's facts and their panel, and drives LevelManager directly to check story order and endless
 * level choice.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine.UI;
using Xunit;

/// <summary>Save data (job 14 and the save-reset part of job 1), a new human's facts (job 17) and LevelManager's level picking.</summary>
public class SaveDataTests : GameTest {
	private static GameDataManager data => Singleton<GameDataManager>.Instance;
	private static LevelManager levels => Singleton<LevelManager>.Instance;

	/// <summary>
	/// Searches HumanFactsUI's children including inactive ones, so labels on a hidden panel are
	/// found; First throws if the name is missing.
	/// </summary>
	private static string text(string labelName) =>
		GameScene.Find("HumanFactsUI").GetComponentsInChildren<Text>(true).First(t => t.name == labelName).text;

	[Fact]
	public void RunData_Metagame_Settings_AndHighScores_ComeBackAtTheNextStart() {
		Boot();
		Do("call SettingsManager.SetCommentatorVolume 0.3", "call MetagameProgressManager.SetProgress P1_EmperorArrived",
			"call TitleScreenUI.OnPlayEndlessButtonClicked", "wait 1");
		string lostHuman = data.GetHumanFacts().GetFullName();
		// The player is killed with no killer, ending the run and recording a high score for this
		// human before the next one is taken.
		Singleton<CharacterTracker>.Instance.GetPlayer().Kill(null);
		Do("wait 1", "call EndlessResultScreen.OnNextHumanClicked", "wait 1", "call DebugMenu.OnKillAllEnemiesClicked", "wait 1",
			"call GameDataManager.IncreaseNumHumansInStorage 5");
		string human = data.GetHumanFacts().GetFullName();
		string level = data.GetCurrentLevelID();
		Assert.Equal(1, data.GetAvailableSkillPoints());

		Boot();
		Do("call TitleScreenUI.OnPlayEndlessButtonClicked", "wait 0.5");
		// After the reboot the run keeps its one win, its level, the new human, its skill point
		// and the five stored humans, while the score belongs to the human lost earlier.
		Assert.Equal((1, level, human, 1, 5), (data.GetNumberOfLevelsWon(), data.GetCurrentLevelID(), data.GetHumanFacts().GetFullName(),
			data.GetAvailableSkillPoints(), data.GetNumHumansInStorage()));
		HighScoreData score = Assert.Single(data.GetHighScores());
		Assert.Equal((1, lostHuman), (score.LevelReached, score.HumanFacts.GetFullName()));
		Assert.Equal(0.3f, Singleton<SettingsManager>.Instance.GetCommentatorVolume());
		Assert.Equal(MetagameProgress.P1_EmperorArrived, Singleton<MetagameProgressManager>.Instance.GetProgress());
		Assert.True(Singleton<MetagameProgressManager>.Instance.HasBeatenFirstLevelOnce());

		// The storage reset must also be written, since the next boot reads back zero.
		Do("call GameDataManager.ResetHumansInStorage");
		Boot();
		Do("call TitleScreenUI.OnPlayEndlessButtonClicked");
		Assert.Equal(0, data.GetNumHumansInStorage());
	}

	[Fact]
	public void ResetFromTheOptionsMenu_ClearsMetagameProgressTutorialsAndTheRun_AndStaysReset() {
		Boot();
		// A level is won and the tutorial marked seen before the reset, so the next boot shows
		// that each of them was cleared.
		Do("call MetagameProgressManager.SetProgress P2_FirstHumanEscaped", "call TitleScreenUI.OnPlayStoryButtonClicked", "wait 1",
			"call DebugMenu.OnKillAllEnemiesClicked", "wait 1", "call SettingsManager.MarkTutorialOverlaySeen", "call SettingsMenu.OnResetGameDataClicked", "wait 0.5");

		Boot();
		Do("call TitleScreenUI.OnPlayStoryButtonClicked", "wait 0.5");
		Assert.Equal(MetagameProgress.P0_None, Singleton<MetagameProgressManager>.Instance.GetProgress());
		Assert.False(Singleton<SettingsManager>.Instance.HasSeenTutorialOverlay());
		Assert.Equal((0, 0, "Story1"), (data.GetNumberOfLevelsWon(), data.GetAvailableSkillPoints(), data.GetCurrentLevelID()));
	}

	[Fact]
	public void UnreadableSave_LoadsItsBackup_OrStartsFreshAndIsNamedInTheResetDialog() {
		Boot();
		Do("call TitleScreenUI.OnPlayEndlessButtonClicked", "call UpgradeManager.IncreaseSkillPoints", "call UpgradeManager.IncreaseSkillPoints");
		// The endless file is cut off mid-object and the story file is not JSON at all; after the
		// next boot only StoryModeData is named, and the endless run comes back with one skill
		// point instead of two, as its backup holds.
		File.WriteAllText(Path.Combine(DataDir, "EndlessModeData.json"), "{\"NumClones\": 3, ");
		File.WriteAllText(Path.Combine(DataDir, "StoryModeData.json"), "not json");

		Boot();
		SaveDataResetDialog dialog = Singleton<GameUIRoot>.Instance.SaveDataResetDialog;
		Assert.True(dialog.gameObject.activeSelf);
		Assert.Equal("StoryModeData", dialog.SaveFileLabel.text);
		Do("call TitleScreenUI.OnPlayEndlessButtonClicked");
		Assert.Equal(1, data.GetAvailableSkillPoints());

		// By the third boot both files were written again, so no reset dialog appears.
		Boot();
		Assert.False(Singleton<GameUIRoot>.Instance.SaveDataResetDialog.gameObject.activeSelf);
	}

	[Fact]
	public void NewRun_GetsAHumanFromTheNameTable_ShownInTheFactsPanel() {
		Boot();
		Do("call TitleScreenUI.OnPlayStoryButtonClicked", "wait 0.5");
		HumanFactSet facts = data.GetHumanFacts();
		// The first line of the table is a header; columns 0 and 1 hold male and female first
		// names, 2 last names and 3 occupations.
		string[] rows = File.ReadAllLines(Path.Combine(System.AppContext.BaseDirectory, "Resources", "HumanNames.txt")).Skip(1).ToArray();
		Assert.Contains(rows, r => r.Split('\t')[facts.GenderIsFemale ? 1 : 0] == facts.FirstName);
		Assert.Contains(rows, r => r.Split('\t')[2] == facts.LastName);
		Assert.Contains(rows, r => r.Split('\t')[3] == facts.Occupation);
		Assert.InRange(facts.Age, 18, 70);
		HumanFavouriteColor color = Singleton<HumanFactsManager>.Instance.FavouriteColors[facts.FavouriteColorIndex];
		Assert.Equal(("Next Human:", facts.GetFullName(), facts.Occupation, facts.Age.ToString(), color.ColorName),
			(text("NextHumanLabel"), text("NameLabel"), text("OccupationLabel"), text("AgeLabel"), text("FavColorLabel")));
	}

	[Fact]
	public void StoryLevels_PlayInTableOrder_AndStayOnTheLastAtTheEnd() {
		Boot();
		Do("call TitleScreenUI.OnPlayStoryButtonClicked");
		var played = new List<string> { data.GetCurrentLevelID() };
		// Seven wins from Story1 walk the table to Story7, and a further pick stays on Story7.
		for (int i = 0; i < 7; i++) {
			levels.MarkCurrentLevelAsWon();
			levels.PickNextLevel();
			played.Add(data.GetCurrentLevelID());
		}
		Assert.Equal(new[] { "Story1", "Story2", "Story3", "Story4", "Story5", "Story6", "Story7", "Story7" }, played);
	}

	[Fact]
	public void StoryStartLevel_IsTheFirstLevelOfTheHighestChapterReached() {
		Boot();
		Do("call TitleScreenUI.OnPlayStoryButtonClicked");
		var starts = new List<string>();
		foreach (MetagameProgress progress in new[] { MetagameProgress.P1_EmperorArrived, MetagameProgress.P2_FirstHumanEscaped, MetagameProgress.P4_HarvestStarted }) {
			Singleton<MetagameProgressManager>.Instance.SetProgress(progress);
			// Progress P1 starts at Story1, while both P2 and P4 start at Story5.
			levels.ResetCurrentLevelToStart();
			starts.Add(data.GetCurrentLevelID());
		}
		Assert.Equal(new[] { "Story1", "Story5", "Story5" }, starts);
	}

	[Fact]
	public void EndlessLevels_AreTheLeastPlayedInTheTier_LevelsBeforePrefabs_TiesAtRandom() {
		Boot();
		Do("call TitleScreenUI.OnPlayEndlessButtonClicked");
		var tied = new HashSet<string>();
		// With nothing won all three Bronze levels tie, and 30 picks are expected to turn up each
		// of them.
		for (int i = 0; i < 30; i++) {
			levels.PickNextLevel();
			tied.Add(data.GetCurrentLevelID());
		}
		Assert.Equal(new[] { "Bronze1", "Bronze2", "Bronze3" }, tied.OrderBy(id => id));

		// Wins add up across both calls, since nothing is reset between them; ten picks with one
		// distinct result show that the choice is fixed once play counts break the tie.
		string[] picksAfterWinning(params string[] won) {
			foreach (string id in won) {
				data.SetCurrentLevelID(id);
				levels.MarkCurrentLevelAsWon();
			}
			var picks = new HashSet<string>();
			for (int i = 0; i < 10; i++) {
				levels.PickNextLevel();
				picks.Add(data.GetCurrentLevelID());
			}
			return picks.ToArray();
		}
		// Silver1 shares its prefab with both wins; Silver2's prefab is unplayed.
		Assert.Equal(new[] { "Silver2" }, picksAfterWinning("Bronze1", "Bronze3"));
		// Titanium1 played once outweighs Titanium2's prefab played five times.
		Assert.Equal(new[] { "Titanium2" }, picksAfterWinning("Titanium1", "Bronze2", "Silver2", "Gold2", "Diamond2", "Bronze2"));
	}
}
