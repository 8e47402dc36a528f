using UnityEngine;

/// <summary>
/// Singleton entry point that picks a random audience section and hands it a cheer or an
/// enemy-spawn animation.
/// </summary>
public class AudienceRoot : Singleton<AudienceRoot> 
{
    public AudienceRow[] AudienceRows;
    public PooledPrefab AudienceCheerAnimatorPool;
    public PooledPrefab AudienceAnimatedSectionPool;
    public PooledPrefab AudienceSpawnEnemyAnimatorPool;
    
    public AudienceSectionStatic GetRandomAudienceSection()
    {
        // Integer Random.Range excludes the max, so every row can be picked. An empty AudienceRows
        // array throws here.
        AudienceRow randomRow = AudienceRows[Random.Range(0, AudienceRows.Length)];
        return randomRow.GetRandomSection();
    }

    public void MakeRandomAudienceMemberCheer(float cheerTime, int numBits, string username, string message)
    {
        AudienceSectionStatic staticSection = GetRandomAudienceSection();
        AudienceSectionAnimated animatedSection = staticSection.ReplaceByAnimatedVersion();
        // A section whose members are all busy shows no cheer.
        if (animatedSection.CanCheer())
        {
            animatedSection.StartCheering(cheerTime, numBits, username, message);
        }
    }

    /// <summary>
    /// False when every member of the picked section is busy: then no one flies and the caller
    /// keeps the request.
    /// </summary>
    public bool MakeRandomAudienceMemberSpawnEnemy(TwitchSpawnRequestData twitchSpawnRequestData, Vector3 spawnPosition)
    {
        AudienceSectionStatic staticSection = GetRandomAudienceSection();
        AudienceSectionAnimated animatedSection = staticSection.ReplaceByAnimatedVersion();
        if (!animatedSection.CanCheer())
        {
            return false;
        }
        animatedSection.SpawnEnemy(twitchSpawnRequestData, spawnPosition);
        return true;
    }
}
