// Stand-in for the TwitchChatter message types and listener delegates.
// Does: carries the fields the game reads from a chat line and from a server notice.
// Does not: parse IRC text.
using UnityEngine;

namespace TwitchChatter
{
	public delegate void ChatMessageNotificationDelegate(ref TwitchChatMessage msg);
	public delegate void ServerMessageNotificationDelegate(ref TwitchServerMessage msg);
	public delegate void UserJoinedChannelNotificationDelegate(string userName, string channelName);

	public class TwitchChatMessage
	{
		public class EmoteData
		{
			public int id;
			public string name;
		}

		public string userName;
		public string userNameColor;
		public string chatMessagePlainText;
		public string chatMessageMinusEmotes;
		public string rawText;
		public EmoteData[] emoteData;
	}

	public class TwitchServerMessage
	{
		public enum TwitchServerMessageType { cmdConnectedToChatServer, cmdFailedToConnectToChatServer, cmdLostConnectionFromChatServer }

		public TwitchServerMessageType type;
		public string rawText;
	}

	public enum EmoteSize { Small }

	// Emote images would come from the network: none are fetched, so there is never a sprite.
	public static class TwitchEmoteCache
	{
		public static Sprite GetSpriteForEmoteID(int id, EmoteSize size, System.Action<Sprite> onLoaded)
		{
			return null;
		}
	}
}
