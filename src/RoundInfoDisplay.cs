/*
 * Shows the round number, which is levels won plus one. In endless and Twitch modes it also shows
 * the current tier's name and colour. Both update on restart and when the arena lift arrives.
 */
using UnityEngine;
using UnityEngine.UI;

public class RoundInfoDisplay : MonoBehaviour
{
    public Text RoundNumberLabel;
    public Text DifficultyLabel;

    private Vector2 _endlessTextPosition;

    void Start()
    {
        Singleton<GlobalEventManager>.Instance.AddEventListener("GameRestarted", refreshlabel);
        Singleton<GlobalEventManager>.Instance.AddEventListener("ArenaLiftArrived", refreshlabel);
        // Both labels stay empty until the first event.
        RoundNumberLabel.text = string.Empty;
        DifficultyLabel.text = string.Empty;
        // The designed label position is kept for endless modes. Other modes move the round label
        // to zero, where it stands without the tier label.
        _endlessTextPosition = RoundNumberLabel.rectTransform.anchoredPosition;
    }

    void OnDestroy()
    {
        Singleton<GlobalEventManager>.Instance.RemoveEventListener("GameRestarted", refreshlabel);
        Singleton<GlobalEventManager>.Instance.RemoveEventListener("ArenaLiftArrived", refreshlabel);
    }

    private void refreshlabel()
    {
        // With 0 levels won, the label shows 1.
        RoundNumberLabel.text = (Singleton<LevelManager>.Instance.GetNumberOfLevelsWon() + 1).ToString();
        if (Singleton<GameFlowManager>.Instance.GetCurrentGameMode() == GameMode.Endless || Singleton<GameFlowManager>.Instance.GetCurrentGameMode() == GameMode.Twitch)
        {
            EndlessTierDescription tierDescription = Singleton<EndlessModeManager>.Instance.GetCurrentDifficultyDescription();
            DifficultyLabel.text = tierDescription.TierDescription;
            DifficultyLabel.color = tierDescription.TextColor;
            RoundNumberLabel.rectTransform.anchoredPosition = _endlessTextPosition;
        }
        else
        {
            DifficultyLabel.text = string.Empty;
            RoundNumberLabel.rectTransform.anchoredPosition = Vector2.zero;
        }
    }

}
