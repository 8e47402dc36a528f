/*
 * Pairs a user name with the amount that user bet.
 */
using UnityEngine;

public class TwitchBet
{
	public string UserName;
	public int BetAmount;
}
