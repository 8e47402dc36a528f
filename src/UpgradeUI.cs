using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The upgrade screen: lists the skill points left and the next level of every upgrade type that
/// has one; a button per type buys that level (OnUpgradeButtonClicked), the close button closes
/// the screen.
/// </summary>
public class UpgradeUI : MonoBehaviour
{
	public Text SkillPointsLabel;

	public Text UpgradeListLabel;

	public void Show()
	{
		gameObject.SetActive(true);
		refreshDisplay();
		Singleton<GameUIRoot>.Instance.RefreshCursorEnabled();
	}

	/// <summary>
	/// Dispatches UpgradeUIClosed only when the screen was open. Leaves the cursor to the caller.
	/// </summary>
	public void Hide()
	{
		if (!gameObject.activeSelf)
		{
			return;
		}
		gameObject.SetActive(false);
		Singleton<GlobalEventManager>.Instance.Dispatch("UpgradeUIClosed");
	}

	/// <summary>
	/// Buys the next level of the type if a skill point is left and the type has one; otherwise
	/// nothing changes.
	/// </summary>
	public void OnUpgradeButtonClicked(UpgradeType upgradeType)
	{
		if (Singleton<UpgradeManager>.Instance.BuyUpgrade(upgradeType))
		{
			Singleton<AudioManager>.Instance.PlayClipGlobal(Singleton<AudioLibrary>.Instance.UpgradeButtonClicked, 0f);
		}
		refreshDisplay();
	}

	public void OnCloseButtonClicked()
	{
		Hide();
		Singleton<GameUIRoot>.Instance.RefreshCursorEnabled();
	}

	private void refreshDisplay()
	{
		SkillPointsLabel.text = "Skill points: " + Singleton<UpgradeManager>.Instance.GetAvailableSkillPoints();
		List<UpgradeDescription> nextUpgrades = Singleton<UpgradeManager>.Instance.GetNextUpgrades();
		string upgradeListText = "";
		for (int i = 0; i < nextUpgrades.Count; i++)
		{
			upgradeListText += nextUpgrades[i].UpgradeType + ": " + nextUpgrades[i].UpgradeName + " (level " + nextUpgrades[i].Level + ")\n";
		}
		UpgradeListLabel.text = upgradeListText;
	}
}
