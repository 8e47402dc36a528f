/// <summary>
/// Game modes Story, Endless and Twitch, with None as the zero value.
/// </summary>
public enum GameMode
{
	None,
	Story,
	Endless,
	Twitch
}
