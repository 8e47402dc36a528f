using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The UI as the scene holds it: the panels that start hidden until their Show (the blank scene makes
/// every placeholder active); an Animator on the panels that play their intro on one; the options
/// menu's controls wired to its handlers, as the scene wires them, so moving a slider or a toggle
/// changes the setting, and the slider of the chat enemy-limit row prefab to its row, as the prefab wires it (a
/// persistent call, which each row's copy keeps); the debug menu under the canvas, hidden, so its buttons can be
/// called; the new-version panel's texts; and the HUD parts and title logo that no manager refers to.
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
		TwitchEnemySettingDiplay row = enemyLimits.TwitchEnemyDisplayPrefab;
		row.MaxEnemiesSlider.onValueChanged.AddPersistentListener(row, "OnSliderValueChanged");

		// The new-version panel's texts, inspector strings; "|||" breaks a line.
		NewVersionPanel newVersion = ui.TitleScreenUI.NewVersionPanel;
		newVersion.MajorVersionText = "A new major version is out, with new levels and enemies.|||Download it from the website.";
		newVersion.MinorVersionText = "A new version is out, with fixes and improvements. Download it from the website.";

		GameObject debugMenu = PrefabSetup.Child(ui.transform, "DebugMenu", Vector3.zero).gameObject;
		debugMenu.AddComponent<DebugMenu>();
		debugMenu.SetActive(false);
		configureHud(ui);
	}

	/// <summary>
	/// The parts that no manager refers to: beside the energy bar, in the game's HUD that the title screen hides (so
	/// they start once a game is on), the round number with the endless tier, the note of upgrades to spend and the
	/// bow's crosshairs; and the title screen's logo that its animation shakes.
	/// </summary>
	private static void configureHud(GameUIRoot ui) {
		Transform hud = ui.EnergyUI.transform;
		RoundInfoDisplay roundInfo = PrefabSetup.Child(hud, "RoundInfoDisplay", Vector3.zero).gameObject.AddComponent<RoundInfoDisplay>();
		roundInfo.RoundNumberLabel = label(roundInfo.transform, "RoundNumberLabel", new Vector3(-40f, 0f, 0f));
		roundInfo.DifficultyLabel = label(roundInfo.transform, "DifficultyLabel", new Vector3(40f, 0f, 0f));
		UpgradeAvailableText upgrades = PrefabSetup.Child(hud, "UpgradeAvailableText", Vector3.zero).gameObject.AddComponent<UpgradeAvailableText>();
		upgrades.Label = label(upgrades.transform, "UpgradeAvailableLabel", Vector3.zero);
		GameObject crosshairs = PrefabSetup.Child(hud, "Crosshairs", Vector3.zero).gameObject;
		crosshairs.AddComponent<Image>();
		crosshairs.AddComponent<CrosshairsUI>();

		TitleScreenLogoAnimator logo = PrefabSetup.Child(ui.TitleScreenUI.transform, "TitleLogo", Vector3.zero).gameObject.AddComponent<TitleScreenLogoAnimator>();
		logo.InnerLogo = PrefabSetup.Child(logo.transform, "InnerLogo", Vector3.zero).gameObject;
		logo.VibrateAmount = 5f;
		logo.VibrateDuration = 0.3f;
	}

	private static Text label(Transform parent, string name, Vector3 localPosition) =>
		PrefabSetup.Child(parent, name, localPosition).gameObject.AddComponent<Text>();
}
