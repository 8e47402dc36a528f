/// <summary>
/// Fifteen upgrade kinds, declared in alphabetical order from AimTime to UnbalanceOpponent.
/// </summary>
public enum UpgradeType
{
	AimTime,
	ArrowWidth,
	BlockArrows,
	BlockSwords,
	BowUnlock,
	EnergyCapacity,
	EnergyRecharge,
	GetUp,
	GoodForm,
	Hammer,
	Jetpack,
	KickPower,
	KickUnlock,
	SeekingArrows,
	UnbalanceOpponent
}
