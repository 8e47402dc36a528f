/// <summary>
/// Difficulty tiers from Bronze up to Titanium, with None first and DebugTest last.
/// </summary>
public enum DifficultyTier
{
	None,
	Bronze,
	Silver,
	Gold,
	Diamond,
	Titanium,
	DebugTest
}
