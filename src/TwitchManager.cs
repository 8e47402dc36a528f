/*
 * Singleton that owns the Twitch chat connection and the persisted stream settings. Initialize
 * must run first: it hooks server messages and loads TwitchData or creates it from the inspector
 * defaults. Every setter saves at once. LogIn sets the credentials and joins a channel, but the
 * connected flag only turns true once the server reports a connection. A failed or lost connection
 * disconnects the client and dispatches TwitchLoginFailed. The voting methods switch cameras
 * around the TwitchEnemyVoteUI.
 */
using JetBrains.Annotations;
using UnityEngine;

public class TwitchManager : Singleton<TwitchManager> {

    public string OverrideChannelName;
    public TwitchChatClient ChatClient;

    public bool DefaultAudienceVotesOnUpgrades;
    public float DefaultSubscribersGuaranteedSelection;
    public int DefaultCoinsEarnedPerMinute;
    public int DefaultNewViewerStartingCoins;

    /// <summary>
    /// Set true only by the server's connected message; LogIn alone never sets it.
    /// </summary>
    private bool _isConnected;
    /// <summary>
    /// Null until Initialize runs, so every getter and setter below depends on Initialize having
    /// run.
    /// </summary>
    private TwitchData _data;
    private string _currentChannelName;

    public bool IsConnected() {
        return _isConnected;
    }

    public string CurrentChannelName() {
        return _currentChannelName;
    }

    public void Initialize() {
        ChatClient.AddServerListener(onTwitchServerMessage);

        // On a first run, all four defaults are stored and the data is marked migrated, so the
        // migration branch below never applies to it.
        if (Singleton<DataRepository>.Instance.TryLoad("TwitchData", out _data) == false) {
            _data = new TwitchData();
            _data.AudienceVotesOnUpgrades = DefaultAudienceVotesOnUpgrades;
            _data.SubscribersGuaranteedSelection = DefaultSubscribersGuaranteedSelection;
            _data.CoinsEarnedPerMinute = DefaultCoinsEarnedPerMinute;
            _data.NewViewerStartingCoins = DefaultNewViewerStartingCoins;
            _data.HasMigratedTwitchSettings = true;
            saveData();
        } else {
            // need to bake in setting-defaults upon migration for older releases
            if (_data.HasMigratedTwitchSettings == false) {
                // Only the two coin settings are overwritten; saved audience-vote and subscriber
                // values are kept.
                _data.CoinsEarnedPerMinute = DefaultCoinsEarnedPerMinute;
                _data.NewViewerStartingCoins = DefaultNewViewerStartingCoins;
                _data.HasMigratedTwitchSettings = true;
                saveData();
            }
        }
    }

    private void saveData() {
        Singleton<DataRepository>.Instance.Save(_data, "TwitchData");
    }

    public bool GetAudienceVotesOnUpgrades() {
        return _data.AudienceVotesOnUpgrades;
    }

    public float GetSubscribersGuaranteedSelection() {
        return _data.SubscribersGuaranteedSelection;
    }

    public int GetCoinsEarnedPerMinute() {
        return _data.CoinsEarnedPerMinute;
    }

    public int GetNewViewerStartingCoins() {
        return _data.NewViewerStartingCoins;
    }

    /// <summary>
    /// Each setter writes the whole TwitchData to the repository under the same key.
    /// </summary>
    public void SetAudienceVotesOnUpgrades(bool value) {
        _data.AudienceVotesOnUpgrades = value;
        saveData();
    }

    public void SetSubscribersGuaranteedSelection(float value) {
        _data.SubscribersGuaranteedSelection = value;
        saveData();
    }

    public void SetCoinsEarnedPerMinute(int value) {
        _data.CoinsEarnedPerMinute = value;
        saveData();
    }

    public void SetNewViewerStartingCoins(int value) {
        _data.NewViewerStartingCoins = value;
        saveData();
    }

    public void LogIn(string username, string authToken) {
        // The lowered user name doubles as the channel joined, so streamers join their own channel
        // unless an override channel is set.
        string usernameLowered = username.ToLowerInvariant();
        // The client's user name is stored lowered, so GetUserName and GetStreamerName return the
        // lowered form.
        ChatClient.userName = usernameLowered;
        ChatClient.oAuthPassword = authToken;

        string channel = string.IsNullOrEmpty(OverrideChannelName) ? usernameLowered : OverrideChannelName;
        _currentChannelName = channel;
        ChatClient.JoinChannel(channel);
    }

    /// <summary>
    /// The sidebar is hidden and the flag cleared even when Disconnect is skipped because no
    /// connection existed.
    /// </summary>
    public void LogOut() {
        if (_isConnected) {
            ChatClient.Disconnect();
        }
        Singleton<GameUIRoot>.Instance.TwitchModeSidebar.Hide();
        _isConnected = false;
    }

    public string GetUserName() {
        return ChatClient.userName;
    }

    private void onTwitchServerMessage(ref TwitchChatter.TwitchServerMessage msg) {
        // Logs every server message type and raw text to the console.
        print(msg.type + " " + msg.rawText);
        if (msg.type == TwitchChatter.TwitchServerMessage.TwitchServerMessageType.cmdConnectedToChatServer) {
            _isConnected = true;
            Singleton<GlobalEventManager>.Instance.Dispatch(GlobalEvents.TwitchLoginSuccess);

            Singleton<DelegateScheduler>.Instance.Schedule(() => {
            }, 3f);
        } else if (msg.type == TwitchChatter.TwitchServerMessage.TwitchServerMessageType.cmdFailedToConnectToChatServer || msg.type == TwitchChatter.TwitchServerMessage.TwitchServerMessageType.cmdLostConnectionFromChatServer) {
            // Both the failed-connect and lost-connection message types share this path, so the UI
            // gets TwitchLoginFailed either way.
            ChatClient.Disconnect();
            _isConnected = false;
            Singleton<GlobalEventManager>.Instance.Dispatch(GlobalEvents.TwitchLoginFailed);
        }
    }

    /// <summary>
    /// Snaps to the wide arena view and passes 0 to ReparentPlayerCamera before the vote UI opens.
    /// </summary>
    public void StartEnemyVoting() {
        Singleton<ArenaCameraManager>.Instance.SnapToView(Singleton<ArenaCameraManager>.Instance.WideArenaTarget);
        Singleton<ArenaCameraManager>.Instance.ReparentPlayerCamera(0f);
        Singleton<GameUIRoot>.Instance.TwitchEnemyVoteUI.Show();
    }

    public void OnTwitchEnemyVotingFinished() {
        Singleton<ArenaCameraManager>.Instance.SnapToView(Singleton<ArenaCameraManager>.Instance.CommentatorTarget);
        // With no tracked player, only the camera snap happens.
        FirstPersonMover player = Singleton<CharacterTracker>.Instance.GetPlayer();
        if (player != null) {
            player.MovePlayerCameraBack(0.5f);
        }
    }

    public void SendChatMessage(string message) {
        // The message is addressed to ChatClient.userName, the lowered login name, not to
        // _currentChannelName.
        ChatClient.SendMessage(ChatClient.userName, message);
    }

    public string GetStreamerName() {
        return ChatClient.userName;
    }
}

/// <summary>
/// One pending spawn request from a chat user, pairing their name with an enemy prefab and an
/// optional emote. It stays unspawned until MarkSpawned is called.
/// </summary>
public class TwitchSpawnRequestData {
    public readonly string UserName;
    public readonly Character EnemyPrefab;

    public TwitchChatter.TwitchChatMessage.EmoteData EmoteData;

    /// <summary>
    /// One-way flag: nothing in this class sets it back to false.
    /// </summary>
    private bool _hasBeenSpawned;

    /// <summary>
    /// spawnEmote may be null, so readers of EmoteData must allow for that.
    /// </summary>
    public TwitchSpawnRequestData(string userName, Character enemyPrefab, [CanBeNull] TwitchChatter.TwitchChatMessage.EmoteData spawnEmote) {
        UserName = userName;
        EnemyPrefab = enemyPrefab;
        EmoteData = spawnEmote;
    }

    public void MarkSpawned() {
        _hasBeenSpawned = true;
    }

    public bool HasBeenSpawned() {
        return _hasBeenSpawned;
    }
}
