/// <summary>
/// Plain Twitch settings: voting toggle, subscriber selection value, migration flag, coin rates.
/// </summary>
public class TwitchData
{
	public bool AudienceVotesOnUpgrades = false;
	public float SubscribersGuaranteedSelection = 0f;

	public bool HasMigratedTwitchSettings;
	public int CoinsEarnedPerMinute;
	public int NewViewerStartingCoins;
}
