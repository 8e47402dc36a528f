/*
 * Drives chat mode end to end. Each test boots the game, logs in through the title screen's setup
 * form, and feeds viewer and streamer messages in as action lines. It then reads back the game's
 * chat replies, coin balances, bet pools or UI state. The helpers follow one flow: login types a
 * name and token, start sets the coin rate and begins the game, toArena rides the lift into a
 * round, and said keeps only the game's own chat lines. Several tests call Boot a second time to
 * check that settings or balances come back after a fresh start.
 */
using System.Linq;
using Xunit;

/// <summary>Chat mode (jobs 18-22): login and setup, coins, spawns, bets, help, emotes and cheers.</summary>
public class ChatTests : GameTest {
	/// <summary>
	/// These are expression-bodied, so each use looks the singleton up again instead of keeping an
	/// instance from before a later Boot.
	/// </summary>
	private static GameUIRoot ui => Singleton<GameUIRoot>.Instance;
	private static TwitchSetupScreen setup => ui.TitleScreenUI.TwitchSetupUI;
	/// <summary>
	/// Lookups work in any case: a test reads coins("Carol") for the viewer who chatted as carol.
	/// </summary>
	private static int coins(string viewer) => Singleton<TwitchCurrencyManager>.Instance.GetNumCoins(viewer);
	private static FirstPersonMover player => Singleton<CharacterTracker>.Instance.GetPlayer();

	/// <summary>
	/// The default token makes login succeed. An empty one types nothing after the name and Tab,
	/// which gives the refused case.
	/// </summary>
	private void login(string token = "oauth:abc") {
		Boot();
		Do("call TitleScreenUI.OnTwitchButtonClicked", "type Streamer", "key Tab 0.02", "type " + token, "key Return 0.02");
	}

	/// <summary>Starts the chat-mode game at one coin a minute, so balances stay as chat leaves them.</summary>
	private void start(int coinsPerMinute = 1) {
		// The slider is set after login, while the setup screen shows; tests that need balances to
		// grow pass 30.
		setup.CoinsEarnedPerMinuteSlider.value = coinsPerMinute;
		Do("call TwitchSetupScreen.OnStartGameClicked", "wait 1");
	}

	/// <summary>
	/// The 8 s wait covers the lift ride, then the tutorial overlay is dismissed.
	/// </summary>
	private void toArena() => Do("touch ArenaLiftEnterTrigger", "wait 8", "call TutorialOverlay.OnOKClicked", "wait 0.5");

	/// <summary>The authored spawn ID has capitals (chat words are lowercased): set before the level spawns.</summary>
	private static void authoredSwordsmanID() => Singleton<EnemyFactory>.Instance.GetEnemyPrefab(EnemyType.Swordsman1).SpawnID = "Swordsman1";

	/// <summary>Runs action lines and returns the chat lines the game sent meanwhile.</summary>
	private string said(params string[] lines) =>
		string.Join("\n", Printed(lines).Split('\n').Where(l => l.StartsWith("[chat] #streamer: ")));

	/// <summary>
	/// Killer and game-over pools are searched together for exactly one match, so a name in neither
	/// (or in both) throws. The match is case-exact, hence pool("Bronze") for the tier typed as
	/// bronze.
	/// </summary>
	private static int pool(string betName) =>
		Singleton<TwitchBettingManager>.Instance.GetKillerBetAmounts().Concat(Singleton<TwitchBettingManager>.Instance.GetGameOverBetAmounts()).Single(b => b.BetName == betName).BetAmount;

	// ---- job 18: login and setup ----

	[Fact]
	public void LoginWithoutATokenIsRefusedAndWithOneOpensTheSetupScreen() {
		// An empty token leaves the form up with its failure message and no connection; typing a
		// token and pressing Return then connects.
		login("");
		Assert.True(setup.LoginScreen.LoginFailedMessage.activeSelf);
		Assert.False(Singleton<TwitchManager>.Instance.IsConnected());

		Do("type oauth:abc", "key Return 0.02");
		Assert.True(Singleton<TwitchManager>.Instance.IsConnected());
		Assert.False(setup.LoginScreen.gameObject.activeSelf);
		Assert.True(setup.GameSetupScreen.activeSelf);
		// The label shows the typed name in lower case, and the coin rate starts at 10 a minute.
		Assert.Equal("streamer", setup.UsernameLabel.text);
		Assert.Equal("10", setup.CoinsEarnedPerMinuteLabel.text);
	}

	[Fact]
	public void ChatServiceRefusalShowsTheFailure() {
		Boot();
		Do("call TitleScreenUI.OnTwitchButtonClicked");
		// LogIn is called directly, skipping the typed form, and the screen must fall back to the
		// login button and failure message.
		Singleton<TwitchManager>.Instance.LogIn("Streamer", "");
		Assert.False(Singleton<TwitchManager>.Instance.IsConnected());
		Assert.True(setup.LoginScreen.LoginFailedMessage.activeSelf);
		Assert.True(setup.LoginScreen.LoginButton.activeSelf);
		Assert.False(setup.GameSetupScreen.activeSelf);
	}

	[Fact]
	public void SetupSavesCoinRatesVotesAndEnemyLimitsAndStartsTheChatGame() {
		login();
		Do("wait 0.2");
		// The controls are set between login and start; the subscribers slider's 0.25 reads as
		// 25%.
		setup.CoinsEarnedPerMinuteSlider.value = 30f;
		setup.NewViewerStartingCoinsSlider.value = 250f;
		setup.AudienceVotesOnUpgradesToggle.isOn = true;
		setup.SubscribersGuaranteedSelectionSlider.value = 0.25f;
		Assert.Equal("25%", setup.SubscribersGuaranteedPercentageLabel.text);
		// The third row's slider is set to 1. Rows are read back as lowercased labels, so rows[2]
		// is that row and rows[0] is one left at its default of 3.
		Do("call TwitchSetupScreen.OnEnemyConfigButtonClicked", "call TwitchEnemyDisplayPrefab(Clone)#3/Slider.set_value 1");
		string[] rows = ui.TwitchEnemySettingsMenu.GridContainer.GetComponentsInChildren<TwitchEnemySettingDiplay>().Select(r => r.EnemyLabel.text.ToLower()).ToArray();
		ui.TwitchEnemySettingsMenu.MaxEnemiesPerPlayerSlider.value = 4f;
		Do("call TwitchSetupScreen.OnStartGameClicked", "wait 1");
		Assert.Equal(GameMode.Twitch, Singleton<GameFlowManager>.Instance.GetCurrentGameMode());

		// The second Boot starts over, so the asserts below read what the setup saved.
		Boot();
		TwitchManager twitch = Singleton<TwitchManager>.Instance;
		Assert.Equal((30, 250, true), (twitch.GetCoinsEarnedPerMinute(), twitch.GetNewViewerStartingCoins(), twitch.GetAudienceVotesOnUpgrades()));
		Assert.Equal(0.25f, twitch.GetSubscribersGuaranteedSelection());
		Assert.Equal((3, 1), (Singleton<SettingsManager>.Instance.GetMaxNumTwitchEnemiesPerRound(rows[0]), Singleton<SettingsManager>.Instance.GetMaxNumTwitchEnemiesPerRound(rows[2])));
		Assert.Equal(4, Singleton<SettingsManager>.Instance.GetMaxTwitchEnemiesPerPlayerPerRound());
	}

	[Fact]
	public void EnemyLimitMenuSkipsRowsWithoutAnEnemyPrefabOrCharacter() {
		login();
		EnemyFactory factory = Singleton<EnemyFactory>.Instance;
		int enemies = factory.GetAllTwitchSpawnIDs().Count;
		// Two configurations are added: one without a prefab, and one whose prefab has no
		// Character. Neither gets a row, so the count stays at the number of spawn IDs taken
		// before.
		factory.Enemies = factory.Enemies.Append(new EnemyConfiguration()).Append(new EnemyConfiguration { EnemyPrefab = new UnityEngine.GameObject("Prop").transform }).ToArray();
		Do("call TwitchSetupScreen.OnEnemyConfigButtonClicked");
		Assert.Equal(enemies, ui.TwitchEnemySettingsMenu.GridContainer.GetComponentsInChildren<TwitchEnemySettingDiplay>().Length);
	}

	// ---- job 19: coins ----

	[Fact]
	public void ChattingViewersEarnCoinsAskForThemAndTheStreamerGivesThem() {
		login();
		// At 30 a minute, 20 s adds 10 to the starting 100, giving 110, with one coin of slack
		// either way for tick timing.
		start(30);
		Do("chat Alice hello", "wait 20");
		int earned = coins("alice");
		Assert.InRange(earned, 109, 111);
		// Replies keep the typed name, except the refusal, which uses the lowercase name. The
		// streamer's bare amount goes to everyone, so alice ends at earned + 50 + 5.
		string replies = said("chat Alice !coins", "chat Streamer !givecoins Alice 50", "chat Streamer !givecoins 5", "chat Alice !givecoins 500");
		Assert.Contains("Alice - You have " + earned + " Danger Coins!", replies);
		Assert.Contains("Alice now has " + (earned + 50) + " Coins!!!", replies);
		Assert.Contains("Everyone got 5 Danger Coins!!!", replies);
		Assert.Contains("alice - You can't use that command.", replies);
		Assert.Equal(earned + 55, coins("alice"));
	}

	[Fact]
	public void ViewersOnTheChattersListEarnCoinsWithoutTyping() {
		// The chatters list is served from the web with one moderator and one viewer. The viewer
		// never types, yet earns like a chatter: 100 + 10.
		OnTheWeb("tmi.twitch.tv/group/user/streamer/chatters",
			"{\"_links\": {}, \"chatter_count\": 2, \"chatters\": {\"moderators\": [\"Mod\"], \"viewers\": [\"lurker\"]}}");
		login();
		start(30);
		Do("wait 20");
		Assert.InRange(coins("lurker"), 109, 111);
	}

	[Fact]
	public void BalancesAreSetMatchedInAnyCaseStartFromTheSetupAndAreSaved() {
		login();
		setup.NewViewerStartingCoinsSlider.value = 20f;
		start();
		// SetCoins in capitals still sets 7 for everyone seen so far, then bob is set to 3. carol,
		// first seen afterwards, gets the starting 20 rather than 7.
		string replies = said("chat bob hi", "chat Streamer !SetCoins 7", "chat Streamer !setcoins bob 3", "chat Streamer !setcoins nobody 3", "chat bob !COINS", "chat carol hi");
		Assert.Contains("Everyone now has 7 Danger Coins.", replies);
		Assert.Contains("No such watcher: nobody", replies);
		Assert.Contains("bob - You have 3 Danger Coins!", replies);
		Assert.Equal(20, coins("Carol"));
		Do("wait 6");

		// A fresh login and start read both balances back from before.
		login();
		start();
		Assert.Equal((3, 20), (coins("bob"), coins("carol")));
	}

	// ---- job 20: spawns ----

	[Fact]
	public void SpawnSpendsCoinsAndBringsTheEnemyDownWithTheViewersNameTag() {
		login();
		start();
		// Before the round the spawn is only promised ("Will spawn"), and 10 is taken at once,
		// leaving 90. It also puts 5 into a killer pool named for the enemy.
		Assert.Contains("Alice Will spawn swordsman1! Coins remaining: 90", said("chat Alice !spawn swordsman1"));
		Assert.Equal(5, pool("swordsman1"));
		toArena();
		Do("wait 3");
		// Exactly one tagged enemy exists: the one that came down for this viewer.
		EnemyNameTag tag = UnityEngine.Object.FindObjectsOfType<EnemyNameTag>().Single();
		Assert.Equal("Alice", tag.NameText.text);
		Assert.Equal("swordsman1", tag.GetComponent<FollowWorldTransform>().TargetTransform.GetComponent<Character>().SpawnID);

		// Inside the round the reply reads Spawning. hammer1 costs 25, leaving 65, and a third
		// spawn by this viewer in one round is refused.
		string replies = said("chat Alice !spawn hammer1", "chat Alice !spawn hammer1");
		Assert.Contains("Alice Spawning hammer1! Coins remaining: " + (90 - 25), replies);
		Assert.Contains("Alice You can only spawn 2 enemies per round!", replies);
	}

	[Fact]
	public void SpawnsAreRefusedPastTheTypeLimitOrUnpaidAndLimitsResetWithTheRound() {
		login();
		authoredSwordsmanID();
		start();
		// With the ID spelt Swordsman1, both lowercase and capitalised requests match it. Three
		// are allowed per type, so d's fourth is refused and d keeps 100.
		string replies = said("chat a !spawn swordsman1", "chat b !spawn swordsman1", "chat c !spawn Swordsman1", "chat d !spawn swordsman1",
			"chat e !spawn", "chat e !spawn nothing", "chat Streamer !setcoins e 5", "chat e !spawn swordsman1");
		Assert.Contains("d Only 3 swordsman1 can be spawned per round!", replies);
		// e gets the usage reply for no argument, then the enemy list with costs, then, once set
		// to 5, a price refusal at cost 10.
		Assert.Contains("e Command usage: !spawn [enemyType]", replies);
		Assert.Contains("e No such enemy: nothing. Enemies: swordsman1 (10),", replies);
		Assert.Contains("e Cost: 10, You have: 5", replies);
		Assert.Equal((90, 100), (coins("a"), coins("d")));

		toArena();
		// Killing every enemy ends the round, so the per-type count resets and d can spawn.
		Do("wait 4", "call DebugMenu.OnKillAllEnemiesClicked", "wait 1");
		Assert.Contains("d Will spawn swordsman1!", said("chat d !spawn swordsman1"));
	}

	[Fact]
	public void ABusyAudienceSkipsTheCheerButKeepsTheSpawnAndASpawnIsMarkedSpawned() {
		login();
		start();
		toArena();
		// Six cheers keep the audience busy, so the seventh message's cheer is skipped, while its
		// spawn still runs and charges 10.
		for (int i = 0; i < 6; i++) Do("chat c" + i + " cheer100");
		Do("chat Alice !spawn swordsman1 cheer100");
		Assert.Equal(90, coins("alice"));
		Do("wait 5");
		Assert.Contains("Alice", UnityEngine.Object.FindObjectsOfType<EnemyNameTag>().Select(t => t.NameText.text));

		// A request built by hand, with a null third argument, goes straight to a random audience
		// member throwing from (0, 5, 10). Within 3 s it must report that it spawned.
		var request = new TwitchSpawnRequestData("bob", Singleton<EnemyFactory>.Instance.GetEnemyPrefab(EnemyType.Swordsman1), null);
		Singleton<AudienceRoot>.Instance.MakeRandomAudienceMemberSpawnEnemy(request, new UnityEngine.Vector3(0f, 5f, 10f));
		Do("wait 3");
		Assert.True(request.HasBeenSpawned());
	}

	[Fact]
	public void AnEnemyStillComingDownWhenTheRunIsLostCountsOnlyOnce() {
		login();
		start();
		toArena();
		Do("chat Alice !spawn swordsman1");
		// The player dies while Alice's enemy is still on its way; after the results screen and
		// the next human, bob's spawn must still be queued.
		player.Kill(null);
		Do("wait 8", "call EndlessResultScreen.OnNextHumanClicked", "wait 12");
		toArena();
		Do("chat bob !spawn swordsman1");
		Assert.True(Singleton<TwitchEnemySpawnManager>.Instance.IsWaitingToSpawnEnemies());
	}

	[Fact]
	public void CloneIsBoughtForTheStreamerAndTheVoteScreenTakesViewersVotes() {
		login();
		start();
		int clones = Singleton<CloneManager>.Instance.GetNumClones();
		// Alice reaches 150 and the clone costs 100, leaving 50. !clones buys nothing, as the
		// clone count rising by only one shows. bob, set to 50, is refused at 100.
		string replies = said("chat Alice hi", "chat Streamer !givecoins Alice 50", "chat Alice !clone", "chat bob !clones", "chat Streamer !setcoins bob 50", "chat bob !clone");
		Assert.Contains("Alice <3 CLONE CREATED! (1/3)", replies);
		Assert.Contains("bob Clone Cost: 100, You have: 50", replies);
		Assert.Equal((clones + 1, 50), (Singleton<CloneManager>.Instance.GetNumClones(), coins("alice")));
		Assert.Equal("CLONE CREATED! (1/3)", ui.TwitchCloneCreatedUI.CloneCreatedLabel.text);

		// Alice votes A and bob's Z matches no option, so the first option shows one pick.
		Do("call TwitchManager.StartEnemyVoting", "chat Alice A", "chat bob Z", "wait 0.1");
		TwitchEnemyVoteDisplay option = ui.TwitchEnemyVoteUI.VoteDisplayContainer.GetComponentsInChildren<TwitchEnemyVoteDisplay>().First();
		Assert.Equal("A", option.VoteLetterLabel.text);
		Assert.StartsWith("1/", option.PickedStatsLabel.text);
		Do("call TwitchEnemyVoteUI.OnContinueButtonClicked");
		Assert.False(ui.TwitchEnemyVoteUI.gameObject.activeSelf);
	}

	// ---- job 21: bets ----

	[Fact]
	public void KillerBetPaysItsBackersInProportionWhenThatEnemyKillsThePlayer() {
		login();
		authoredSwordsmanID();
		start();
		// One bet by !betkiller and one by !bet with a capital join one pool of 30; carol's 30
		// goes on another enemy.
		said("chat Alice !betkiller swordsman1 20", "chat bob !bet Swordsman1 10", "chat carol !betkiller hammer1 30", "chat dan !clone");
		Assert.Equal(30, pool("swordsman1"));
		toArena();
		Character killer = Singleton<CharacterTracker>.Instance.GetEnemyCharacters().First(e => e.SpawnID == "Swordsman1");
		player.Kill(killer);
		Do("wait 0.5");
		TwitchBetWinUI win = ui.TwitchKillerBetWinUI;
		Assert.True(win.gameObject.activeSelf);
		// The whole 60 goes to the winning side by stake: Alice 80 + 40 = 120, bob 90 + 20 = 110,
		// and carol stays at 70.
		Assert.Equal(("swordsman1", "60"), (win.WinningBetIDLabel.text, win.PrizePoolNumberLabel.text));
		Assert.Equal((120, 110, 70), (coins("alice"), coins("bob"), coins("carol")));
		Assert.Empty(Singleton<TwitchBettingManager>.Instance.GetKillerBetAmounts());
		Do("wait 3");
		Assert.Contains("Alice", win.UsernameContainer.GetComponentsInChildren<TwitchBetWinUsername>().Select(u => u.UsernameText.text));
	}

	[Fact]
	public void GameOverPoolGrowsAfterEachWonLevelAndPaysTheTierWhereTheRunEnds() {
		login();
		start();
		// dave's "other" and erin's hammer1 are killer bets of 10 each; the two tier bets are 50
		// and 30.
		said("chat bob !betgameover bronze 50", "chat carol !bet silver 30", "chat dave !betkiller other 10", "chat erin !betkiller hammer1 10");
		toArena();
		Do("call DebugMenu.OnKillAllEnemiesClicked", "wait 1");
		// Winning the level grows each game-over pool by 10%: 50 becomes 55 and 30 becomes 33.
		Assert.Equal((55, 33), (pool("Bronze"), pool("Silver")));
		Assert.Equal("+10%", ui.TwitchGameOverBetPoolDisplay.BetPoolPercentageLabel.text);

		// Dying with no killer makes "other" win the killer pool of 20, so dave has 90 + 20 = 110.
		// The run ends in bronze, whose backer takes both tier pools, 55 + 33 = 88, so bob has 50
		// + 88 = 138.
		player.Kill(null);
		Do("wait 6");
		Assert.Equal(110, coins("dave"));
		Assert.Equal("Bronze", ui.TwitchGameOverBetWinUI.WinningBetIDLabel.text);
		Assert.Equal((138, 70), (coins("bob"), coins("carol")));
	}

	[Fact]
	public void BetWinTimeCountsTheWaitOfEachShownWinner() {
		// Worked through: 3 winners give 1 + 2 + 3 × 0.5 = 4.5, and 20 winners hit the 3 s cap,
		// giving 6.
		Boot();
		// 1 s before, 2 s after, 0.5 s for each winner up to 3 s over at most 10 shown.
		Assert.Equal((4.5f, 6f), (ui.TwitchKillerBetWinUI.GetTotalTimeEstimate(3), ui.TwitchKillerBetWinUI.GetTotalTimeEstimate(20)));
	}

	[Fact]
	public void BetsAreRefusedWhenTheyCannotBePlaced() {
		login();
		start();
		// Only the amount-less !bet gold goes through, as a default 10, so a ends at 90; every
		// other line gets the refusal checked below.
		string replies = said("chat a !betkiller nobody 5", "chat a !betgameover gold 0", "chat a !betgameover gold 500", "chat a !bet 2 5",
			"chat a !betgameover none", "chat a !bet gold", "chat a !betkiller swordsman1 5 5");
		Assert.Contains("a No such enemy: nobody", replies);
		Assert.Contains("a Minimum bet: 1 Danger Coins.", replies);
		Assert.Contains("a Bet too big: 500, You have: 100", replies);
		Assert.Contains("a No such enemy or difficulty tier: 2", replies);
		Assert.Contains("a Valid difficulty tiers are:", replies);
		Assert.Contains("a DxCat Default Bet of 10 Placed!", replies);
		Assert.Contains("a Command usage: !betkiller [enemyType] [coinAmount]", replies);
		Assert.Equal(90, coins("a"));
	}

	// ---- job 22: help, emotes, cheers ----

	[Fact]
	public void HelpCommandsAreAnsweredInChat() {
		login();
		// Before the game starts, help and the enemy list are answered and a spawn is put off;
		// AdminCommands matches in mixed case.
		string replies = said("chat Alice !commands", "chat Alice !AdminCommands", "chat Alice !enemies", "chat Alice !spawn hammer1");
		Assert.Contains("Commands: !coins - !enemies - !clone - !spawn [enemy]", replies);
		Assert.Contains("Admin Commands: !givecoins [amount]", replies);
		Assert.Contains("Enemies: swordsman1 (10), ", replies);
		Assert.Contains("Alice You have to wait for the game to start.", replies);
	}

	[Fact]
	public void CheersMakeTheAudienceCheerAndEmotesShowOverTheAudienceOrTheViewersEnemies() {
		login();
		start();
		// The cheer shows 100 bits, and the message label drops the emote word, which instead puts
		// a sprite over the audience.
		Do("chat bob cheer100 go Kappa");
		AudienceCheerAnimator cheer = UnityEngine.Object.FindObjectOfType<AudienceCheerAnimator>();
		Assert.Equal(("100", "cheer100 go"), (cheer.BitsLabel.text, cheer.MessageLabel.text));
		Assert.NotNull(UnityEngine.Object.FindObjectOfType<TwitchAudienceEmoteSprite>());
		// After 3.5 s both the cheer display and the emote sprite are gone.
		Do("wait 3.5");
		Assert.False(cheer.gameObject.activeSelf);
		Assert.Null(UnityEngine.Object.FindObjectOfType<TwitchAudienceEmoteSprite>());

		// An emote from a viewer whose enemy is in the arena shows on that enemy's name tag.
		Do("chat Alice !spawn swordsman1", "chat Alice BibleThump");
		toArena();
		Do("wait 3");
		Assert.True(UnityEngine.Object.FindObjectsOfType<EnemyNameTag>().Single().EmoteSprite.gameObject.activeSelf);
	}
}
