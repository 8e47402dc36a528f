/// <summary>
/// Reactions to a block, from None through KnockAside to KnockAsideHard.
/// </summary>
public enum BlockReaction
{
	None,
	KnockAside,
	KnockAsideHard
}
