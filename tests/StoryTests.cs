using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class StoryTests : GameTest {
	private void save(string key, string json) {
		Directory.CreateDirectory(DataDir);
		File.WriteAllText(Path.Combine(DataDir, key + ".json"), json);
	}

	[Fact]
	public void Scratch() {
		save("MetagameData", "{\"CurrentProgress\":4,\"HighestProgressReached\":4,\"FirstEscapedHumansData\":{\"HumanFacts\":{\"FirstName\":\"Ruth\",\"LastName\":\"Taylor\",\"FavouriteColorIndex\":2},\"Upgrades\":{}}}");
		save("StoryModeData", "{\"LevelIDsBeatenThisPlaythrough\":[\"Story5\",\"Story6\"],\"LevelPrefabsBeatenThisPlaythrough\":[\"Arena1\",\"Arena2\"],\"CurentLevelID\":\"Story7\",\"HumanFacts\":{\"FirstName\":\"Henry\",\"LastName\":\"Smith\"},\"PlayerUpgrades\":{}}");
		Boot();
		Do("call TitleScreenUI.OnPlayStoryButtonClicked", "wait 2", "touch ArenaLiftEnterTrigger", "wait 7", "call TutorialOverlay.OnOKClicked", "call DebugMenu.OnKillAllEnemiesClicked");
		FirstPersonMover player = Singleton<CharacterTracker>.Instance.GetPlayer();
		for (int i = 0; i < 25; i++) {
			Do("wait 0.5");
			var bots = UnityEngine.Object.FindObjectsOfType<AIGarbageRobotEscapeController>();
			var hideout = UnityEngine.Object.FindObjectOfType<HideoutBuilding>();
			Console.WriteLine($"t {Time.time:F1} player {player.transform.position} parent {player.transform.parent?.name} bots {string.Join(",", bots.Select(b => b.transform.position.ToString()))} hideout {(hideout == null ? "-" : hideout.transform.position.ToString())}");
		}
	}
}
