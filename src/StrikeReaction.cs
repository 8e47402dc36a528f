/// <summary>
/// Strike reactions: either None or KnockAway.
/// </summary>
public enum StrikeReaction
{
	None,
	KnockAway
}
