/// <summary>
/// Empty singleton marking the parent of garbage dropped by the robots, outside the level, so
/// cleaning up a level leaves it alone.
/// </summary>
public class GarbageWorldRoot : Singleton<GarbageWorldRoot>
{
}
