/// <summary>
/// One human's identity; the color is stored as an index into HumanFactsManager.FavouriteColors.
/// </summary>
public class HumanFactSet
{
	public string FirstName;

	public string LastName;

	public string Occupation;

	public bool GenderIsFemale;

	public int Age;

	public int FavouriteColorIndex;

	public string GetFullName()
	{
		return FirstName + " " + LastName;
	}

	/// <summary>
	/// Every field is a string or a value type, so reassigning fields on either object leaves the
	/// other unchanged.
	/// </summary>
	public HumanFactSet Copy()
	{
		return new HumanFactSet
		{
			FirstName = FirstName,
			LastName = LastName,
			Occupation = Occupation,
			GenderIsFemale = GenderIsFemale,
			Age = Age,
			FavouriteColorIndex = FavouriteColorIndex
		};
	}
}
