/// <summary>
/// Garbage states declared in order from NotGarbage to InGarbageShute.
/// </summary>
public enum GarbageState
{
	NotGarbage,
	ReadyToCollect,
	BeingCollected,
	BeingSorted,
	InGarbageShute
}
