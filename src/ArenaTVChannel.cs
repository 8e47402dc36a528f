/// <summary>
/// Two arena TV channels: Main and Commentators.
/// </summary>
public enum ArenaTVChannel
{
	Main,
	Commentators
}
