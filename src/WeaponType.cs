/// <summary>
/// Weapon kinds Sword, Bow and Hammer, with None as the zero value.
/// </summary>
public enum WeaponType
{
	None,
	Sword,
	Bow,
	Hammer
}
