/*
 * Stands in for a hidden static audience section while some of its members play cheer or
 * enemy-spawn animations. StartCheering and SpawnEnemy each claim a random free member, fetch a
 * pooled animator from the AudienceRoot singleton, copy the member's transform onto it and hand it
 * this section. The animator reports back through OnAudienceAnimationFinished. When the last
 * claimed member is released, this object goes back to its pool and tells the static section to
 * show itself again. Callers check CanCheer first, because claiming needs at least one free
 * member.
 */
using UnityEngine;
using System.Collections.Generic;

public class AudienceSectionAnimated : MonoBehaviour
{
	public List<Transform> AudienceMembers;
    
    /// <summary>
    /// Holds the indexes into AudienceMembers that are currently claimed. A member is free when its
    /// index is absent.
    /// </summary>
    private List<int> _animatedIndexes;
    private AudienceSectionStatic _staticSectionReplaced;

    private void Awake()
    {
        _animatedIndexes = new List<int>();
    }

    public void SetStaticSectionReplaced(AudienceSectionStatic sectionReplaced)
    {
        _staticSectionReplaced = sectionReplaced;
    }

    public bool IsAnyoneAnimated()
    {
        return _animatedIndexes.Count > 0;
    }

    public bool CanCheer()
    {
        // True while at least one member is unclaimed. For example, 5 members with 3 claimed gives
        // true, and 5 claimed gives false.
        return _animatedIndexes.Count < AudienceMembers.Count;
    }

    public void StartCheering(float cheerTime, int numBits, string username, string message)
    {
        Transform audienceMember = claimAudienceMemberAvailableForAnimation();
        PooledPrefab audienceCheerAnimatorPool = Singleton<AudienceRoot>.Instance.AudienceCheerAnimatorPool;
        AudienceCheerAnimator audienceCheerAnimator = audienceCheerAnimatorPool.InstantiateNewObject(false).GetComponent<AudienceCheerAnimator>();

        // Set its position based on the cheering audience member
        audienceCheerAnimator.transform.position = audienceMember.transform.position;
        audienceCheerAnimator.transform.rotation = audienceMember.transform.rotation;
        audienceCheerAnimator.transform.localScale = audienceMember.transform.localScale;

        audienceCheerAnimator.AnimateCheering(audienceMember, this, cheerTime, numBits, username, message);
    }

    public void SpawnEnemy(TwitchSpawnRequestData twitchSpawnRequestData, Vector3 spawnPosition)
    {
        Transform audienceMember = claimAudienceMemberAvailableForAnimation();
        PooledPrefab audienceSpawnEnemyAnimatorPool = Singleton<AudienceRoot>.Instance.AudienceSpawnEnemyAnimatorPool;
        AudienceSpawnEnemyAnimator audienceSpawnEnemyAnimator = audienceSpawnEnemyAnimatorPool.InstantiateNewObject(false).GetComponent<AudienceSpawnEnemyAnimator>();

        audienceSpawnEnemyAnimator.transform.position = audienceMember.transform.position;
        audienceSpawnEnemyAnimator.transform.rotation = audienceMember.transform.rotation;
        audienceSpawnEnemyAnimator.transform.localScale = audienceMember.transform.localScale;

        audienceSpawnEnemyAnimator.StartFlyingToEnemySpawnPoint(audienceMember, this, spawnPosition, twitchSpawnRequestData);
    }

    /// <summary>
    /// Builds the free subset, picks from it at random and records the pick's index, so two running
    /// animations never share a member.
    /// </summary>
    private Transform claimAudienceMemberAvailableForAnimation()
    {
        // Get the audience members not currently animated 
        List<Transform> availableAudienceMembers = new List<Transform>();
        for(int i = 0; i < AudienceMembers.Count; i++)
        {
            if(!_animatedIndexes.Contains(i))
            {
                availableAudienceMembers.Add(AudienceMembers[i]);
            }
        }

        // Get a random index out of the available
        Transform audienceMember = availableAudienceMembers[Random.Range(0, availableAudienceMembers.Count)];
        // The pick is mapped back to its position in the full AudienceMembers list, because the
        // claim list stores full-list indexes, not positions in the free subset.
        int indexOfRandomMember = AudienceMembers.IndexOf(audienceMember);

        // Make that index animated
        _animatedIndexes.Add(indexOfRandomMember);
        return audienceMember;
    }

    public void OnAudienceAnimationFinished(Transform audienceMember)
    {
        int indexOfAudienceMember = AudienceMembers.IndexOf(audienceMember);
        // Removing an index that was never claimed leaves the list unchanged.
        _animatedIndexes.Remove(indexOfAudienceMember);

        if (!IsAnyoneAnimated())
        {
            // The section is pooled, and the static section reappears, only once the final claimed
            // member is released.
            GetComponent<PooledPrefabReference>().OwnerPool.DestroyObject(this.gameObject, true);
            _staticSectionReplaced.onAnimatedSectionDestroyed();
        }
    }
}
