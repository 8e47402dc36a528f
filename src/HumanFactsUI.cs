/*
 * Shows the current human's name, occupation, age and favourite color, refreshing whenever
 * GameRestarted, HumanFactsGenerated or ArenaLiftArrived is dispatched.
 */
using UnityEngine;
using UnityEngine.UI;

public class HumanFactsUI : MonoBehaviour
{
	public Text NextHumanLabel;

	public Text NameLabel;

	public Text OccupationLabel;

	public Text AgeLabel;

	public Text FavColorLabel;

	public void Start()
	{
		Singleton<GlobalEventManager>.Instance.AddEventListener("GameRestarted", refreshDisplay);
		Singleton<GlobalEventManager>.Instance.AddEventListener("HumanFactsGenerated", refreshDisplay);
		Singleton<GlobalEventManager>.Instance.AddEventListener("ArenaLiftArrived", refreshDisplay);
	}

	private void OnDestroy()
	{
		// Removes the same three listeners added in Start, so the labels stop being updated once
		// this component is destroyed.
		Singleton<GlobalEventManager>.Instance.RemoveEventListener("GameRestarted", refreshDisplay);
		Singleton<GlobalEventManager>.Instance.RemoveEventListener("HumanFactsGenerated", refreshDisplay);
		Singleton<GlobalEventManager>.Instance.RemoveEventListener("ArenaLiftArrived", refreshDisplay);
	}

	private void refreshDisplay()
	{
		// Until a level has been won the header reads "Next Human:", and afterwards "Current
		// Human:".
		NextHumanLabel.text = ((!Singleton<LevelManager>.Instance.HasPassedFirstLevel()) ? "Next Human:" : "Current Human:");
		HumanFactSet currentHumanFacts = Singleton<HumanFactsManager>.Instance.GetCurrentHumanFacts();
		// If no facts are stored yet, the labels keep their previous text.
		if (currentHumanFacts != null)
		{
			NameLabel.text = currentHumanFacts.GetFullName();
			OccupationLabel.text = currentHumanFacts.Occupation;
			AgeLabel.text = currentHumanFacts.Age.ToString();
			HumanFavouriteColor favColor = Singleton<HumanFactsManager>.Instance.GetFavColor(currentHumanFacts.FavouriteColorIndex);
			FavColorLabel.text = favColor.ColorName;
			FavColorLabel.color = favColor.ColorValue;
		}
	}
}
