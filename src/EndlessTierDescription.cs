/*
 * Inspector data for one endless tier; NumRounds -1 makes an open-ended tier.
 */
using UnityEngine;

[System.Serializable]
public class EndlessTierDescription
{
    public DifficultyTier Tier;
    public string TierDescription;
    public Color TextColor;
    public int NumRounds;
    public Sprite LabelSprite;
}
