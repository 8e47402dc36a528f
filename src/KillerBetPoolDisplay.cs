/*
 * Configures the bet pool display for the killer bet: names its refresh and clear events and reads
 * alternatives from the killer amounts.
 */
using System.Collections.Generic;

public class KillerBetPoolDisplay : TwitchBetPoolDisplay
{
	protected override string getEventToRefreshDisplaysFor()
	{
		return GlobalEvents.TwitchKillerBetAmountChanged;
	}

	protected override string getEventToClearDisplaysFor()
	{
		return GlobalEvents.TwitchKillerBetSettled;
	}

	protected override List<TwitchBetAlternative> getBetAlternatives()
	{
		return Singleton<TwitchBettingManager>.Instance.GetKillerBetAmounts();
	}
}
