/// <summary>
/// Two tags a level can carry: GarbageEscape and GarbageBotEscape.
/// </summary>
public enum LevelTags
{
	GarbageEscape,
	GarbageBotEscape
}
