/*
 * Labels an enemy with a chat viewer's name, keeps that label on the enemy or its override anchor,
 * and can show the viewer's emote above it. Initialize registers the tag with
 * TwitchAudienceEmoteManager under the name. Update unregisters the tag and returns it to its pool
 * once the character is missing or dead.
 */
using UnityEngine;
using UnityEngine.UI;

public class EnemyNameTag : MonoBehaviour
{
    public Text NameText;
    public TwitchAudienceEmoteSprite EmoteSprite;
    private Character _character;

    public void Initialize(Character character, string userName)
    {
        _character = character;
        if(_character.NameTagAttachOverride != null)
        {
            GetComponent<FollowWorldTransform>().TargetTransform = _character.NameTagAttachOverride;
        }
        else
        {
            GetComponent<FollowWorldTransform>().TargetTransform = _character.transform;
        }
        Singleton<TwitchAudienceEmoteManager>.Instance.OnEnemyNameTagCreated(userName, this);
        EmoteSprite.gameObject.SetActive(false);
        NameText.text = userName;
    }

    public void ActivateEmoteSprite(Sprite spriteImage)
    {
        EmoteSprite.gameObject.SetActive(true);
        EmoteSprite.OnSpriteLoaded(spriteImage);
        EmoteSprite.StartAnimating();
    }

	void Update ()
    {
		// If Update runs before Initialize, the null character sends the tag straight back to its
		// pool. NameText.text is the unregister key and holds the same name that Initialize
		// registered.
		if(_character == null || !_character.IsAlive())
        {
            // Only this tag leaves the user's list; the user's other tags still show emotes.
            Singleton<TwitchAudienceEmoteManager>.Instance.OnEnemyNameTagDestroyed(NameText.text, this);
            GetComponent<PooledPrefabReference>().OwnerPool.DestroyObject(gameObject, true);
        }
	}
}
