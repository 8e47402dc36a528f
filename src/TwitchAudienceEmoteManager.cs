/*
 * Turns Twitch chat into audience effects. An emote appears over the sender's enemy name tags, or
 * over a random audience section when the sender has none, and cheers make a random audience
 * member cheer. Initialize has to succeed first, because it hooks the chat listener and also
 * creates the name-tag dictionary. StartEmoteForUser and the EnemyNameTag callbacks both read that
 * dictionary, which maps a user name to that user's live tags.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

using TwitchChatter;

public class TwitchAudienceEmoteManager : Singleton<TwitchAudienceEmoteManager>
{
    public PooledPrefab AudienceEmoteSpritePool;

    public Vector3 EmoteSpawnOffset;
    public float ForwardOffset;
    public float RightOffset;
    public float CheerTimePerBit;
    public float EmoteTimeToLive;

    bool _hasAddedChatListener = false;

    /// <summary>
    /// A key is removed as soon as its list empties, so every key present holds at least one tag.
    /// </summary>
    private Dictionary<string, List<EnemyNameTag>> _enemyNameTagDictionary;

    public void Initialize()
    {
        // Does nothing until the chat client exists and hooks only once, so a call made too early
        // can be repeated later.
        if (!_hasAddedChatListener && TwitchChatClient.singleton != null)
        {
            _hasAddedChatListener = true;
            TwitchChatClient.singleton.AddChatListener(onTwitchChatMessage);
            _enemyNameTagDictionary = new Dictionary<string, List<EnemyNameTag>>();
        }
    }

    private void onTwitchChatMessage(ref TwitchChatMessage msg)
    {
        string userName = msg.userName;

        // Only the first emote in a message is used. Messages starting with !spawn are skipped, so
        // the spawn command never shows or records an emote here.
        if (msg.emoteData != null && msg.emoteData.Length > 0 && !msg.chatMessagePlainText.ToLower().StartsWith("!spawn"))
        {
            TwitchChatMessage.EmoteData emoteDataObject = msg.emoteData[0];
            Singleton<TwitchEnemySpawnManager>.Instance.TrySetEmoteForLaterSpawn(userName, emoteDataObject);
            StartEmoteForUser(emoteDataObject, userName);
        }

        if (msg.rawText.ToLower().Contains("cheer"))
        {
            int cheerAmount = 0;

            // Example: "cheer100 great cheer50 cheers" sums 100 + 50 + 0 = 150, because "cheers"
            // has a non-digit after the prefix.
            string[] splits = msg.rawText.ToLower().Split(" ".ToCharArray());

            for (int i = 0; i < splits.Length; i++)
            {
                if (splits[i].StartsWith("cheer"))
                {
                    cheerAmount += getCheerAmountFromString(splits[i]);
                }
            }

            if (cheerAmount > 0)
            {
                string twitchColorString = msg.userNameColor;

                // Cheer length scales with bits: 150 bits at a CheerTimePerBit of 0.02 gives 3
                // seconds. The name is wrapped in a rich-text color tag using the viewer's chat
                // color.
                Singleton<AudienceRoot>.Instance.MakeRandomAudienceMemberCheer(CheerTimePerBit * cheerAmount, cheerAmount, "<color=" + twitchColorString + ">" + userName + "</color>", msg.chatMessageMinusEmotes);
            }
        }
    }

    public void StartEmoteForUser(TwitchChatMessage.EmoteData emoteData, string msgUserName)
    {
        Transform emoteClipTransform = null;

        if (_enemyNameTagDictionary.ContainsKey(msgUserName))
        {
            List<EnemyNameTag> nameTagsForUser = _enemyNameTagDictionary[msgUserName];
            for(int i = 0; i < nameTagsForUser.Count; i++)
            {
                EnemyNameTag enemyNameTag = nameTagsForUser[i];
                // The sprite returned now is applied at once, and the tag's OnSpriteLoaded is also
                // handed to the cache as its callback.
                Sprite sprite = TwitchEmoteCache.GetSpriteForEmoteID(emoteData.id, EmoteSize.Small, enemyNameTag.EmoteSprite.OnSpriteLoaded);
                enemyNameTag.ActivateEmoteSprite(sprite);
                // With several tags, the sound below plays at the last tag's target.
                emoteClipTransform = enemyNameTag.GetComponent<FollowWorldTransform>().TargetTransform;
            }
        }
        else
        {
            Transform emoteObj = AudienceEmoteSpritePool.InstantiateNewObject(false);
            TwitchAudienceEmoteSprite emoteSpriteComponent = emoteObj.GetComponent<TwitchAudienceEmoteSprite>();
            Sprite sprite = TwitchEmoteCache.GetSpriteForEmoteID(emoteData.id, EmoteSize.Small, emoteSpriteComponent.OnSpriteLoaded);
            emoteSpriteComponent.OnSpriteLoaded(sprite);

            Transform targetAudienceSectionTransform = Singleton<AudienceRoot>.Instance.GetRandomAudienceSection().transform;
            // Spawn point: the section's position, pushed ForwardOffset along its forward, shifted
            // sideways by a random amount within plus or minus RightOffset, plus EmoteSpawnOffset.
            emoteObj.position = targetAudienceSectionTransform.position + (targetAudienceSectionTransform.forward * ForwardOffset) +
                (targetAudienceSectionTransform.right * UnityEngine.Random.Range(-RightOffset, RightOffset)) +
                EmoteSpawnOffset;

            emoteSpriteComponent.StartAnimating();

            emoteSpriteComponent.GetComponent<DestroyPooledAfterWait>().StartCountdown(EmoteTimeToLive);
            emoteClipTransform = emoteObj;
        }

        // A speech clip named after the lowercased emote is preferred. Otherwise the generic
        // activation sound plays at the emote's position.
        string fullSpeechTitle = "TwitchEmote-" + emoteData.name.ToLower();
        if (Singleton<SpeechAudioManager>.Instance.HasSpeechWithNameVariant(fullSpeechTitle))
        {
           Singleton<SpeechAudioManager>.Instance.PlayClipAtTransform(fullSpeechTitle, emoteClipTransform, 0f, 3f);
        }
        else
        {
            Singleton<AudioManager>.Instance.PlayClipAtPosition(Singleton<AudioLibrary>.Instance.TwitchEmoteActivationSound, emoteClipTransform.position, 0f, false, 1f);
        }
    }

    void Update() { }

    int getCheerAmountFromString(string cheerString)
    {
        // Callers pass only tokens that start with "cheer". A bare "cheer" leaves an empty suffix,
        // which TryParse rejects, and digits too large for an int also fail to parse; both give 0.
        string postCheer = cheerString.Substring("cheer".Length);
        char[] characters = postCheer.ToCharArray();
        for (int i = 0; i < characters.Length; i++)
        {
            if (!char.IsNumber(characters[i]))
            {
                return 0;
            }
        }

        int cheerAmount = 0;
        if (Int32.TryParse(postCheer, out cheerAmount))
        {
            return cheerAmount;
        }

        return 0;
    }

    public void OnEnemyNameTagCreated(string userName, EnemyNameTag enemyNameTag)
    {
        if(!_enemyNameTagDictionary.ContainsKey(userName))
        {
            _enemyNameTagDictionary[userName] = new List<EnemyNameTag>();
        }

        _enemyNameTagDictionary[userName].Add(enemyNameTag);
    }
    public void OnEnemyNameTagDestroyed(string userName, EnemyNameTag enemyNameTag)
    {
        if(_enemyNameTagDictionary.ContainsKey(userName))
        {
            _enemyNameTagDictionary[userName].Remove(enemyNameTag);
            if(_enemyNameTagDictionary[userName].Count == 0)
            {
                _enemyNameTagDictionary.Remove(userName);
            }
        }
    }
}
