/// <summary>
/// Names the three positions of the arena lift, starting with StartArea.
/// </summary>
public enum ArenaLiftPosition
{
	StartArea,
	UpgradeRoom,
	Arena
}
