using UnityEngine;

/// <summary>
/// The UI as the scene holds it: the panels that start hidden until their Show (the blank scene makes
/// every placeholder active), and the debug menu under the canvas, hidden, so its buttons can be
/// called. Runs before the scene's Awake, so hidden panels wake when first shown.
/// </summary>
public static class UiSetup {
	public static void Configure() {
		GameUIRoot ui = Singleton<GameUIRoot>.Instance;
		Component[] hiddenAtStart = {
			ui.SaveDataResetDialog, ui.TutorialOverlay, ui.EscMenu, ui.SettingsMenu, ui.UpgradeUI, ui.GhostWinUI,
			ui.EndChapter2Panel, ui.DifficultyShiftUI, ui.TwitchKillerBetPoolDisplay, ui.TwitchGameOverBetPoolDisplay,
			ui.TwitchKillerBetWinUI, ui.TwitchGameOverBetWinUI, ui.TwitchCloneCreatedUI, ui.TwitchEnemySettingsMenu,
			ui.TwitchEnemyVoteUI, ui.TwitchModeSidebar, Singleton<ErrorManager>.Instance.ErrorWindow,
		};
		foreach (Component panel in hiddenAtStart) panel.gameObject.SetActive(false);

		GameObject debugMenu = new GameObject("DebugMenu");
		debugMenu.transform.SetParent(ui.transform, false);
		debugMenu.AddComponent<DebugMenu>();
		debugMenu.SetActive(false);
	}
}
