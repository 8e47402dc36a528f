// Stand-in for the TwitchChatter chat client (global namespace, as the game uses it). Nothing goes on the network.
// Does: JoinChannel answers its server listeners at once: connected when userName and oAuthPassword are set,
//   failed otherwise; SendMessage prints "[chat] #channel: text"; ReceiveViewerMessage (stand-in only) hands a
//   viewer's line to the chat listeners, after telling the user-joined listeners the first time that viewer speaks.
//   As the service's message tags do, each word of its emote set (Kappa, BibleThump; case counts) becomes an entry of
//   emoteData, in the order of the line, and is left out of chatMessageMinusEmotes.
// Does not: connect to any server, know other emotes, or know viewers who never speak.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using TwitchChatter;

public class TwitchChatClient : MonoBehaviour
{
	public static TwitchChatClient singleton;

	// The service's ids of the emotes this stand-in knows.
	private static readonly Dictionary<string, int> EmoteIds = new Dictionary<string, int> { { "Kappa", 25 }, { "BibleThump", 86 } };

	public string userName;
	public string oAuthPassword;

	private readonly List<ChatMessageNotificationDelegate> _chatListeners = new List<ChatMessageNotificationDelegate>();
	private readonly List<ServerMessageNotificationDelegate> _serverListeners = new List<ServerMessageNotificationDelegate>();
	private readonly List<UserJoinedChannelNotificationDelegate> _userJoinedListeners = new List<UserJoinedChannelNotificationDelegate>();
	private readonly HashSet<string> _viewersSeen = new HashSet<string>();

	private void Awake()
	{
		singleton = this;
	}

	private void OnDestroy()
	{
		if (singleton == this)
			singleton = null;
	}

	public void AddChatListener(ChatMessageNotificationDelegate listener) { _chatListeners.Add(listener); }
	public void RemoveChatListener(ChatMessageNotificationDelegate listener) { _chatListeners.Remove(listener); }
	public void AddServerListener(ServerMessageNotificationDelegate listener) { _serverListeners.Add(listener); }
	public void AddUserJoinedChannelListener(UserJoinedChannelNotificationDelegate listener) { _userJoinedListeners.Add(listener); }

	public void JoinChannel(string channel)
	{
		bool canConnect = !string.IsNullOrEmpty(userName) && !string.IsNullOrEmpty(oAuthPassword);
		_viewersSeen.Clear();
		TwitchServerMessage message = new TwitchServerMessage
		{
			type = canConnect ? TwitchServerMessage.TwitchServerMessageType.cmdConnectedToChatServer : TwitchServerMessage.TwitchServerMessageType.cmdFailedToConnectToChatServer,
			rawText = canConnect ? "connected to #" + channel : "login failed for #" + channel
		};
		foreach (ServerMessageNotificationDelegate listener in _serverListeners.ToArray())
			listener(ref message);
	}

	// There is no connection to close.
	public void Disconnect()
	{
	}

	public void SendMessage(string channel, string text)
	{
		Console.WriteLine("[chat] #" + channel + ": " + text);
	}

	// Stand-in only: a viewer's chat line arrives on the channel (call on the main thread).
	public void ReceiveViewerMessage(string channel, string viewerName, string text)
	{
		if (_viewersSeen.Add(viewerName.ToLower()))
		{
			foreach (UserJoinedChannelNotificationDelegate listener in _userJoinedListeners.ToArray())
				listener(viewerName, channel);
		}
		string[] words = text.Split(' ');
		TwitchChatMessage message = new TwitchChatMessage
		{
			userName = viewerName,
			userNameColor = "#FFFFFF",
			chatMessagePlainText = text,
			chatMessageMinusEmotes = string.Join(" ", words.Where(word => !EmoteIds.ContainsKey(word))),
			rawText = text,
			emoteData = words.Where(EmoteIds.ContainsKey).Select(word => new TwitchChatMessage.EmoteData { id = EmoteIds[word], name = word }).ToArray()
		};
		foreach (ChatMessageNotificationDelegate listener in _chatListeners.ToArray())
			listener(ref message);
	}
}
