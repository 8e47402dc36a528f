/*
 * Runs the chat vote on which enemy types to spawn. Show rebuilds one vote display per entry in
 * the current level's EnemyCounts and registers a chat listener once. Each chat message picks a
 * display by its exact vote letter, then moves that user's single name label under it. Hide
 * unregisters the listener and clears the displays, and the continue button hands control back to
 * TwitchManager.
 */
using System.Collections.Generic;
using UnityEngine;

public class TwitchEnemyVoteUI : MonoBehaviour {
    /// <summary>
    /// Indexed by enemy position, so this needs at least as many entries as the level has
    /// EnemyCounts. For example, three enemy types use letters 0 to 2.
    /// </summary>
    public string[] VoteLetters;

    public TwitchEnemyVoteDisplay VoteDisplayPrefab;
    public RectTransform VoteDisplayContainer;

    public RectTransform UsernameDisplaysContainer;
    public TwitchUsernameDisplay UsernamePrefab;
    public RectTransform UsernameSpawnPosition;

    private List<TwitchEnemyVoteDisplay> _displays;
    /// <summary>
    /// Keyed by chat user name, so each user gets only one label however many times they vote.
    /// </summary>
    private Dictionary<string, TwitchUsernameDisplay> _usernameDisplays;
    /// <summary>
    /// Guards against adding the chat listener twice when Show runs again before Hide.
    /// </summary>
    private bool _hasAddedChatListener;

    public void Show() {
        gameObject.SetActive(true);
        Singleton<GameUIRoot>.Instance.EnergyUI.Hide();
        Singleton<GameUIRoot>.Instance.RefreshCursorEnabled();

        // clear out old displays
        TransformUtils.DestroyAllChildren(VoteDisplayContainer);
        _displays = new List<TwitchEnemyVoteDisplay>();

        // same for username displays
        TransformUtils.DestroyAllChildren(UsernameDisplaysContainer);
        _usernameDisplays = new Dictionary<string, TwitchUsernameDisplay>();

        LevelDescription levelDescription = Singleton<LevelManager>.Instance.GetCurrentLevelDescription();
        for (int i = 0; i < levelDescription.EnemyCounts.Count; i++) {
            EnemyCount enemyCount = levelDescription.EnemyCounts[i];
            TwitchEnemyVoteDisplay display = Instantiate<TwitchEnemyVoteDisplay>(VoteDisplayPrefab);
            display.transform.SetParent(VoteDisplayContainer, false);
            display.Populate(VoteLetters[i], enemyCount.EnemyType, enemyCount.Count);
            _displays.Add(display);
        }

        // If TwitchChatClient.singleton is null, no listener is added and the flag stays false, so
        // a later Show can still register it.
        if (_hasAddedChatListener == false && TwitchChatClient.singleton != null) {
            _hasAddedChatListener = true;
            TwitchChatClient.singleton.AddChatListener(onTwitchChatMessage);
        }
    }

    private void onTwitchChatMessage(ref TwitchChatter.TwitchChatMessage msg) {
        TwitchEnemyVoteDisplay display = GetDisplayWithVoteLetter(msg.chatMessagePlainText);
        // When an override channel name is set, a message that matches no vote letter still counts
        // as a vote for a random display.
        if (display == null && string.IsNullOrEmpty(Singleton<TwitchManager>.Instance.OverrideChannelName) == false) {
            display = _displays[Random.Range(0, _displays.Count)];
        }

        if (display != null) {
            TwitchUsernameDisplay usernameDisplay;
            // A returning voter keeps their existing label; only first-time voters get a new one,
            // spawned at UsernameSpawnPosition.
            if (_usernameDisplays.ContainsKey(msg.userName)) {
                usernameDisplay = _usernameDisplays[msg.userName];
            } else {
                usernameDisplay = Instantiate(UsernamePrefab);
                usernameDisplay.transform.SetParent(UsernameDisplaysContainer, false);
                usernameDisplay.transform.position = UsernameSpawnPosition.position;
                usernameDisplay.Populate(msg.userName, msg.userNameColor);

                _usernameDisplays[msg.userName] = usernameDisplay;
            }

            // AssignToDisplay detaches the label from its previous display first, so a new vote
            // moves the name.
            usernameDisplay.AssignToDisplay(display);
        }
    }

    private TwitchEnemyVoteDisplay GetDisplayWithVoteLetter(string voteLetter) {
        for (int i = 0; i < _displays.Count; i++) {
            // The whole message must equal the letter exactly, so "a" does not match "A" and "A
            // please" matches nothing. The first match wins.
            if (_displays[i].GetVoteLetter() == voteLetter) {
                return _displays[i];
            }
        }

        return null;
    }

    public void Hide() {
        if (_hasAddedChatListener && TwitchChatClient.singleton != null) {
            TwitchChatClient.singleton.RemoveChatListener(onTwitchChatMessage);
        }

        // Reset even when no client exists, so the next Show registers the listener again.
        _hasAddedChatListener = false;

        if (_displays != null && _displays.Count > 0) {
            _displays.Clear();
            TransformUtils.DestroyAllChildren(VoteDisplayContainer);
        }

        if (_usernameDisplays != null && _usernameDisplays.Count > 0) {
            // Only the dictionary is cleared here; the labels themselves are destroyed by the next
            // Show.
            _usernameDisplays.Clear();
        }

        gameObject.SetActive(false);
        Singleton<GameUIRoot>.Instance.RefreshCursorEnabled();
    }

    public void OnContinueButtonClicked() {
        Singleton<GameUIRoot>.Instance.EnergyUI.Show();
        Hide();

        // The energy UI is shown and this UI hidden before TwitchManager snaps the camera back.
        Singleton<TwitchManager>.Instance.OnTwitchEnemyVotingFinished();
    }
}
