/*
 * Lets Twitch viewers spend coins from chat to add a clone for the player or to send an enemy into
 * the arena. Commands are checked against balances from TwitchCurrencyManager and against
 * per-round limits kept in a RoundSpawnInfo. An accepted spawn deducts coins and places a bet,
 * then either starts at once through an audience member or waits in a queue while spawning is
 * disabled. Update drains that queue one request per SecondsBetweenSpawns. LevelDefeated and
 * PlayerKilledWithNoClones replace the RoundSpawnInfo, which resets counts but keeps the queue.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class TwitchEnemySpawnManager : Singleton<TwitchEnemySpawnManager>
{
	/// <summary>
	/// Coin price of one !clone.
	/// </summary>
	public int CloneCost;
	/// <summary>
	/// Cap on audience-made clones, counted by GameDataManager rather than per round here.
	/// </summary>
	public int MaxClones;
	/// <summary>
	/// Total accepted !spawn requests allowed per round across all viewers, queued ones included.
	/// </summary>
	public int MaxEnemiesPerRound;
	/// <summary>
	/// Minimum scaled seconds between one spawn and the next dequeue in Update.
	/// </summary>
	public float SecondsBetweenSpawns;
	/// <summary>
	/// Its bounds supply the horizontal spawn position.
	/// </summary>
	public Collider ReinforcementSpawnArea;
	public PooledPrefab TwitchEnemyNameTagPool;

	private bool _hasAddedChatListener;
	/// <summary>
	/// Null until Initialize; Update and IsWaitingToSpawnEnemies check for that.
	/// </summary>
	private RoundSpawnInfo _currentRound;
	/// <summary>
	/// Set by every SpawnEnemy call, immediate or dequeued, so the queue waits SecondsBetweenSpawns
	/// after any spawn.
	/// </summary>
	private float _lastEnemySpawnTime;
	
	public void Initialize()
	{
		if (!this._hasAddedChatListener && TwitchChatClient.singleton != null)
		{
			this._hasAddedChatListener = true;
			TwitchChatClient.singleton.AddChatListener(onTwitchChatMessage);

			_currentRound = new RoundSpawnInfo();

			Singleton<GlobalEventManager>.Instance.AddEventListener("LevelDefeated", TargetNewRound);
			Singleton<GlobalEventManager>.Instance.AddEventListener("PlayerKilledWithNoClones", TargetNewRound);
		}

	}

	public bool IsListening()
	{
		return this._hasAddedChatListener;
	}

	private void Update()
	{
		// Dequeues at most one request per frame; e.g. with a 2 s gap and three queued requests,
		// they start about 0, 2 and 4 s after spawning is allowed again, if the last spawn was
		// long enough ago.
		if (this._currentRound != null && 
			this._currentRound.HasQueuedEnemies() && 
			!SpawningCurrentlyDisabled() && 
			Time.time - this._lastEnemySpawnTime >= SecondsBetweenSpawns)
		{
			SpawnEnemy(this._currentRound.DequeueEnemy());
		}
	}

	/// <summary>
	/// Every rejection gets a chat reply; names stay as typed, since the currency manager
	/// lowercases them itself.
	/// </summary>
	private void onTwitchChatMessage(ref TwitchChatter.TwitchChatMessage msg)
	{
		string userName = msg.userName;

		if (msg.chatMessagePlainText.ToLower().StartsWith("!clone"))
		{
			string[] splitMessage = msg.chatMessagePlainText.ToLower().Split(" ".ToCharArray());
			// Rejects longer words that share the prefix, such as '!clones'.
			if (splitMessage[0] != "!clone")
			{
				return;
			}
			if (Singleton<GameFlowManager>.Instance.HasLostRound())
			{
				Singleton<TwitchManager>.Instance.SendChatMessage(userName + " BibleThump");
				return;
			}
			int currentCredits = Singleton<TwitchCurrencyManager>.Instance.GetNumCoins(userName);

			if (currentCredits < this.CloneCost)
			{
				Singleton<TwitchManager>.Instance.SendChatMessage(userName + " Clone Cost: " + this.CloneCost + ", You have: " + currentCredits);
				return;
			}

			// The checks run in order (lost round, coins, clone cap), and coins are deducted only
			// after all of them pass.
			var numClones = Singleton<GameDataManager>.Instance.GetNumberOfClonesSpawnedByTwitchAudience();

			if (numClones >= this.MaxClones)
			{
				Singleton<TwitchManager>.Instance.SendChatMessage(userName + " Max audience clones spawned! (" + numClones + "/" + this.MaxClones + ")");
				return;
			}

			Singleton<TwitchCurrencyManager>.Instance.DeductCoins(userName, this.CloneCost);

			Singleton<GameDataManager>.Instance.IncreaseNumTwitchClones(1);
			// Mirrors the counter increase for the reply; e.g. with MaxClones 3 and 2 already
			// made, the reply shows (3/3) and the next !clone is refused.
			numClones++;

			Singleton<CloneManager>.Instance.CreateClone(false);

			Singleton<TwitchManager>.Instance.SendChatMessage(userName + " <3 CLONE CREATED! (" + numClones + "/" + this.MaxClones + ")");

			Singleton<GameUIRoot>.Instance.TwitchCloneCreatedUI.Show(userName, numClones, this.MaxClones);
		}

		if (msg.chatMessagePlainText.ToLower().StartsWith("!spawn"))
		{
			// Lowercasing the whole message makes enemyType lowercase, matching the lowercased
			// keys used for per-type counts and settings.
			string[] splitMessage = msg.chatMessagePlainText.ToLower().Split(" ".ToCharArray());
			if (splitMessage.Length < 2)
			{
				Singleton<TwitchManager>.Instance.SendChatMessage(userName + " Command usage: !spawn [enemyType] SSSsss");
				return;
			}
			string enemyType = splitMessage[1];
			Character enemyCharacterPrefab = Singleton<EnemyFactory>.Instance.GetEnemyPrefabFromSpawnID(enemyType);

			if (enemyCharacterPrefab == null)
			{
				Singleton<TwitchManager>.Instance.SendChatMessage(userName + " No such enemy: " + enemyType + ". " + Singleton<EnemyFactory>.Instance.GetEnemySpawnCostString());
				return;
			}
			if (Singleton<GameFlowManager>.Instance.HasLostRound())
			{
				Singleton<TwitchManager>.Instance.SendChatMessage(userName + " BibleThump");
				return;
			}
			int currentCredits = Singleton<TwitchCurrencyManager>.Instance.GetNumCoins(userName);

			if (currentCredits < enemyCharacterPrefab.SpawnCost)
			{
				Singleton<TwitchManager>.Instance.SendChatMessage(userName + " Cost: " + enemyCharacterPrefab.SpawnCost + ", You have: " + currentCredits);
				return;
			}

			// The per-viewer count is keyed by the lowercased name, matching
			// TrackSpawnRequestData.
			int maxPerPlayer = Singleton<SettingsManager>.Instance.GetMaxTwitchEnemiesPerPlayerPerRound();
			if (this._currentRound.GetNumEnemiesSpawned(userName.ToLower()) >= maxPerPlayer)
			{
				string enemiesOrEnemy = maxPerPlayer > 1 ? "enemies" : "enemy";
				Singleton<TwitchManager>.Instance.SendChatMessage(userName + " You can only spawn " + maxPerPlayer + " " + enemiesOrEnemy + " per round!");
				return;
			}

			// Counts every request tracked this round, including ones still queued.
			if (this._currentRound.NumEnemiesSpawned() >= MaxEnemiesPerRound)
			{
				Singleton<TwitchManager>.Instance.SendChatMessage(userName + " Max enemies spawned this round! (" + MaxEnemiesPerRound + ")");
				return;
			}

			int maxPerRound = Singleton<SettingsManager>.Instance.GetMaxNumTwitchEnemiesPerRound(enemyType);
			if (this._currentRound.GetNumSpawnedOfEnemyType(enemyType) >= maxPerRound)
			{
				Singleton<TwitchManager>.Instance.SendChatMessage(userName + " Only " + maxPerRound + " " + enemyType + " can be spawned per round! cmonBruh");
				return;
			}

			// Only the message's first emote is attached to the spawn.
			bool hadEmoteData = msg.emoteData != null && msg.emoteData.Length > 0;

			TwitchSpawnRequestData spawnRequest = new TwitchSpawnRequestData(userName, enemyCharacterPrefab, hadEmoteData ? msg.emoteData[0] : null);
			Singleton<TwitchCurrencyManager>.Instance.DeductCoins(userName, enemyCharacterPrefab.SpawnCost);
			// Half the cost is bet on this enemy type, using integer division, e.g. a cost of 5
			// bets 2.
			Singleton<TwitchBettingManager>.Instance.IncreaseBetOnCharacterID(userName, enemyType, enemyCharacterPrefab.SpawnCost / 2);
			// Tracked before spawning or queueing, so the limits above count this request either
			// way.
			this._currentRound.TrackSpawnRequestData(spawnRequest);

			// When spawning is disabled the request waits for Update; otherwise it starts now and
			// resets the spacing timer.
			if (SpawningCurrentlyDisabled())
			{
				Singleton<TwitchManager>.Instance.SendChatMessage(userName + " Will spawn " + enemyType + "! Coins remaining: " + Singleton<TwitchCurrencyManager>.Instance.GetNumCoins(userName));
				this._currentRound.EnqueueEnemy(spawnRequest);
			}
			else
			{
				Singleton<TwitchManager>.Instance.SendChatMessage(userName + " Spawning " + enemyType + "! Coins remaining: " + Singleton<TwitchCurrencyManager>.Instance.GetNumCoins(userName));
				SpawnEnemy(spawnRequest);
			}
		}
	}

	/// <summary>
	/// Spawning is held back unless the lift is at the arena and the round is in combat, neither
	/// won nor lost.
	/// </summary>
	private static bool SpawningCurrentlyDisabled()
	{
		return Singleton<ArenaLiftManager>.Instance.GetLiftTarget() != ArenaLiftPosition.Arena
			   || Singleton<GameFlowManager>.Instance.HasWonRound()
			   || !Singleton<GameFlowManager>.Instance.IsInCombat()
			   || Singleton<GameFlowManager>.Instance.HasLostRound();
	}

	private void SpawnEnemy(TwitchSpawnRequestData twitchSpawnRequestData)
	{
		// Counted as in progress before the audience call; the failure branch below undoes the
		// count.
		this._currentRound.TrackSpawningEnemyFromAudience();
		this._lastEnemySpawnTime = Time.time;
		Bounds spawnAreaBounds = this.ReinforcementSpawnArea.bounds;
		Vector3 min = spawnAreaBounds.min;
		Vector3 max = spawnAreaBounds.max;
		// Random x and z inside the area's bounds at a height of 200; the downward raycast moves
		// the point to the first surface below, and with no hit it stays at 200.
		Vector3 spawnPoint = new Vector3(UnityEngine.Random.Range(min.x, max.x), 200f, UnityEngine.Random.Range(min.z, max.z));
		RaycastHit raycastHit;
		if (Physics.Raycast(spawnPoint, -Vector3.up, out raycastHit))
		{
			spawnPoint = raycastHit.point;
		}

		// Places the spawn 5 units above the chosen point. With the audience section busy, the
		// request goes back in the queue.
		if (!Singleton<AudienceRoot>.Instance.MakeRandomAudienceMemberSpawnEnemy(twitchSpawnRequestData, spawnPoint + new Vector3(0f, 5f, 0f)))
		{
			this._currentRound.TrackDoneSpawningEnemyFromAudience();
			this._currentRound.EnqueueEnemy(twitchSpawnRequestData);
		}
	}

	/// <summary>
	/// Called when an audience member finishes a spawn; balances the increment in SpawnEnemy.
	/// </summary>
	public void OnSpawnedEnemyFromAudience()
	{
		this._currentRound.TrackDoneSpawningEnemyFromAudience();
	}

	/// <summary>
	/// True while anything is queued or still mid-spawn, including requests carried over from the
	/// previous round.
	/// </summary>
	public bool IsWaitingToSpawnEnemies()
	{
		return this._currentRound != null && this._currentRound.IsWaitingToSpawnEnemies();
	}

	/// <summary>
	/// Per-round counts start fresh, but the queue is shared and the count of enemies still in their
	/// spawn animation is kept, so enemies still waiting or coming down carry over into the new round.
	/// </summary>
	private void TargetNewRound()
	{
		this._currentRound = new RoundSpawnInfo(this._currentRound);
	}

	/// <summary>
	/// Applies the emote to each of this viewer's requests in the round that has not spawned yet.
	/// Queued requests are the same objects, so they spawn with it. Viewers with no requests are
	/// ignored.
	/// </summary>
	public void TrySetEmoteForLaterSpawn(string username, TwitchChatter.TwitchChatMessage.EmoteData emoteData)
	{
		List<TwitchSpawnRequestData> spawnRequestsForUser = this._currentRound.TryGetSpawnRequestForUser(username.ToLower());
		if (spawnRequestsForUser == null)
		{
			return;
		}

		for (int i = 0; i < spawnRequestsForUser.Count; i++)
		{
			if (!spawnRequestsForUser[i].HasBeenSpawned())
			{
				spawnRequestsForUser[i].EmoteData = emoteData;
			}
		}
	}

	/// <summary>
	/// Per-round records of who requested what and how many of each type, plus the spawn queue and
	/// the in-progress count.
	/// </summary>
	private class RoundSpawnInfo
	{
		/// <summary>
		/// Goes up when a spawn starts and down in OnSpawnedEnemyFromAudience, or when the request
		/// goes back in the queue; while it is above zero the manager reports that it is still waiting.
		/// </summary>
		private int _numEnemiesInSpawnAnimation;
		/// <summary>
		/// Maps a lowercased SpawnID to the number of requests this round.
		/// </summary>
		private Dictionary<string, int> _enemyTypeSpawnCountDictionary;
		/// <summary>
		/// Maps a lowercased viewer name to every request they made this round, spawned or not;
		/// each new round starts with an empty map.
		/// </summary>
		private readonly Dictionary<string, List<TwitchSpawnRequestData>> _userEnemySpawnsThisRound = new Dictionary<string, List<TwitchSpawnRequestData>>();
		/// <summary>
		/// Passed from round to round by the copy constructor, so pending requests survive a round
		/// change.
		/// </summary>
		private readonly Queue<TwitchSpawnRequestData> _enemySpawnQueue;

		public RoundSpawnInfo()
		{
			_enemySpawnQueue = new Queue<TwitchSpawnRequestData>();

			_enemyTypeSpawnCountDictionary = new Dictionary<string, int>();
		}

		public RoundSpawnInfo(RoundSpawnInfo lastRound)
		{
			this._enemySpawnQueue = lastRound._enemySpawnQueue;
			this._numEnemiesInSpawnAnimation = lastRound._numEnemiesInSpawnAnimation;
			this._enemyTypeSpawnCountDictionary = new Dictionary<string, int>();
		}

		public bool IsWaitingToSpawnEnemies()
		{
			return this._numEnemiesInSpawnAnimation > 0 || this._enemySpawnQueue.Count > 0;
		}

		public void TrackSpawningEnemyFromAudience()
		{
			this._numEnemiesInSpawnAnimation++;
		}

		public void TrackDoneSpawningEnemyFromAudience()
		{
			this._numEnemiesInSpawnAnimation--;
		}

		/// <summary>
		/// E.g. alice requesting two goblins leaves her list with 2 entries and the goblin count at
		/// 2.
		/// </summary>
		public void TrackSpawnRequestData(TwitchSpawnRequestData twitchSpawnRequestData)
		{
			var userName = twitchSpawnRequestData.UserName.ToLower();
			if (!this._userEnemySpawnsThisRound.ContainsKey(userName))
			{
				this._userEnemySpawnsThisRound[userName] = new List<TwitchSpawnRequestData>();
			}
			this._userEnemySpawnsThisRound[userName].Add(twitchSpawnRequestData);

			string spawnID = twitchSpawnRequestData.EnemyPrefab.SpawnID.ToLower();
			if (!this._enemyTypeSpawnCountDictionary.ContainsKey(spawnID))
			{
				this._enemyTypeSpawnCountDictionary[spawnID] = 1;
			}
			else
			{
				this._enemyTypeSpawnCountDictionary[spawnID]++;
			}
		}

		public List<TwitchSpawnRequestData> TryGetSpawnRequestForUser(string username)
		{
			return this._userEnemySpawnsThisRound.ContainsKey(username)
				? this._userEnemySpawnsThisRound[username]
				: null;
		}

		public bool HasQueuedEnemies()
		{
			return this._enemySpawnQueue.Count > 0;
		}

		/// <summary>
		/// Queue.Dequeue throws when empty; Update calls this only after HasQueuedEnemies.
		/// </summary>
		public TwitchSpawnRequestData DequeueEnemy()
		{
			return this._enemySpawnQueue.Dequeue();
		}

		public int GetNumEnemiesSpawned(string userName)
		{
			if (this._userEnemySpawnsThisRound.ContainsKey(userName))
			{
				return this._userEnemySpawnsThisRound[userName].Count;
			}
			return 0;
		}

		public void EnqueueEnemy(TwitchSpawnRequestData twitchSpawnRequestData)
		{
			this._enemySpawnQueue.Enqueue(twitchSpawnRequestData);
		}

		/// <summary>
		/// Adds up the per-viewer counts, e.g. alice 2 and bob 1 gives 3.
		/// </summary>
		public int NumEnemiesSpawned()
		{
			int numEnemies = 0;
			foreach (List<TwitchSpawnRequestData> spawnRequests in this._userEnemySpawnsThisRound.Values)
			{
				numEnemies += spawnRequests.Count;
			}
			return numEnemies;
		}

		public int GetNumSpawnedOfEnemyType(string spawnID)
		{
			if (this._enemyTypeSpawnCountDictionary.ContainsKey(spawnID))
			{
				return this._enemyTypeSpawnCountDictionary[spawnID];
			}
			return 0;
		}
	}
}
