/// <summary>
/// Scene object under which level prefabs are spawned, and which CleanUpLevel empties.
/// </summary>
public class LevelSpecificWorldRoot : Singleton<LevelSpecificWorldRoot>
{
}
