/// <summary>
/// Names a bet option and its amount; CompareBetAmountDesc sorts larger amounts first.
/// </summary>
public class TwitchBetAlternative
{
	public static int CompareBetAmountDesc(TwitchBetAlternative bet1, TwitchBetAlternative bet2)
	{
		if (bet2.BetAmount > bet1.BetAmount)
		{
			return 1;
		}
		if (bet2.BetAmount < bet1.BetAmount)
		{
			return -1;
		}
		return 0;
	}

	public string BetName;
	public int BetAmount;
}
