using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Generates human details from spreadsheet name pools. Initialize must run before
/// GetRandomFactSet.
/// </summary>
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
	/// An out-of-range index logs an error and falls back to entry 0. FavouriteColors must
	/// therefore have at least one element.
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
		// The int overload of Random.Range excludes the max, so this yields 0 or 1 and gives a
		// 50/50 gender split.
		humanFactSet.GenderIsFemale = UnityEngine.Random.Range(0, 2) == 0;
		List<string> list = (humanFactSet.GenderIsFemale ? _humanFactsCollection.FirstNamesF : _humanFactsCollection.FirstNamesM);
		// Each pool must be non-empty. With Count 0, Range returns 0 and the indexer throws.
		humanFactSet.FirstName = list[UnityEngine.Random.Range(0, list.Count)];
		humanFactSet.LastName = _humanFactsCollection.LastNames[UnityEngine.Random.Range(0, _humanFactsCollection.LastNames.Count)];
		humanFactSet.Age = (int)AgeRange.GetRandomValue();
		humanFactSet.FavouriteColorIndex = UnityEngine.Random.Range(0, FavouriteColors.Length);
		humanFactSet.Occupation = _humanFactsCollection.Occupations[UnityEngine.Random.Range(0, _humanFactsCollection.Occupations.Count)];
		return humanFactSet;
	}

	/// <summary>
	/// Row 0 is a header and is skipped. Columns are male first name, female first name, last name
	/// and occupation. Each non-empty cell is title-cased, for example "mARY" becomes "Mary".
	/// </summary>
	public HumanFactsCollection ParseSpreadSheet()
	{
		HumanFactsCollection humanFactsCollection = new HumanFactsCollection();
		humanFactsCollection.FirstNamesM = new List<string>();
		humanFactsCollection.FirstNamesF = new List<string>();
		humanFactsCollection.LastNames = new List<string>();
		humanFactsCollection.Occupations = new List<string>();
		string text = (Resources.Load(SpreadsheetPathUnderAssets) as TextAsset).text;
		// Splitting on both CR and LF makes a CRLF file yield empty lines between rows, and the
		// blank-line check skips them.
		string[] array = text.Split(Environment.NewLine.ToCharArray());
		for (int i = 1; i < array.Length; i++)
		{
			if (array[i].Trim().Length == 0)
			{
				continue;
			}
			// Every non-blank row needs at least four tab-separated columns, or array2[3] throws.
			string[] array2 = array[i].Split("\t".ToCharArray());
			string text2 = array2[0].Trim();
			if (!string.IsNullOrEmpty(text2))
			{
				text2 = text2.Substring(0, 1).ToUpper() + text2.Substring(1).ToLower();
				humanFactsCollection.FirstNamesM.Add(text2);
			}
			string text3 = array2[1].Trim();
			if (!string.IsNullOrEmpty(text3))
			{
				text3 = text3.Substring(0, 1).ToUpper() + text3.Substring(1).ToLower();
				humanFactsCollection.FirstNamesF.Add(text3);
			}
			string text4 = array2[2].Trim();
			if (!string.IsNullOrEmpty(text4))
			{
				text4 = text4.Substring(0, 1).ToUpper() + text4.Substring(1).ToLower();
				humanFactsCollection.LastNames.Add(text4);
			}
			string text5 = array2[3].Trim();
			if (!string.IsNullOrEmpty(text5))
			{
				text5 = text5.Substring(0, 1).ToUpper() + text5.Substring(1).ToLower();
				humanFactsCollection.Occupations.Add(text5);
			}
		}
		return humanFactsCollection;
	}
}
