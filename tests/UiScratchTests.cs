using System.Linq;
using UnityEngine;
using Xunit;

public class UiScratchTests : GameTest {
	[Fact]
	public void Scratch() {
		Boot();
		Do("call TitleScreenUI.OnPlayEndlessButtonClicked", "wait 14", "call DebugMenu.OnIncreaseSkillPointsClicked", "call DebugMenu.OnIncreaseSkillPointsClicked", "call DebugMenu.OnIncreaseSkillPointsClicked");
		System.Console.WriteLine("buy bow " + Singleton<UpgradeManager>.Instance.BuyUpgrade(UpgradeType.BowUnlock) + " jet " + Singleton<UpgradeManager>.Instance.BuyUpgrade(UpgradeType.Jetpack));
		var ui = Singleton<GameUIRoot>.Instance.EnergyUI;
		Do("wait 1");
		System.Console.WriteLine("ui active " + ui.isActiveAndEnabled + " bar " + ui.EnergyBar.value + "/" + ui.EnergyBar.maxValue);
		Do("key Alpha2", "wait 0.5");
		for (int i = 0; i < 6; i++) { Do("key Mouse0 0.6", "wait 0.2"); System.Console.WriteLine("bar " + ui.EnergyBar.value + " err " + ui.ErrorLabel.gameObject.activeSelf + " " + ui.ErrorLabel.text); }
		Do("wait 3");
		System.Console.WriteLine("bar " + ui.EnergyBar.value + " err " + ui.ErrorLabel.gameObject.activeSelf);
		Do("key LeftShift 0.3");
		System.Console.WriteLine("jet during? " + ui.JetpackActiveIndicator.activeSelf);
		Do("wait 1");
		System.Console.WriteLine("jet after " + ui.JetpackActiveIndicator.activeSelf + " bar " + ui.EnergyBar.value);
	}
}
