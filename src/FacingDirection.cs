/// <summary>
/// Eight facing directions: the four straight ones first, then the four diagonals.
/// </summary>
public enum FacingDirection
{
	Forward,
	Back,
	Left,
	Right,
	ForwardLeft,
	ForwardRight,
	BackLeft,
	BackRight
}
