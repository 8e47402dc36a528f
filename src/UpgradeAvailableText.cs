/*
 * Shows the unspent skill-point count, hiding it during combat or at zero. The count refreshes
 * when points change or the lift arrives, and the text hides when the lift starts.
 */
using UnityEngine;
using UnityEngine.UI;

public class UpgradeAvailableText : MonoBehaviour
{
    public Text Label;

    private void Start()
    {
        Singleton<GlobalEventManager>.Instance.AddEventListener("AvailableSkillPointsChanged", RefreshDisplay);
        Singleton<GlobalEventManager>.Instance.AddEventListener("ArenaLiftStartedUp", Hide);
        Singleton<GlobalEventManager>.Instance.AddEventListener("ArenaLiftArrived", RefreshDisplay);
        RefreshDisplay();
    }

    /// <summary>
    /// Removes the same three handlers added in Start, so the manager keeps no callbacks to a
    /// destroyed object.
    /// </summary>
    private void OnDestroy()
    {
        Singleton<GlobalEventManager>.Instance.RemoveEventListener("AvailableSkillPointsChanged", RefreshDisplay);
        Singleton<GlobalEventManager>.Instance.RemoveEventListener("ArenaLiftStartedUp", Hide);
        Singleton<GlobalEventManager>.Instance.RemoveEventListener("ArenaLiftArrived", RefreshDisplay);
    }

    public void Show()
    {
        gameObject.SetActive(true);
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }

    private void RefreshDisplay()
    {
        int skillPointCount = Singleton<UpgradeManager>.Instance.GetAvailableSkillPoints();
        // For example, 3 points outside combat shows "Upgrades: 3", while 0 points, or any count
        // during combat, hides the text. The listeners stay registered while the text is hidden,
        // so a later event can show it again.
        if(skillPointCount == 0 || Singleton<GameFlowManager>.Instance.IsInCombat())
        {
            Hide();
        }
        else
        {
            Show();
            Label.text = "Upgrades: " + skillPointCount;
        }
    }
}
