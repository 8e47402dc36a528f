using System.Linq;
using UnityEngine;
using Xunit;

public class RoundTests : GameTest {
	void state(string tag) {
		FirstPersonMover p = Singleton<CharacterTracker>.Instance.GetPlayer();
		System.Console.WriteLine(tag + " t=" + Time.time + " scale " + Time.timeScale + " target " + Singleton<ArenaLiftManager>.Instance.GetLiftTarget() + " player " + (p == null ? "none" : p.transform.position + " " + p.IsAlive()) + " level " + Singleton<GameDataManager>.Instance.GetCurrentLevelID() + " won " + Singleton<GameDataManager>.Instance.GetNumberOfLevelsWon() + " enemies " + string.Join(",", Singleton<CharacterTracker>.Instance.GetEnemyCharacters().Where(e => e.IsAlive()).Select(e => e.name)));
	}
	[Fact]
	public void Scratch() {
		Boot();
		Do("call TitleScreenUI.OnPlayEndlessButtonClicked", "wait 3");
		for (int round = 0; round < 4; round++) {
			state("start");
			Do("touch ArenaLiftExitTrigger", "touch ArenaLiftEnterTrigger", "wait 7", "call TutorialOverlay.OnOKClicked");
			state("arena");
			Do("screen", "call DebugMenu.OnKillAllEnemiesClicked", "wait 5", "touch ArenaLiftExitTrigger", "touch ArenaLiftEnterTrigger", "wait 6");
		}
		state("before death");
		Do("touch ArenaLiftExitTrigger", "touch ArenaLiftEnterTrigger", "wait 7");
		FirstPersonMover player = Singleton<CharacterTracker>.Instance.GetPlayer();
		player.Kill(Singleton<CharacterTracker>.Instance.GetEnemyCharacters().First());
		Do("wait 8", "screen");
		state("after death");
	}
}
