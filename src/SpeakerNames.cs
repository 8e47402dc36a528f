/// <summary>
/// Three speakers: Emperor, Ghost and NameAnnouncer.
/// </summary>
public enum SpeakerNames
{
	Emperor,
	Ghost,
	NameAnnouncer
}
