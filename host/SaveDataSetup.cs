using UnityEngine;

/// <summary>
/// The inspector values of the save and data-table managers that a blank scene leaves empty: the
/// resource names of the level and name tables (src/Resources/*.txt), the favourite colours and age
/// range of a new human, the settings defaults, the endless tiers the level picking walks, and the
/// human facts panel (a UI object no singleton refers to, so the blank scene lacks it).
/// Runs before the scene's Awake, since LevelManager reads its tables there.
/// </summary>
public static class SaveDataSetup {
	public static void Configure() {
		LevelManager levels = Singleton<LevelManager>.Instance;
		levels.PathUnderAssets = "StoryLevels";
		levels.EndlessPathUnderAssets = "EndlessLevels";

		HumanFactsManager facts = Singleton<HumanFactsManager>.Instance;
		facts.SpreadsheetPathUnderAssets = "HumanNames";
		facts.AgeRange = new MinMaxRange { Min = 18f, Max = 70f };
		facts.FavouriteColors = new[] {
			new HumanFavouriteColor { ColorName = "Red", ColorValue = Color.red },
			new HumanFavouriteColor { ColorName = "Green", ColorValue = Color.green },
			new HumanFavouriteColor { ColorName = "Blue", ColorValue = Color.blue },
			new HumanFavouriteColor { ColorName = "Yellow", ColorValue = Color.yellow },
		};

		Transform factsPanel = PrefabSetup.Child(Singleton<GameUIRoot>.Instance.transform, "HumanFactsUI", Vector3.zero);
		BlankScene.Fill(factsPanel.gameObject.AddComponent<HumanFactsUI>(), factsPanel, false, 1);

		SettingsManager settings = Singleton<SettingsManager>.Instance;
		settings.MinMouseSensitivity = 0.5f;
		settings.MaxMouseSensitivity = 5f;
		settings.DefaultMouseSensitivity = 2f;
		settings.DefaultSubtitles = true;
		settings.DefaultSoundVolume = 1f;
		settings.DefaultMusicVolume = 0.7f;
		settings.DefaultCommentatorVolume = 1f;
		settings.DefaultMaxTwitchSpawnsPerEnemyType = 3;
		settings.DefaultMaxTwitchEnemiesPerPlayerPerRound = 2;

		// Two rounds in each tier from Bronze to Diamond, then Titanium with no end.
		Singleton<EndlessModeManager>.Instance.TierDescriptions = new[] {
			tier(DifficultyTier.Bronze, 2, new Color(0.8f, 0.5f, 0.2f)),
			tier(DifficultyTier.Silver, 2, new Color(0.75f, 0.75f, 0.75f)),
			tier(DifficultyTier.Gold, 2, new Color(1f, 0.84f, 0f)),
			tier(DifficultyTier.Diamond, 2, new Color(0.7f, 0.9f, 1f)),
			tier(DifficultyTier.Titanium, -1, new Color(0.55f, 0.57f, 0.6f)),
		};
	}

	private static EndlessTierDescription tier(DifficultyTier difficultyTier, int numRounds, Color color) {
		return new EndlessTierDescription {
			Tier = difficultyTier,
			TierDescription = difficultyTier.ToString(),
			TextColor = color,
			NumRounds = numRounds,
			LabelSprite = new Sprite(),
		};
	}
}
