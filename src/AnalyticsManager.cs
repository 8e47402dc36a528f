/*
 * Turns game events into named analytics records and sends them to Unity Analytics, to a remote
 * HTTP log endpoint, to both or to neither, as two inspector flags decide. Start subscribes three
 * handlers on the global event manager and OnDestroy removes the same three, while other scripts
 * call OnExitGame, LogWWWError and LogTwitchChatInfo directly. Every path builds a fresh
 * dictionary of event fields and hands it to LogEvent, which adds shared context fields before
 * sending. The remote path flattens the dictionary into a form and posts it from a coroutine.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.Analytics;
using System.Collections;

public class AnalyticsManager : Singleton<AnalyticsManager> {

	public bool SendDataToUnityAnalytics = false;

	public bool SendEventDataToLoggly = false;

	void Start () {
		Singleton<GlobalEventManager>.Instance.AddEventListener( "LevelDefeated", onLevelDefeated );
		Singleton<GlobalEventManager>.Instance.AddEventListener( "PlayerKilled", onPlayerKilled );
		// The generic overload lets the handler receive the UpgradeDescription payload of the
		// event.
		Singleton<GlobalEventManager>.Instance.AddEventListener<UpgradeDescription>( "UpgradeCompleted", onUpgradeCompleted );
	}

	void OnDestroy() {
		Singleton<GlobalEventManager>.Instance.RemoveEventListener( "LevelDefeated", onLevelDefeated );
		Singleton<GlobalEventManager>.Instance.RemoveEventListener( "PlayerKilled", onPlayerKilled );
		Singleton<GlobalEventManager>.Instance.RemoveEventListener<UpgradeDescription>( "UpgradeCompleted", onUpgradeCompleted );
	}

	public void onLevelDefeated() {
		string levelID = Singleton<LevelManager>.Instance.GetLastSpawnedLevelID();

		// The event is sent as LevelWon even though it is triggered by LevelDefeated.
		string eventName = "LevelWon";
		Dictionary<string, object> eventData = new Dictionary<string, object>();
		eventData.Add( "levelID", levelID );
		LogEvent( eventName, eventData );
	}

	void onPlayerKilled() {
		string levelID = Singleton<LevelManager>.Instance.GetLastSpawnedLevelID();

		string eventName = "PlayerKilled";
		Dictionary<string, object> eventData = new Dictionary<string, object>();
		eventData.Add( "levelID", levelID );
		LogEvent( eventName, eventData );
	}

	void onUpgradeCompleted ( UpgradeDescription upgradeDescription ) {
		string eventName = "UpgradeSelected";
		Dictionary<string, object> eventData = new Dictionary<string, object>();
		eventData.Add( "upgradeType", upgradeDescription.UpgradeType.ToString() );
		eventData.Add( "upgradeName", upgradeDescription.UpgradeName );
		// Level is stored as its raw value: Unity Analytics receives it unchanged, and the form
		// path turns it into text through ToString.
		eventData.Add( "upgradeLevel", upgradeDescription.Level );		
		LogEvent( eventName, eventData );
	}

	public void OnExitGame() {
		string eventName = "ExitGame";
		Dictionary<string, object> eventData = new Dictionary<string, object>();
		eventData.Add( "PlayerIsAlive", Singleton<CharacterTracker>.Instance.IsPlayerAlive() );
		LogEvent( eventName, eventData );
	}

	public void LogWWWError( string wwwError, string url) {
		string eventName = "WWWError";
		Dictionary<string, object> eventData = new Dictionary<string, object>();
		eventData.Add("wwwError", wwwError);
		eventData.Add("url", url);
		LogEvent( eventName, eventData);
	}

    public void LogTwitchChatInfo(string channelName, int numChatters, int numChattersDigits) {
        string eventName = "TwitchChatInfo";
        Dictionary<string, object> eventData = new Dictionary<string, object>();
        eventData.Add("channelName", channelName);
        eventData.Add("numChatters", numChatters);
        eventData.Add("numChattersDigits", numChattersDigits);
        LogEvent(eventName, eventData);
    }

	/// <summary>
	/// Context fields are written through the indexer, so a caller's key with the same name is
	/// overwritten instead of throwing as Add would. Each field is added only when its manager
	/// instance exists, so events still go out in scenes without those managers.
	/// </summary>
	void LogEvent(string eventName, Dictionary<string, object> eventData ) {
		if ( Singleton<VersionNumberManager>.Instance != null ) {
			eventData["Version"] = Singleton<VersionNumberManager>.Instance.GetVersionString();
		}
		if ( Singleton<LevelManager>.Instance != null ) {
			eventData["Level"] = Singleton<LevelManager>.Instance.GetLastSpawnedLevelID();
		}
		if ( Singleton<ArenaLiftManager>.Instance != null ) {
			eventData["LiftTarget"] = Singleton<ArenaLiftManager>.Instance.GetLiftTarget().ToString();
		}
		// With both flags false the event is built and then dropped.
		if ( SendDataToUnityAnalytics ) {
			Analytics.CustomEvent( eventName, eventData);
		}
		if ( SendEventDataToLoggly ) {
			SendDataToLoggly( eventName, eventData );
		}
	}

	void SendDataToLoggly( string eventName, Dictionary<string, object> eventData ) {
		WWWForm form = new WWWForm();
		form.AddField("LEVEL", "INFO");
		form.AddField("EventName", eventName );
		form.AddField( "Device_Model", SystemInfo.deviceModel );
		foreach ( KeyValuePair<string, object> eventParam in eventData ) {
			// Null values are sent as the text null because a form field needs a string.
			if (eventParam.Value == null) {
				form.AddField ( eventParam.Key, "null" );
			}			
			else {
				form.AddField( eventParam.Key, eventParam.Value.ToString() );
			}
		}
		form.AddField("IsEditor", "false");		
		StartCoroutine( SendDataToLoggly( form ) );
	}

	/// <summary>
	/// Yielding the WWW suspends the coroutine until the request finishes, and the response is
	/// never read.
	/// </summary>
	public IEnumerator SendDataToLoggly(WWWForm form) {		
		var sendLog = new WWW( "http://logs-01.loggly.com/inputs/LOGGLY_CUSTOMER_TOKEN/tag/Unity3D" , form);
		yield return sendLog;
	}

}
