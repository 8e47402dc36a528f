/*
 * Swaps itself for a pooled animated section on demand. The first call spawns one at the same
 * position, rotation and scale, hides this object and links the two. Later calls reuse that
 * section until onAnimatedSectionDestroyed clears the link and shows this section again.
 */
using UnityEngine;

public class AudienceSectionStatic : MonoBehaviour
{
    private AudienceSectionAnimated _replacedByAnimatedSection;

    public AudienceSectionAnimated ReplaceByAnimatedVersion()
    {
        if(_replacedByAnimatedSection == null)
        {
            PooledPrefab pooledPrefab = Singleton<AudienceRoot>.Instance.AudienceAnimatedSectionPool;
            Transform animatedVersion = pooledPrefab.InstantiateNewObject(false);

            animatedVersion.position = transform.position;
            animatedVersion.rotation = transform.rotation;
            animatedVersion.localScale = transform.localScale;

            gameObject.SetActive(false);
            _replacedByAnimatedSection = animatedVersion.GetComponent<AudienceSectionAnimated>();
            _replacedByAnimatedSection.SetStaticSectionReplaced(this);
        }

        return _replacedByAnimatedSection;
    }

    public void onAnimatedSectionDestroyed()
    {
        _replacedByAnimatedSection = null;
        gameObject.SetActive(true);
    }
}
