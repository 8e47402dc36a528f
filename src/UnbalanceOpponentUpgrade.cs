using System;

/// <summary>
/// How a sword clash treats the opponent: ContinueStrike keeps one's own strike going through a
/// block, BlockReaction is what one's block does to the striker, StrikeReaction what one's strike
/// does to the blocker, and RecoveryMultiplier scales the unbalanced side's recovery speed.
/// </summary>
[Serializable]
public class UnbalanceOpponentUpgrade : UpgradeDescription
{
	public bool ContinueStrike;

	public BlockReaction BlockReaction;

	public StrikeReaction StrikeReaction;

	public float RecoveryMultiplier;
}
