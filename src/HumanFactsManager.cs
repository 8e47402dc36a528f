/*
 * Generates random human identities from a tab-separated text resource and serves the current
 * identity, which GameDataManager stores. Initialize parses the resource into first-name, surname
 * and occupation lists. GetRandomFactSet combines those lists with AgeRange and the
 * FavouriteColors array, and GenerateNewHumanFacts writes a new draw into GameDataManager.
 * Initialize must run before any random draw, because the parsed collection is null until then.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class HumanFactsManager : Singleton<HumanFactsManager>
{
	public string SpreadsheetPathUnderAssets;

	public MinMaxRange AgeRange;

	public HumanFavouriteColor[] FavouriteColors;

	private HumanFactsCollection _humanFactsCollection;

	public void Initialize()
	{
		_humanFactsCollection = ParseSpreadSheet();
	}

	public HumanFactSet GetCurrentHumanFacts()
	{
		return Singleton<GameDataManager>.Instance.GetHumanFacts();
	}

	public void GenerateNewHumanFacts()
	{
		Singleton<GameDataManager>.Instance.SetHumanFacts(GetRandomFactSet());
	}

	public Color GetCurrentColorValue()
	{
		HumanFavouriteColor favColor = GetFavColor(GetCurrentHumanFacts().FavouriteColorIndex);
		return favColor.ColorValue;
	}

	/// <summary>
	/// An index outside the array, such as 5 on a three-entry array, logs an error and falls back
	/// to entry 0, so FavouriteColors needs at least one entry.
	/// </summary>
	public HumanFavouriteColor GetFavColor(int favouriteColorIndex)
	{
		if (favouriteColorIndex >= 0 && favouriteColorIndex < FavouriteColors.Length)
		{
			return FavouriteColors[favouriteColorIndex];
		}
		Debug.LogError("Unsupported color: " + favouriteColorIndex);
		return FavouriteColors[0];
	}

	public HumanFactSet GetRandomFactSet()
	{
		HumanFactSet humanFactSet = new HumanFactSet();
		// With int arguments, Random.Range excludes its upper bound, so this gives 0 or 1 and
		// picks female half the time; the same bound keeps every list index below its Count.
		humanFactSet.GenderIsFemale = UnityEngine.Random.Range(0, 2) == 0;
		List<string> firstNames = (humanFactSet.GenderIsFemale ? _humanFactsCollection.FirstNamesF : _humanFactsCollection.FirstNamesM);
		humanFactSet.FirstName = firstNames[UnityEngine.Random.Range(0, firstNames.Count)];
		humanFactSet.LastName = _humanFactsCollection.LastNames[UnityEngine.Random.Range(0, _humanFactsCollection.LastNames.Count)];
		// The cast truncates toward zero, so a draw of 34.9 becomes age 34.
		humanFactSet.Age = (int)AgeRange.GetRandomValue();
		humanFactSet.FavouriteColorIndex = UnityEngine.Random.Range(0, FavouriteColors.Length);
		humanFactSet.Occupation = _humanFactsCollection.Occupations[UnityEngine.Random.Range(0, _humanFactsCollection.Occupations.Count)];
		return humanFactSet;
	}

	public HumanFactsCollection ParseSpreadSheet()
	{
		HumanFactsCollection humanFactsCollection = new HumanFactsCollection();
		humanFactsCollection.FirstNamesM = new List<string>();
		humanFactsCollection.FirstNamesF = new List<string>();
		humanFactsCollection.LastNames = new List<string>();
		humanFactsCollection.Occupations = new List<string>();
		string spreadsheetText = (Resources.Load(SpreadsheetPathUnderAssets) as TextAsset).text;
		// Each newline character is a separate separator, so CRLF text yields empty entries
		// between CR and LF that the blank check skips; Trim also strips a leftover CR from the
		// last cell.
		string[] lines = spreadsheetText.Split(Environment.NewLine.ToCharArray());
		// Starts at 1 to skip the header row.
		for (int i = 1; i < lines.Length; i++)
		{
			if (lines[i].Trim().Length == 0)
			{
				continue;
			}
			// Every non-blank row needs at least four tab-separated columns, or cells[3] throws.
			string[] cells = lines[i].Split("\t".ToCharArray());
			string maleFirstName = cells[0].Trim();
			if (!string.IsNullOrEmpty(maleFirstName))
			{
				// Only the first letter is upper-cased, so "mARY" becomes "Mary"; each column is
				// read on its own, so the four lists can end up with different lengths.
				maleFirstName = maleFirstName.Substring(0, 1).ToUpper() + maleFirstName.Substring(1).ToLower();
				humanFactsCollection.FirstNamesM.Add(maleFirstName);
			}
			string femaleFirstName = cells[1].Trim();
			if (!string.IsNullOrEmpty(femaleFirstName))
			{
				femaleFirstName = femaleFirstName.Substring(0, 1).ToUpper() + femaleFirstName.Substring(1).ToLower();
				humanFactsCollection.FirstNamesF.Add(femaleFirstName);
			}
			string lastName = cells[2].Trim();
			if (!string.IsNullOrEmpty(lastName))
			{
				lastName = lastName.Substring(0, 1).ToUpper() + lastName.Substring(1).ToLower();
				humanFactsCollection.LastNames.Add(lastName);
			}
			string occupation = cells[3].Trim();
			if (!string.IsNullOrEmpty(occupation))
			{
				occupation = occupation.Substring(0, 1).ToUpper() + occupation.Substring(1).ToLower();
				humanFactsCollection.Occupations.Add(occupation);
			}
		}
		return humanFactsCollection;
	}
}
