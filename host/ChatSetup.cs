using UnityEngine;
using UnityEngine.UI;
using static PrefabSetup;

/// <summary>
/// The chat mode's inspector values and prefabs a blank scene lacks: the login screen's link back to its setup screen
/// (a cycle the blank scene does not close) and its failure message; the setup screen's sliders and
/// toggle wired to their handlers as the scene wires them, and the default coin rates; the coin, spawn and bet
/// managers' timings, costs and limits; one audience row with one section in the stands, and the pooled audience
/// section, spawn and cheer animators, name tag and emote sprite; the tweened parts of the bet pools (the interest
/// badge holding its percentage), bet win screens, vote screen and clone notice. Call it after PrefabSetup.
/// </summary>
public static class ChatSetup {
	public static void Configure() {
		GameUIRoot ui = Singleton<GameUIRoot>.Instance;
		TwitchSetupScreen setupScreen = ui.TitleScreenUI.TwitchSetupUI;
		TwitchLoginScreen login = setupScreen.LoginScreen;
		login.SetupScreen = setupScreen;
		login.LoginFailedMessage.AddComponent<ITweenMover>();
		login.LoginFailedMessage.AddComponent<Text>().text = "Login failed";
		login.FailedMessageStartScale = 0.5f;
		login.FailedMessageHash.TimeToTravel = 0.3f;
		setupScreen.CoinsEarnedPerMinuteSlider.onValueChanged.AddListener(_ => setupScreen.OnCoinsEarnedPerMinuteSliding());
		setupScreen.NewViewerStartingCoinsSlider.onValueChanged.AddListener(_ => setupScreen.OnNewViewerStartingCoinsSliding());
		setupScreen.SubscribersGuaranteedSelectionSlider.onValueChanged.AddListener(_ => setupScreen.OnSubscribersGuaranteedSelectionChanged());
		setupScreen.AudienceVotesOnUpgradesToggle.onValueChanged.AddListener(_ => setupScreen.OnAudienceVotesOnUpgradeChanged());

		TwitchManager twitch = Singleton<TwitchManager>.Instance;
		twitch.DefaultCoinsEarnedPerMinute = 10;
		twitch.DefaultNewViewerStartingCoins = 100;

		TwitchCurrencyManager currency = Singleton<TwitchCurrencyManager>.Instance;
		currency.SecondsBetweenTwitchUpdates = 60f;
		currency.SecondsBetweenSaving = 5f;
		currency.SecondsBeforeActiveWatcherTimeout = 600f;
		currency.SecondsBetweenTwitchAnalyticsUpdates = 300f;

		TwitchEnemySpawnManager spawns = Singleton<TwitchEnemySpawnManager>.Instance;
		spawns.CloneCost = 100;
		spawns.MaxClones = 3;
		spawns.MaxEnemiesPerRound = 10;
		spawns.SecondsBetweenSpawns = 1f;
		spawns.ReinforcementSpawnArea.transform.position = new Vector3(0f, 0f, 10f);
		spawns.ReinforcementSpawnArea.transform.localScale = new Vector3(12f, 1f, 12f);
		EnemyNameTag nameTag = Prefab<EnemyNameTag>("EnemyNameTag", true, typeof(FollowWorldTransform));
		emoteSprite(nameTag.EmoteSprite);
		spawns.TwitchEnemyNameTagPool.Prefab = nameTag.transform;

		TwitchBettingManager bets = Singleton<TwitchBettingManager>.Instance;
		bets.GameOverPoolRoundWinMultiplier = 1.1f;
		bets.EnvironmentKillerID = "other";
		bets.MinBet = 1;
		bets.DefaultBet = 10;

		TwitchAudienceEmoteManager emotes = Singleton<TwitchAudienceEmoteManager>.Instance;
		emotes.CheerTimePerBit = 0.02f;
		emotes.EmoteTimeToLive = 3f;
		emotes.ForwardOffset = 2f;
		emotes.RightOffset = 3f;
		emotes.EmoteSpawnOffset = new Vector3(0f, 2f, 0f);
		emotes.AudienceEmoteSpritePool.Prefab = emoteSprite(Prefab<TwitchAudienceEmoteSprite>("AudienceEmoteSprite", false, typeof(SpriteRenderer), typeof(DestroyPooledAfterWait))).transform;

		configureAudience();
		configureBetScreens(ui);

		TwitchEnemyVoteUI vote = ui.TwitchEnemyVoteUI;
		vote.VoteLetters = new[] { "A", "B", "C", "D", "E", "F", "G", "H" };
		vote.UsernamePrefab = Prefab<TwitchUsernameDisplay>("VoteUsername", true, typeof(Text), typeof(ITweenMover));
		vote.VoteDisplayPrefab.UsernameMoveHash.TimeToTravel = 0.3f;
		vote.VoteDisplayPrefab.UsernameSpacing = new Vector2(0f, -20f);
		ui.TwitchCloneCreatedUI.gameObject.AddComponent<Animator>();
	}

	/// <summary>One row of stands with one section 30 units beyond the arena's centre, and the pooled animated parts.</summary>
	private static void configureAudience() {
		AudienceRoot audience = Singleton<AudienceRoot>.Instance;
		AudienceRow row = Child(audience.transform, "AudienceRow", Vector3.zero).gameObject.AddComponent<AudienceRow>();
		AudienceSectionStatic section = Child(row.transform, "AudienceSection", Vector3.zero).gameObject.AddComponent<AudienceSectionStatic>();
		section.transform.position = new Vector3(0f, 10f, 40f);
		row.Sections = new[] { section };
		audience.AudienceRows = new[] { row };

		AudienceSectionAnimated animatedSection = Prefab<AudienceSectionAnimated>("AudienceSectionAnimated", false);
		using (Engine.PrefabScope()) {
			for (int i = 0; i < 6; i++) animatedSection.AudienceMembers.Add(Child(animatedSection.transform, "AudienceMember" + i, new Vector3(i - 2.5f, 0f, 0f)));
		}
		audience.AudienceAnimatedSectionPool.Prefab = animatedSection.transform;

		AudienceSpawnEnemyAnimator spawnAnimator = Prefab<AudienceSpawnEnemyAnimator>("AudienceSpawnEnemyAnimator", false, typeof(ITweenMover), typeof(Animator));
		spawnAnimator.MoveToSpawnPositionHash.TimeToTravel = 1f;
		spawnAnimator.MoveBackHash.TimeToTravel = 1f;
		spawnAnimator.RotateBackHash.TimeToTravel = 0.5f;
		spawnAnimator.SpawnInstantiationTime = 0.5f;
		spawnAnimator.SpawnWaitAfterInstantiateTime = 0.5f;
		audience.AudienceSpawnEnemyAnimatorPool.Prefab = spawnAnimator.transform;
		audience.AudienceCheerAnimatorPool.Prefab = Prefab<AudienceCheerAnimator>("AudienceCheerAnimator", false, typeof(Animator)).transform;
	}

	/// <summary>The bet pools' rows and the bet win screens' name labels: tweened UI prefabs; the win screens' timings.</summary>
	private static void configureBetScreens(GameUIRoot ui) {
		foreach (TwitchBetPoolDisplay pool in new TwitchBetPoolDisplay[] { ui.TwitchKillerBetPoolDisplay, ui.TwitchGameOverBetPoolDisplay }) {
			TwitchBetAlternativeDisplay row = Prefab<TwitchBetAlternativeDisplay>("BetAlternative", true, typeof(ITweenMover), typeof(Animator));
			row.MoveHash.TimeToTravel = 0.3f;
			row.NewBetScaleHash.TimeToTravel = 0.3f;
			pool.BetAlternativePrefab = row;
			pool.betDisplaySpacing = new Vector2(0f, -30f);
			pool.BetPoolIncraseScaleHash.TimeToTravel = 0.3f;
			pool.BetPoolPercentageLabel.transform.SetParent(pool.BetPoolIncreaseLabel.transform, false);
			pool.BetPoolInterestDisplayTime = 2f;
			pool.DigitsBeforeScootingToLeft = 4;
		}
		foreach (TwitchBetWinUI winScreen in new[] { ui.TwitchKillerBetWinUI, ui.TwitchGameOverBetWinUI }) {
			TwitchBetWinUsername username = Prefab<TwitchBetWinUsername>("BetWinUsername", true, typeof(ITweenMover));
			username.ScaleUpHash.TimeToTravel = 0.3f;
			winScreen.UsernamePrefab = username;
			winScreen.NoWinnersScaleHash.TimeToTravel = 0.3f;
			winScreen.WaitTimeBeforeDistributingPrizePool = 1f;
			winScreen.WaitTimeAfterDistributingPrizePool = 2f;
			winScreen.MaxTimeToShowBetWins = 3f;
			winScreen.MaxBetWinsToShow = 10;
			winScreen.MaxWaitTimeBetweenWinDisplays = 0.5f;
			winScreen.MaxScale = 1f;
		}
	}

	private static TwitchAudienceEmoteSprite emoteSprite(TwitchAudienceEmoteSprite sprite) {
		sprite.StartScale = 0f;
		sprite.TargetScale = 1f;
		sprite.TargetScale2 = 1.2f;
		sprite.TimeToScaleUp = 0.3f;
		sprite.WobbleTime = 0.5f;
		return sprite;
	}
}
