/*
 * Answers help commands in chat. It also tells viewers to wait when they use spawn, bet or coin
 * commands before the matching manager has hooked the chat client. Initialize hooks only once, and
 * only after the chat client exists.
 */
using System;
using UnityEngine;

using TwitchChatter;

public class TwitchCommandDocsManager : Singleton<TwitchCommandDocsManager>
{
    private bool _hasAddedChatListener = false;

    public void Initialize()
    {
        if (!_hasAddedChatListener && TwitchChatClient.singleton != null)
        {
            _hasAddedChatListener = true;
            TwitchChatClient.singleton.AddChatListener(onTwitchChatMessage);
        }
    }

    private void onTwitchChatMessage(ref TwitchChatMessage msg)
    {
        string chatMessagePlainText = msg.chatMessagePlainText.ToLower();
        // The checks are independent ifs on prefixes of the lowercased text, so "!commandsplease"
        // also triggers the list.
        if (chatMessagePlainText.StartsWith("!commands"))
        {
            Singleton<TwitchManager>.Instance.SendChatMessage(GetCommandsString());
        }

        if (chatMessagePlainText.StartsWith("!admincommands"))
        {
            Singleton<TwitchManager>.Instance.SendChatMessage(GetAdminCommandsString());
        }

        if (chatMessagePlainText.StartsWith("!enemies"))
        {
            Singleton<TwitchManager>.Instance.SendChatMessage(Singleton<EnemyFactory>.Instance.GetEnemySpawnCostString());
        }

        // IsListening stays false until each manager's Initialize has added its chat listener.
        // Because "!bet" is matched as a prefix, it also covers !betkiller and !betgameover.
        bool spawnTooEarly = chatMessagePlainText.StartsWith("!spawn") && !Singleton<TwitchEnemySpawnManager>.Instance.IsListening();
        bool betTooEarly = chatMessagePlainText.StartsWith("!bet") && !Singleton<TwitchBettingManager>.Instance.IsListening();
        bool coinsTooEarly = chatMessagePlainText.StartsWith("!coins") && !Singleton<TwitchCurrencyManager>.Instance.IsListening();

        if (spawnTooEarly || betTooEarly|| coinsTooEarly)
        {
            Singleton<TwitchManager>.Instance.SendChatMessage(msg.userName + " You have to wait for the game to start. FunRun");
        }
    }

    private static string GetCommandsString()
    {
        // Kept as fixed text, so it has to be edited by hand whenever the chat commands change.
        return "Commands: !coins - !enemies - !clone - !spawn [enemy] Kappa  - !betkiller [enemy] [amount] - !betgameover [difficulty] [amount] - !bet [difficulty or enemy] [amount] - !admincommands";
    }

    private string GetAdminCommandsString()
    {
        return "TheIlluminati Admin Commands: !givecoins [amount] - !givecoins [user] [amount] - !setcoins [amount] - !setcoins [user] [amount]";
    }
}
