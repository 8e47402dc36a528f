/*
 * Maps the number of endless levels won to an entry in TierDescriptions, whose NumRounds values
 * are laid end to end. It also answers tier questions about the current level from LevelManager's
 * win count.
 */
using UnityEngine;

public class EndlessModeManager : Singleton<EndlessModeManager>
{
    public EndlessTierDescription[] TierDescriptions;

    public EndlessTierDescription GetNextLevelDifficultyTierDescription(int numLevelsWon)
    {
        // Running total of rounds. With tiers of 3 and 5 rounds, 0 to 2 wins give the first tier,
        // 3 to 7 the second, and 8 or more reach the error. A tier whose NumRounds is -1 matches
        // any count and ends the search.
        int levelCounter = 0;
        for (int a = 0; a < TierDescriptions.Length; a++)
        {
            levelCounter += TierDescriptions[a].NumRounds;
            if (numLevelsWon < levelCounter || TierDescriptions[a].NumRounds == -1)
            {
                return TierDescriptions[a];
            }
        }
        Debug.LogError("Could not find a difficulty tier for levels won: " + numLevelsWon);
        return null;
    }

    public DifficultyTier GetNextLevelDifficultyTier(int numLevelsWon)
    {
        EndlessTierDescription tierDescription = GetNextLevelDifficultyTierDescription(numLevelsWon);
        if (tierDescription != null)
        {
            return tierDescription.Tier;
        }
        return DifficultyTier.None;
    }

    public DifficultyTier GetCurrentDifficultyTier()
    {
        return GetNextLevelDifficultyTier(Singleton<LevelManager>.Instance.GetNumberOfLevelsWon());
    }

    public bool IsCurrentLevelFirstInDifficultyTier()
    {
        // The first level always opens a tier. Otherwise this count's tier is compared with the
        // tier for one win fewer.
        if (Singleton<LevelManager>.Instance.GetNumberOfLevelsWon() == 0)
        {
            return true;
        }

        DifficultyTier thisDifficultyTier = GetCurrentDifficultyTier();
        DifficultyTier prevDifficultyTier = GetNextLevelDifficultyTier(Singleton<LevelManager>.Instance.GetNumberOfLevelsWon() - 1);

        return !(thisDifficultyTier == prevDifficultyTier);
    }

    public EndlessTierDescription GetCurrentDifficultyDescription()
    {
        // The tier is looked up again by value, so the first entry with that tier is returned.
        DifficultyTier currentDifficultyTier = GetNextLevelDifficultyTier(Singleton<LevelManager>.Instance.GetNumberOfLevelsWon());
        for (int a = 0; a < TierDescriptions.Length; a++)
        {
            if (TierDescriptions[a].Tier == currentDifficultyTier)
            {
                return TierDescriptions[a];
            }
        }
        return null;
    }
}
