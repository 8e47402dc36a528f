/*
 * Name, surname and occupation pools that HumanFactsManager parses and draws from.
 */
using System.Collections.Generic;

public class HumanFactsCollection
{
	public List<string> FirstNamesM;

	public List<string> FirstNamesF;

	public List<string> LastNames;

	public List<string> Occupations;
}
