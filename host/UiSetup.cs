using UnityEngine;

/// <summary>
/// The UI as the scene holds it: the panels that start hidden until their Show (the blank scene makes
/// every placeholder active); an Animator on the panels that play their intro on one; the options
/// menu's controls wired to its handlers, as the scene wires them, so moving a slider or a toggle
/// changes the setting; and the debug menu under the canvas, hidden, so its buttons can be called.
/// Runs before the scene's Awake, so hidden panels wake when first shown.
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
		foreach (GameObject animated in new[] { ui.DifficultyShiftUI.gameObject, ui.EndlessResultScreen.gameObject, ui.GhostWinUI.ContinuePanel }) animated.AddComponent<Animator>();

		SettingsMenu menu = ui.SettingsMenu;
		menu.InvertMouseToggle.onValueChanged.AddListener(_ => menu.OnInvertMouseValueChanged());
		menu.MouseSensitivitySlider.onValueChanged.AddListener(_ => menu.OnMouseSensitivityValueChanged());
		menu.ScreenResolutionDropDown.onValueChanged.AddListener(_ => menu.OnScreenResolutionChanged());
		menu.QualityDropDown.onValueChanged.AddListener(_ => menu.OnQualityValueChanged());
		menu.FullScreenToggle.onValueChanged.AddListener(_ => menu.OnFullScreenToggleChanged());
		menu.SoundVolume.onValueChanged.AddListener(_ => menu.OnSoundVolumeChanged());
		menu.MusicVolume.onValueChanged.AddListener(_ => menu.OnMusicVolumeChanged());
		menu.CommentatorsVolume.onValueChanged.AddListener(_ => menu.OnCommentatorsVolumeChanged());
		menu.SubtitlesToggle.onValueChanged.AddListener(_ => menu.OnSubtitleValueChanged());
		TwitchEnemySettingsMenu enemyLimits = ui.TwitchEnemySettingsMenu;
		enemyLimits.MaxEnemiesPerPlayerSlider.onValueChanged.AddListener(_ => enemyLimits.OnSliderValueChanged());

		GameObject debugMenu = PrefabSetup.Child(ui.transform, "DebugMenu", Vector3.zero).gameObject;
		debugMenu.AddComponent<DebugMenu>();
		debugMenu.SetActive(false);
	}
}
