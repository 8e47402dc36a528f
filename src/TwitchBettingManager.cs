/*
 * Runs chat wagers on which enemy kills the player and on which difficulty tier the run ends in,
 * then pays the pooled stakes out to the winners. Bets are kept per target and per user in two
 * dictionaries, loaded from DataRepository in Initialize and saved after every change. Chat
 * commands pass through onTwitchChatMessage to the parsing methods, which check the target, amount
 * and coin balance, deduct coins and record the bet. Outside code calls the Settle methods with
 * the result, and onLevelDefeated grows the tier pool after each cleared level.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using TwitchChatter;

public class TwitchBettingManager : Singleton<TwitchBettingManager>
{
    private static readonly string BetGameOverCommand = "betgameover";
    private static readonly string BetKillerCommand = "betkiller";
    private static readonly string BetGenericCommand = "bet";

    public float GameOverPoolRoundWinMultiplier;
    public string EnvironmentKillerID;
    public int MinBet;
    public int DefaultBet;

    private bool _hasAddedChatListener = false;

    /// <summary>
    /// Keyed by lowercase enemy spawn ID or by EnvironmentKillerID. Each list holds one entry per
    /// user.
    /// </summary>
    private Dictionary<string, List<TwitchBet>> _killerBets;
    /// <summary>
    /// Keyed by DifficultyTier name and persisted under the "TierBets" key.
    /// </summary>
    private Dictionary<string, List<TwitchBet>> _gameOverBets;

    public void Initialize()
    {
        if (!_hasAddedChatListener && TwitchChatClient.singleton != null)
        {
            _hasAddedChatListener = true;
            TwitchChatClient.singleton.AddChatListener(onTwitchChatMessage);

            // When TryLoad fails the pool starts empty; otherwise stakes from an earlier save
            // carry over.
            if (!Singleton<DataRepository>.Instance.TryLoad<Dictionary<string, List<TwitchBet>>>("KillerBets", out _killerBets))
            {
                _killerBets = new Dictionary<string, List<TwitchBet>>();
            }

            if (!Singleton<DataRepository>.Instance.TryLoad<Dictionary<string, List<TwitchBet>>>("TierBets", out _gameOverBets))
            {
                _gameOverBets = new Dictionary<string, List<TwitchBet>>();
            }

            Singleton<GlobalEventManager>.Instance.AddEventListener("LevelDefeated", onLevelDefeated);
        }
    }

    private void saveKillerBets()
    {
        Singleton<DataRepository>.Instance.Save(_killerBets, "KillerBets");
    }

    private void saveGameOverBets()
    {
        Singleton<DataRepository>.Instance.Save(_gameOverBets, "TierBets");
    }

    private void onTwitchChatMessage(ref TwitchChatMessage msg)
    {
        string message = msg.chatMessagePlainText.ToLower();

        // The message is lowercased first, so commands match in any case. !betkiller and
        // !betgameover are tested before the generic form, which needs a space after !bet, so the
        // longer commands never reach it.
        if (message.StartsWith("!" + BetKillerCommand))
        {
            tryToBetOnKiller(message, msg.userName, BetKillerCommand);
        }
        else if (message.StartsWith("!" + BetGameOverCommand))
        {
            tryBetOnGameOver(message, msg.userName, BetGameOverCommand);
        }
        else if(message.StartsWith("!" + BetGenericCommand + " "))
        {
            TryGenericBet(message, msg.userName, BetGenericCommand);
        }
    }

    private void TryGenericBet(string messageText, string userName, string commandName)
    {
        string wrongArgsMessage = userName + " Command usage: !" + commandName + " [enemy or difficulty] [coinAmount]";

        // An empty separator array makes Split break on whitespace, so "!bet gold 50" gives three
        // tokens. A doubled space leaves an empty token and changes the count.
        string[] splitMessage = messageText.Split(string.Empty.ToCharArray());
        bool hasNoBet = splitMessage.Length == 2;
        bool hasBet = splitMessage.Length == 3;
        bool hasValidArgumentNumbers = hasBet || hasNoBet;

        if(!hasValidArgumentNumbers)
        {
            Singleton<TwitchManager>.Instance.SendChatMessage(wrongArgsMessage);
            return;
        }

        string tierOrName = splitMessage[1];

        // Tier names are tried before enemy IDs, so a word that parses as a tier always goes to
        // the game-over bet. The handlers split the message again and report usage under their own
        // command name.
        if(StringIsDifficultyTier(tierOrName))
        {
            tryBetOnGameOver(messageText, userName, BetGameOverCommand);
        }
        else if(StringIsEnemy(tierOrName))
        {
            tryToBetOnKiller(messageText, userName, BetKillerCommand);
        }
        else
        {
            Singleton<TwitchManager>.Instance.SendChatMessage(userName + " No such enemy or difficulty tier: " + tierOrName);
        }
    }

    private bool StringIsEnemy(string stringToCheck)
    {
        // The environment ID is accepted alongside real enemy spawn IDs.
        return GetEnemyFromIdentifier(stringToCheck) != null || stringToCheck == EnvironmentKillerID;
    }

    private void tryBetOnGameOver(string messageText, string userName, string commandName)
    {
        string[] splitMessage = messageText.Split(string.Empty.ToCharArray());
        bool hasNoBet = splitMessage.Length == 2;
        bool hasBet = splitMessage.Length == 3;

        if (!hasNoBet && !hasBet)
        {
            Singleton<TwitchManager>.Instance.SendChatMessage(userName + " Command usage: !" + commandName + " [difficulty] [coinAmount]");
            return;
        }

        string tierName = splitMessage[1];

        DifficultyTier parsedTier;
        try
        {
            parsedTier = DifficultyTierFromString(tierName);
            // DifficultyTierFromString accepts None and DebugTest, so they are refused here.
            if (parsedTier == DifficultyTier.None || parsedTier == DifficultyTier.DebugTest)
            {
                Singleton<TwitchManager>.Instance.SendChatMessage(userName + " Valid difficulty tiers are: Bronze, Silver, Gold, Diamond, Titanium");
                return;
            }

            DifficultyTier currentTier = Singleton<EndlessModeManager>.Instance.GetCurrentDifficultyTier();

            // The comparison uses DifficultyTier's underlying values, so any tier whose value is
            // below the current one counts as already beaten.
            if (parsedTier < currentTier)
            {
                Singleton<TwitchManager>.Instance.SendChatMessage(userName + " Can't bet on a diffculty that's already beaten!");
                return;
            }

            // Once Titanium is current, no tier bets are taken, including bets on Titanium itself.
            if (currentTier == DifficultyTier.Titanium)
            {
                Singleton<TwitchManager>.Instance.SendChatMessage(userName + " Betting on tiers is OVER! We're in Titanium! Kappa Kappa");
                return;
            }
        }
        catch (Exception)
        {
            // Reached when the name is numeric, contains a comma, or is not a tier name.
            Singleton<TwitchManager>.Instance.SendChatMessage(userName + " Valid difficulty tiers are: Bronze, Silver, Gold, Diamond, Titanium");
            return;
        }

        int betAmount;
        if (!TryGetBetAmountOrDefault(splitMessage, out betAmount))
        {
            Singleton<TwitchManager>.Instance.SendChatMessage(userName + " Command usage: !" + commandName + " [difficulty] [coinAmount]");
            return;
        }

        if (betAmount < MinBet)
        {
            Singleton<TwitchManager>.Instance.SendChatMessage(userName + " Minimum bet: " + MinBet + " Danger Coins.");
            return;
        }

        int numCoins = Singleton<TwitchCurrencyManager>.Instance.GetNumCoins(userName);

        if (numCoins < betAmount)
        {
            Singleton<TwitchManager>.Instance.SendChatMessage(userName + " Bet too big: " + betAmount + ", You have: " + numCoins);
            return;
        }

        // Coins are deducted before the bet is recorded and saved. The balance check above keeps
        // the deduction within the viewer's coins.
        Singleton<TwitchCurrencyManager>.Instance.DeductCoins(userName, betAmount);
        IncreaseBetOnGameOverTier(userName, parsedTier, betAmount);

        if (!hasBet)
        {
            Singleton<TwitchManager>.Instance.SendChatMessage(userName + " DxCat Default Bet of " + betAmount + " Placed! DxCat");
        }
        else
        {
            Singleton<TwitchManager>.Instance.SendChatMessage(userName + " DxCat Bet Placed! DxCat");
        }
    }

    /// <summary>
    /// Two tokens mean no amount was given, so DefaultBet is used. Three tokens parse the third,
    /// and Int32.TryParse also accepts negative numbers, so callers follow this with the MinBet
    /// check.
    /// </summary>
    private bool TryGetBetAmountOrDefault(string[] splitMessage, out int betAmount)
    {
        bool hasNoBet = splitMessage.Length == 2;
        bool hasBet = splitMessage.Length == 3;

        if(hasNoBet)
        {
            betAmount = DefaultBet;
            return true;
        }
        else if(hasBet)
        {
            return Int32.TryParse(splitMessage[2], out betAmount);
        }

        betAmount = 0;
        return false;
    }

    private bool StringIsDifficultyTier(string stringToCheck)
    {
        try
        {
            DifficultyTierFromString(stringToCheck);
        }
        catch (Exception)
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Numbers and commas are rejected up front, because Enum.Parse would otherwise accept numeric
    /// values and comma-separated flag lists. Unknown names make Enum.Parse throw, which callers
    /// treat as not a tier.
    /// </summary>
    private DifficultyTier DifficultyTierFromString(string difficultyTierString)
    {
        int dummy;
        bool isNumericString = Int32.TryParse(difficultyTierString, out dummy);
        bool isNonStandardString = difficultyTierString.Contains(",");

        if (isNumericString || isNonStandardString)
        {
            throw new Exception("Non-standard string difficulty tiers are invalid.");
        }

        DifficultyTier tier = (DifficultyTier)Enum.Parse(typeof(DifficultyTier), difficultyTierString, ignoreCase: true);

        if (!Enum.IsDefined(typeof(DifficultyTier), tier))
        {
            throw new Exception("Undefined difficulty tier.");
        }

        return tier;
    }

    private void tryToBetOnKiller(string messageText, string userName, string commandName)
    {
        string[] splitMessage = messageText.Split(string.Empty.ToCharArray());
        bool hasNoBetSpecified = splitMessage.Length == 2;
        bool hasBetSpecified = splitMessage.Length == 3;

        if (!hasNoBetSpecified && !hasBetSpecified)
        {
            Singleton<TwitchManager>.Instance.SendChatMessage(userName + " Command usage: !" + commandName + " [enemyType] [coinAmount]");
            return;
        }

        string killerTypeOrID = splitMessage[1];
        // The message was lowercased, so this match needs EnvironmentKillerID configured in lower
        // case. Settlement looks up these same lowercase IDs.
        if (killerTypeOrID != EnvironmentKillerID)
        {
            Character requestedKiller = GetEnemyFromIdentifier(killerTypeOrID);
            if (requestedKiller == null)
            {
                Singleton<TwitchManager>.Instance.SendChatMessage(userName + " No such enemy: " + killerTypeOrID);
                return;
            }
        }

        int betAmount;
        if (!TryGetBetAmountOrDefault(splitMessage, out betAmount))
        {
            Singleton<TwitchManager>.Instance.SendChatMessage(userName + " Command usage: !" + commandName + " [enemyType] [coinAmount]");
            return;
        }

        if (betAmount < MinBet)
        {
            Singleton<TwitchManager>.Instance.SendChatMessage(userName + " Minimum bet: " + MinBet + " Danger Coins.");
            return;
        }

        int numCoins = Singleton<TwitchCurrencyManager>.Instance.GetNumCoins(userName);

        if (numCoins < betAmount)
        {
            Singleton<TwitchManager>.Instance.SendChatMessage(userName + " Bet too big: " + betAmount + ", You have: " + numCoins);
            return;
        }

        Singleton<TwitchCurrencyManager>.Instance.DeductCoins(userName, betAmount);
        IncreaseBetOnCharacterID(userName, killerTypeOrID, betAmount);

        if(!hasBetSpecified)
        {
            Singleton<TwitchManager>.Instance.SendChatMessage(userName + " DxCat Default Bet (" + betAmount + ") Placed! DxCat");
        }
        else
        {
            Singleton<TwitchManager>.Instance.SendChatMessage(userName + " DxCat Bet Placed! DxCat");
        }
    }

    private Character GetEnemyFromIdentifier(string killerCharacterID)
    {
        return Singleton<EnemyFactory>.Instance.GetEnemyPrefabFromSpawnID(killerCharacterID);
    }

    public void IncreaseBetOnCharacterID(string userName, string killerCharacterID, int betAmount)
    {
        increaseBetInDictionary(_killerBets, killerCharacterID, userName, betAmount);
        saveKillerBets();
        Singleton<GlobalEventManager>.Instance.Dispatch(GlobalEvents.TwitchKillerBetAmountChanged);
    }

    public void IncreaseBetOnGameOverTier(string userName, DifficultyTier difficultyTier, int betAmount)
    {
        increaseBetInDictionary(_gameOverBets, difficultyTier.ToString(), userName, betAmount);
        saveGameOverBets();
        Singleton<GlobalEventManager>.Instance.Dispatch(GlobalEvents.TwitchGameOverBetAmountChanged);
    }

    /// <summary>
    /// Keeps one entry per user per target. Names match case-insensitively, and a repeat bet adds
    /// to the first matching entry, which keeps the casing of the user's first bet. Example: "Ann"
    /// bets 50, then "ann" bets 30 on the same enemy, leaving one entry of 80 under "Ann".
    /// </summary>
    private void increaseBetInDictionary(Dictionary<string, List<TwitchBet>> betDictionary, string betID, string userName, int betAmount)
    {
        List<TwitchBet> betList = null;

        if (!betDictionary.ContainsKey(betID))
        {
            betList = new List<TwitchBet>();
            betDictionary[betID] = betList;
        }
        else
        {
            betList = betDictionary[betID];
        }

        TwitchBet currentBet = null;

        for (int i = 0; i < betList.Count; i++)
        {
            if (betList[i].UserName.ToLower() == userName.ToLower())
            {
                currentBet = betList[i];
                break;
            }
        }

        if (currentBet == null)
        {
            currentBet = new TwitchBet();
            currentBet.UserName = userName;
            currentBet.BetAmount = betAmount;
            betList.Add(currentBet);
        }
        else
        {
            currentBet.BetAmount = NumberUtils.AddWithoutOverflowing(currentBet.BetAmount, betAmount);
        }
    }

    public List<TwitchBetAlternative> GetGameOverBetAmounts()
    {
        return getBetAmounts(_gameOverBets);
    }

    public List<TwitchBetAlternative> GetKillerBetAmounts()
    {
        return getBetAmounts(_killerBets);
    }

    /// <summary>
    /// Sums every user's stake per target into one row, then sorts the rows with
    /// TwitchBetAlternative.CompareBetAmountDesc.
    /// </summary>
    public List<TwitchBetAlternative> getBetAmounts(Dictionary<string, List<TwitchBet>> betDictionary)
    {
        List<TwitchBetAlternative> results = new List<TwitchBetAlternative>();

        foreach (KeyValuePair<string, List<TwitchBet>> kvp in betDictionary)
        {
            TwitchBetAlternative betAlternative = new TwitchBetAlternative();
            betAlternative.BetName = kvp.Key;
            betAlternative.BetAmount = 0;
            for (int i = 0; i < kvp.Value.Count; i++)
            {
                betAlternative.BetAmount = NumberUtils.AddWithoutOverflowing(betAlternative.BetAmount, kvp.Value[i].BetAmount);
            }
            results.Add(betAlternative);
        }

        results.Sort(TwitchBetAlternative.CompareBetAmountDesc);

        return results;
    }

    public float SettleKillerBetAndGetUIWaitTime(Character playerKiller)
    {
        // A null killer means the player died to the environment. Spawn IDs are lowercased to
        // match the keys stored from lowercased chat.
        string killerID = (playerKiller != null) ? playerKiller.SpawnID.ToLower() : EnvironmentKillerID;

        List<TwitchBet> bets = settleBetAndGetWinAmounts(_killerBets, killerID);
        // No winners means no UI, no save and no event. The stakes stay in the pool, because
        // settleBetAndGetWinAmounts leaves the dictionary intact in that case.
        if (bets.Count == 0)
        {
            return 0f;
        }

        int totalAmount = 0;
        for(int i = 0; i < bets.Count; i++)
        {
            totalAmount = NumberUtils.AddWithoutOverflowing(totalAmount, bets[i].BetAmount);
        }

        // Returned to the caller as the estimated length of the win UI for that many winners.
        float totalWaitTime = Singleton<GameUIRoot>.Instance.TwitchKillerBetWinUI.GetTotalTimeEstimate(bets.Count);
        Singleton<GameUIRoot>.Instance.TwitchKillerBetWinUI.Show(bets, killerID, totalAmount);

        // Saved after settlement has cleared the dictionary and credited coins.
        saveKillerBets();
        Singleton<GlobalEventManager>.Instance.Dispatch(GlobalEvents.TwitchKillerBetSettled);
        return totalWaitTime;
    }

    public float SettleGameOverBetAndGetUIWaitTime(DifficultyTier winningTier)
    {
        // Tier keys are the enum names, the same form IncreaseBetOnGameOverTier stores.
        string tierID = winningTier.ToString();

        List<TwitchBet> bets = settleBetAndGetWinAmounts(_gameOverBets, tierID);
        if (bets.Count == 0)
        {
            return 0f;
        }

        int totalAmount = 0;
        for (int i = 0; i < bets.Count; i++)
        {
            totalAmount = NumberUtils.AddWithoutOverflowing(totalAmount, bets[i].BetAmount);
        }

        float totalWaitTime = Singleton<GameUIRoot>.Instance.TwitchGameOverBetWinUI.GetTotalTimeEstimate(bets.Count);
        Singleton<GameUIRoot>.Instance.TwitchGameOverBetWinUI.Show(bets, tierID, totalAmount);

        saveGameOverBets();
        Singleton<GlobalEventManager>.Instance.Dispatch(GlobalEvents.TwitchGameOverBetSettled);
        return totalWaitTime;
    }

    /// <summary>
    /// Pays the whole pool, across all targets, to the winning target's bettors in proportion to
    /// their stakes, then clears every bet. Example: a pool of 300 with stakes of 150 and 50 on the
    /// winner gives ratios 0.75 and 0.25, so shares of 225 and 75 before FloatCeilToPositiveInt.
    /// When the pool is empty or nobody backed the winner, an empty list is returned and nothing is
    /// cleared.
    /// </summary>
    private List<TwitchBet> settleBetAndGetWinAmounts(Dictionary<string, List<TwitchBet>> betDictionary, string winningBetID)
    {
        // Totals number of danger coins bet
        int totalSize = 0;
        int winTotal = 0;

        if(betDictionary == null)
        {
            return new List<TwitchBet>();
        }

        foreach (KeyValuePair<string, List<TwitchBet>> kvp in betDictionary)
        {
            for(int i = 0; i < kvp.Value.Count; i++)
            {
                totalSize = NumberUtils.AddWithoutOverflowing(totalSize, kvp.Value[i].BetAmount);
            }
        }

        if(totalSize == 0)
        {
            return new List<TwitchBet>();
        }

        if (!betDictionary.ContainsKey(winningBetID))
        {
            return new List<TwitchBet>();
        }

        List<TwitchBet> winners = betDictionary[winningBetID];
        for (int i = 0; i < winners.Count; i++)
        {
            winTotal = NumberUtils.AddWithoutOverflowing(winTotal, winners[i].BetAmount);
        }

        List<TwitchBet> resultList = new List<TwitchBet>(); // userName, amount won
        for (int i = 0; i < winners.Count; i++)
        {
            float betRatio = (float)winners[i].BetAmount / winTotal;
            int betWinAmount = NumberUtils.FloatCeilToPositiveInt(betRatio * totalSize);
            resultList.Add(new TwitchBet() { BetAmount = betWinAmount, UserName = winners[i].UserName });
            Singleton<TwitchCurrencyManager>.Instance.IncreaseCoinsForWatcher(winners[i].UserName, betWinAmount);
        }

        // Clearing here also drops the losing targets' stakes, which were paid into the winners'
        // shares above.
        betDictionary.Clear();

        return resultList;
    }

    /// <summary>
    /// Adds interest to standing tier bets for each level cleared in Twitch mode, and stops once
    /// Titanium is current. Example: a 100 coin bet with a multiplier of 1.1 becomes 110. Killer
    /// bets are not touched.
    /// </summary>
    private void onLevelDefeated()
    {
        if(Singleton<GameFlowManager>.Instance.GetCurrentGameMode() != GameMode.Twitch)
        {
            return;
        }

        if(Singleton<EndlessModeManager>.Instance.GetCurrentDifficultyTier() == DifficultyTier.Titanium)
        {
            return;
        }

        foreach (List<TwitchBet> tierBets in _gameOverBets.Values)
        {
            for (int i = 0; i < tierBets.Count; i++)
            {
                tierBets[i].BetAmount = NumberUtils.FloatCeilToPositiveInt(tierBets[i].BetAmount * GameOverPoolRoundWinMultiplier);
            }
        }

        saveGameOverBets();
        Singleton<GlobalEventManager>.Instance.Dispatch(GlobalEvents.TwitchGameOverBetAmountChanged);
        Singleton<GlobalEventManager>.Instance.Dispatch(GlobalEvents.TwitchGameOverBetPoolInerestAdded, GameOverPoolRoundWinMultiplier);
    }

    /// <summary>
    /// TwitchCommandDocsManager reads this to tell viewers when betting is not ready yet.
    /// </summary>
    public bool IsListening()
    {
        return _hasAddedChatListener;
    }
}
