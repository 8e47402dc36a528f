/*
 * A modal tutorial box: Show pauses game time and refreshes the cursor, and the OK button hides
 * it, refreshes the cursor and unpauses.
 */
using UnityEngine;

public class TutorialOverlay : MonoBehaviour
{
    public void OnOKClicked()
    {
        gameObject.SetActive(false);
        Singleton<GameUIRoot>.Instance.RefreshCursorEnabled();
        Singleton<TimeManager>.Instance.OnGameUnPaused();
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }

    public void Show()
    {
        gameObject.SetActive(true);
        Singleton<TimeManager>.Instance.OnGamePaused();
        Singleton<GameUIRoot>.Instance.RefreshCursorEnabled();
    }
}
