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
        animatedSection.StartCheering(cheerTime, numBits, username, message);
    }

    public void MakeRandomAudienceMemberSpawnEnemy(TwitchSpawnRequestData twitchSpawnRequestData, Vector3 spawnPosition)
    {
        AudienceSectionStatic staticSection = GetRandomAudienceSection();
        AudienceSectionAnimated animatedSection = staticSection.ReplaceByAnimatedVersion();
        animatedSection.SpawnEnemy(twitchSpawnRequestData, spawnPosition);
    }
}
