/*
 * Gives Twitch viewers a lasting coin balance and lets chat read and change it. A viewer becomes
 * known when they chat, join the channel or appear in the chatter list fetched at intervals. Each
 * sighting stamps an activity time, and Update pays one coin at a time to viewers seen within the
 * timeout. Balances live in _knownWatchers, which only Initialize creates, either by loading it or
 * as an empty map; Initialize also subscribes the chat listeners. The map is saved a fixed delay
 * after the first change and again on game exit.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using UnityEngine;

public class TwitchCurrencyManager : Singleton<TwitchCurrencyManager>
{
	/// <summary>
	/// Interval, in scaled Time.time seconds, between the chatter-list fetches that Update starts.
	/// </summary>
	public float SecondsBetweenTwitchUpdates;
	/// <summary>
	/// Delay after the first unsaved change before balances are written; later changes in that
	/// window do not push it back.
	/// </summary>
	public float SecondsBetweenSaving;
	/// <summary>
	/// How long, in real seconds, a viewer stays active after last being seen; expired entries are
	/// dropped before each payout.
	/// </summary>
	public float SecondsBeforeActiveWatcherTimeout;
	/// <summary>
	/// Minimum real-time gap before the next chatter-count analytics report; the gap is applied
	/// only after a report is sent.
	/// </summary>
	public float SecondsBetweenTwitchAnalyticsUpdates;

	/// <summary>
	/// Maps a lowercased user name to the realtimeSinceStartup of its latest sighting; every key
	/// also has a _knownWatchers entry, because OnUserSeen creates that entry first.
	/// </summary>
	private Dictionary<string, float> _activeUsersLastSeen = new Dictionary<string, float>();
	/// <summary>
	/// Maps a lowercased user name to a saved balance; this file adds entries but never removes
	/// them.
	/// </summary>
	private Dictionary<string, TwitchWatcherInfo> _knownWatchers;

	private bool _hasAddedChatListener;
	private float _nextCoinIncrease;
	/// <summary>
	/// -1 means nothing is unsaved; a positive value is the real time at which Update saves.
	/// </summary>
	private float _nextSaveTime;
	private float _nextTwitchUpdate;
	private float _nextTwitchAnalyticsUpdate;
	/// <summary>
	/// Largest digit count of chatter_count reported so far; a new report needs more digits than
	/// this.
	/// </summary>
	private float _maxNumChattersDigitsReported;

	/// <summary>
	/// Guarded by _hasAddedChatListener so repeated calls subscribe only once; while
	/// TwitchChatClient.singleton is null it does nothing and IsListening stays false, so a later
	/// call can still subscribe.
	/// </summary>
	public void Initialize()
	{
		if (!this._hasAddedChatListener && TwitchChatClient.singleton != null)
		{
			this._hasAddedChatListener = true;
			TwitchChatClient.singleton.AddChatListener(onTwitchChatMessage);
			TwitchChatClient.singleton.AddUserJoinedChannelListener(onUserJoinedChannel);
			// Falls back to an empty map when no saved data loads.
			if (!Singleton<DataRepository>.Instance.TryLoad<Dictionary<string,TwitchWatcherInfo>>("TwitchWatcherData", out _knownWatchers))
			{
				_knownWatchers = new Dictionary<string, TwitchWatcherInfo>();
			}
			// -1 marks the freshly loaded data as clean.
			this._nextSaveTime = -1f;
			Singleton<GlobalEventManager>.Instance.AddEventListener("ExitGame", onExitGame);
		}
	}

	/// <summary>
	/// Coroutine started from Update: requests the channel's chatter list, waits for the reply,
	/// reports the audience size to analytics when warranted, then marks each listed chatter as
	/// seen so they earn coins.
	/// </summary>
	IEnumerator UpdateTwitchUserList()
	{
		string currentChannelName = Singleton<TwitchManager>.Instance.CurrentChannelName();
		string url = "http://tmi.twitch.tv/group/user/" + currentChannelName + "/chatters";

		WWW www = new WWW(url);

		// Suspends until the request finishes; Unity resumes the coroutine on a later frame.
		yield return www;
		
		bool errorOnRequest = !string.IsNullOrEmpty(www.error);
		if (errorOnRequest)
		{
			//Error connecting to twitch
			Singleton<AnalyticsManager>.Instance.LogWWWError(www.error, url);
		}
		else
		{
			try
			{
				TwitchChattersResponse chatters = JsonConvert.DeserializeObject<TwitchChattersResponse>(www.text);

				if (Time.realtimeSinceStartup > _nextTwitchAnalyticsUpdate)
				{
					int numChatters = chatters.chatter_count;
					// Digit count of the audience, e.g. 1234 chatters gives 4; with the max at 3
					// this reports and raises the max to 4, so 5000 chatters later sends nothing
					// until 10000 is reached.
					int numChattersDigits = numChatters.ToString().Length;
					if (numChattersDigits > _maxNumChattersDigitsReported)
					{
						Singleton<AnalyticsManager>.Instance.LogTwitchChatInfo(currentChannelName, numChatters, numChattersDigits);
						_maxNumChattersDigitsReported = numChattersDigits;
						// The time gate moves forward only when a report was actually sent.
						_nextTwitchAnalyticsUpdate = Time.realtimeSinceStartup + SecondsBetweenTwitchAnalyticsUpdates;
					}
				}
				
				foreach (var userName in chatters.GetAllChatters())
				{
					// Lowercased so list entries and chat senders share one key.
					OnUserSeen(userName.ToLower());
				}
			}
			catch (Exception ex)
			{
				// Just log it, in this case we want some error printed but don't need to pause the game
				Singleton<ErrorManager>.Instance.LogExceptionWithoutPausingGame(ex, null);
			}
		}
	}

	private void onExitGame()
	{
		// Writes balances at once on exit, whatever delayed save is pending.
		Singleton<DataRepository>.Instance.Save(this._knownWatchers, "TwitchWatcherData");
	}

	private void onUserJoinedChannel(string userName, string unusedChannel)
	{
		OnUserSeen(userName.ToLower());
	}

	/// <summary>
	/// Every message first registers the sender as seen; then each command prefix is tested on its
	/// own against the lowercased text.
	/// </summary>
	private void onTwitchChatMessage(ref TwitchChatter.TwitchChatMessage msg)
	{
		string userName = msg.userName.ToLower();
		OnUserSeen(userName);

		if (msg.chatMessagePlainText.ToLower().StartsWith("!coins"))
		{
			// GetNumCoins lowercases the name itself, so the lookup works and the reply keeps the
			// viewer's own casing.
			Singleton<TwitchManager>.Instance.SendChatMessage(msg.userName + " - You have " + GetNumCoins(msg.userName) + " Danger Coins!");
		}

		// Because && short-circuits, the refusal message goes out only when the prefix matches and
		// the sender is not the streamer.
		if (msg.chatMessagePlainText.ToLower().StartsWith("!givecoins") && VerifyUserIsStreamerOrComplain(userName))
		{
			// Splits on single spaces: '!givecoins 50' has two parts and pays every active viewer,
			// while '!givecoins alice 50' has three and pays one known viewer. Non-numeric or
			// non-positive amounts get no reply.
			string[] splitMessage = msg.chatMessagePlainText.Split(" ".ToCharArray());
			int numCoins;
			if (splitMessage.Length == 2 && Int32.TryParse(splitMessage[1], out numCoins))
			{
				if (numCoins > 0)
				{
					IncreaseCoinsForActiveWatchers(numCoins);
					Singleton<TwitchManager>.Instance.SendChatMessage("Everyone got " + numCoins + " Danger Coins!!! KappaWealth KappaWealth KappaWealth");
				}
			}
			if (splitMessage.Length == 3 && Int32.TryParse(splitMessage[2], out numCoins))
			{
				//this is just for streamer testing, don't bother with plurals. 
				if (numCoins > 0)
				{
					// The target must already be known; naming a viewer who has not been seen
					// creates nothing.
					if (HasWatcherWithName(splitMessage[1]))
					{
						IncreaseCoinsForWatcher(splitMessage[1], numCoins);
						Singleton<TwitchManager>.Instance.SendChatMessage(splitMessage[1] + " now has " + GetNumCoins(splitMessage[1]) + " Coins!!! KappaWealth");
					}
					else
					{
						Singleton<TwitchManager>.Instance.SendChatMessage("No such watcher: " + splitMessage[1]);
					}
				}
			}
		}

		// Parsed the same way as !givecoins, but it sets instead of adds, allows zero, and its
		// two-part form covers every known viewer, not just active ones.
		if (msg.chatMessagePlainText.ToLower().StartsWith("!setcoins") && VerifyUserIsStreamerOrComplain(userName))
		{
			string[] splitMessage = msg.chatMessagePlainText.Split(" ".ToCharArray());
			int numCoins;
			if (splitMessage.Length == 2 && Int32.TryParse(splitMessage[1], out numCoins))
			{
				if (numCoins >= 0)
				{
					SetCoinsForAllKnownWatchers(numCoins);
					Singleton<TwitchManager>.Instance.SendChatMessage("Everyone now has " + numCoins + " Danger Coins. Kappa");
				}
			}
			if (splitMessage.Length == 3 && Int32.TryParse(splitMessage[2], out numCoins))
			{
				//this is just for streamer testing, don't bother with plurals. 
				if (numCoins >= 0)
				{
					if (HasWatcherWithName(splitMessage[1]))
					{
						SetCoinsForWatcher(splitMessage[1], numCoins);
						Singleton<TwitchManager>.Instance.SendChatMessage(splitMessage[1] + " now has " + GetNumCoins(splitMessage[1]) + " Coins. Kappa");
					}
					else
					{
						Singleton<TwitchManager>.Instance.SendChatMessage("No such watcher: " + splitMessage[1]);
					}
				}
			}
		}
	}

	private bool VerifyUserIsStreamerOrComplain(string userName)
	{
		if (UsernameIsStreamer(userName))
		{
			return true;
		}

		SendUserCannotUseCommandMessage(userName);
		return false;
	}

	private static void SendUserCannotUseCommandMessage(string userName)
	{
		Singleton<TwitchManager>.Instance.SendChatMessage(userName + " - You can't use that command. Kappa");
	}

	private bool UsernameIsStreamer(string messageUserName)
	{
		// Case-insensitive match: callers pass a lowercased name, and the streamer name is
		// lowercased here.
		return messageUserName == Singleton<TwitchManager>.Instance.GetStreamerName().ToLower();
	}

	/// <summary>
	/// Creates the balance if needed, then refreshes the timestamp that decides who earns coins.
	/// </summary>
	private void OnUserSeen(string userName)
	{
		EnsureWatcherForUserName(userName);
		_activeUsersLastSeen[userName] = Time.realtimeSinceStartup;
	}

	private void EnsureWatcherForUserName(string userName)
	{
		if (!_knownWatchers.ContainsKey(userName))
		{
			_knownWatchers.Add(userName, new TwitchWatcherInfo());
			// New viewers start with the configured starting balance; adding them does not
			// schedule a save.
			_knownWatchers[userName].Coins = Singleton<TwitchManager>.Instance.GetNewViewerStartingCoins();
		}
	}

	/// <summary>
	/// Runs only in Twitch mode. Payouts and fetches use scaled Time.time, while saving uses
	/// realtimeSinceStartup.
	/// </summary>
	private void Update()
	{
		if (Singleton<GameFlowManager>.Instance.GetCurrentGameMode() != GameMode.Twitch)
		{
			return;
		}

		if (Time.time > _nextCoinIncrease)
		{
			// Pays one coin per interval, e.g. 6 coins per minute gives 60 / 6 = 10 seconds
			// between single-coin payouts.
			_nextCoinIncrease = Time.time + this.SecondsBetweenCoinIncreases();
			this.IncreaseCoinsForActiveWatchers(1);
		}

		if (Time.time > this._nextTwitchUpdate)
		{
			this._nextTwitchUpdate = Time.time + this.SecondsBetweenTwitchUpdates;
			// A new fetch starts each interval whether or not the previous one has finished.
			StartCoroutine(this.UpdateTwitchUserList());
		}

		// Saves once the delay set by markDirty has passed, then returns to the clean state.
		if (this._nextSaveTime > 0f && Time.realtimeSinceStartup > this._nextSaveTime)
		{
			this._nextSaveTime = -1f;
			Singleton<DataRepository>.Instance.Save(_knownWatchers, "TwitchWatcherData");
		}
	}

	private float SecondsBetweenCoinIncreases()
	{
		return 60.0f / Singleton<TwitchManager>.Instance.GetCoinsEarnedPerMinute();
	}

	public bool HasWatcherWithName(string userName)
	{
		return _knownWatchers.ContainsKey(userName.ToLower());
	}

	private List<TwitchWatcherInfo> GetActiveWatchers()
	{
		this.FilterActiveWatchers();

		// Every remaining key has a watcher, so the list holds no nulls.
		return _activeUsersLastSeen.Keys.Select(userName => this.GetWatcherInfo(userName)).ToList();
	}

	private void FilterActiveWatchers()
	{
		// Keys are copied first, because removing from a Dictionary while enumerating it throws.
		var users = _activeUsersLastSeen.Keys.ToList();
		for (int i = 0; i < users.Count; i++)
		{
			var elapsed = Time.realtimeSinceStartup - _activeUsersLastSeen[users[i]];

			// E.g. with a timeout of 300 and a last sighting 301 real seconds ago, the user stops
			// earning until seen again.
			if (elapsed > SecondsBeforeActiveWatcherTimeout)
			{
				_activeUsersLastSeen.Remove(users[i]);
			}
		}
	}

	public void IncreaseCoinsForActiveWatchers(int numCoins)
	{
		foreach (var watcher in GetActiveWatchers())
		{
			watcher.AddCoinsWithoutOverflowing(numCoins);
		}
		this.markDirty();
	}

	public void SetCoinsForAllKnownWatchers(int numCoins)
	{
		foreach (var watcher in this._knownWatchers.Values)
		{
			watcher.Coins = numCoins;
		}
		this.markDirty();
	}

	public void IncreaseCoinsForWatcher(string userName, int numCoins)
	{
		TwitchWatcherInfo watcher = GetWatcherInfo(userName);
		if (watcher != null)
		{
			watcher.AddCoinsWithoutOverflowing(numCoins);
		}
		this.markDirty();
	}

	public void SetCoinsForWatcher(string userName, int numCoins)
	{
		TwitchWatcherInfo watcher = GetWatcherInfo(userName);
		if (watcher != null)
		{
			watcher.Coins = numCoins;
		}
		this.markDirty();
	}

	public void DeductCoins(string userName, int numCoins)
	{
		TwitchWatcherInfo watcher = GetWatcherInfo(userName);
		if (watcher != null)
		{
			// The !clone and !spawn handlers compare GetNumCoins with the cost before calling
			// this.
			watcher.Coins -= numCoins;
		}
		this.markDirty();
	}

	private void markDirty()
	{
		// Only the first change since the last save sets the time, so steady changes still save on
		// schedule; e.g. a change at 100 s with a 30 s delay saves at 130 s even if more changes
		// follow.
		if (this._nextSaveTime < 0f)
		{
			this._nextSaveTime = Time.realtimeSinceStartup + this.SecondsBetweenSaving;
		}
	}

	/// <summary>
	/// Returns null for unknown names; the lookup is lowercased, so any casing matches.
	/// </summary>
	private TwitchWatcherInfo GetWatcherInfo(string userName)
	{
		if (this._knownWatchers.ContainsKey(userName.ToLower()))
		{
			return this._knownWatchers[userName.ToLower()];
		}
		return null;
	}

	/// <summary>
	/// Unknown viewers read as 0 coins and are not added.
	/// </summary>
	public int GetNumCoins(string userName)
	{
		if (this._knownWatchers.ContainsKey(userName.ToLower()))
		{
			return this._knownWatchers[userName.ToLower()].Coins;
		}
		return 0;
	}

	public bool IsListening()
	{
		return this._hasAddedChatListener;
	}

	/// <summary>
	/// Shape of the chatter-list JSON: a map from group name to user names, plus a total count.
	/// </summary>
	private class TwitchChattersResponse
	{
		public Dictionary<string, List<string>> chatters;
		public int chatter_count;

		public List<string> GetAllChatters()
		{
			var allChatters = new List<string>();
			// A zero count returns early without reading chatters.
			if (chatter_count == 0)
			{
				return allChatters;
			}

			foreach (var value in chatters.Values)
			{
				allChatters = allChatters.Concat(value).ToList();
			}

			// Distinct drops names listed under more than one group.
			return allChatters.Distinct().ToList();
		}
	}
}
