/*
 * Configures the bet pool display for the game-over bet: names the events that refresh, clear and
 * add interest, and reads alternatives from the betting manager's game-over amounts.
 */
using System.Collections.Generic;

public class GameOverBetPoolDisplay : TwitchBetPoolDisplay
{
	protected override string getEventToRefreshDisplaysFor()
	{
		return GlobalEvents.TwitchGameOverBetAmountChanged;
	}

	protected override string getEventToClearDisplaysFor()
	{
		return GlobalEvents.TwitchGameOverBetSettled;
	}

	protected override string getBetPoolInterestAddedEventName()
	{
		return GlobalEvents.TwitchGameOverBetPoolInerestAdded;
	}

	protected override List<TwitchBetAlternative> getBetAlternatives()
	{
		return Singleton<TwitchBettingManager>.Instance.GetGameOverBetAmounts();
	}
}
