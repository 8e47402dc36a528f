/*
 * Pairs an escaped human's facts with a copy of their upgrade values, keyed by upgrade type.
 */
using System.Collections.Generic;

public class EscapedHumanData
{
	public HumanFactSet HumanFacts;

	public Dictionary<UpgradeType, int> Upgrades;
}
