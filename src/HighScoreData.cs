using UnityEngine;

public class HighScoreData
{
    public int LevelReached;
    public HumanFactSet HumanFacts;

    /// <summary>
    /// Sorts in descending order of LevelReached: returns 1 when h2 is higher, so h2 comes first.
    /// Ties return 0.
    /// </summary>
    public static int CompareByHighScoreDesc(HighScoreData h1, HighScoreData h2)
    {
        if (h2.LevelReached > h1.LevelReached)
        {
            return 1;
        }

        if (h2.LevelReached < h1.LevelReached)
        {
            return -1;
        }
        return 0;
    }
}
