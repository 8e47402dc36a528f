/*
 * Pause menu. Show activates it, asks the feedback overlay to show if the first level is beaten,
 * and pauses time. Hide undoes this, hiding the feedback overlay only while the title screen is
 * inactive, then unpauses and refreshes the cursor. The buttons quit the application, load the
 * Gameplay scene, open settings, or resume by calling Hide.
 */
using UnityEngine;

public class EscMenu : MonoBehaviour {

    public void Show() {
        gameObject.SetActive(true);
        Singleton<GameUIRoot>.Instance.FeedbackOverlay.ShowIfFirstLevelbeaten();
        Singleton<TimeManager>.Instance.OnGamePaused();
    }

    public void Hide() {
        gameObject.SetActive(false);
        if (Singleton<GameUIRoot>.Instance.TitleScreenUI.gameObject.activeSelf == false) {
            Singleton<GameUIRoot>.Instance.FeedbackOverlay.Hide();
        }
        Singleton<TimeManager>.Instance.OnGameUnPaused();
        Singleton<GameUIRoot>.Instance.RefreshCursorEnabled();
    }

    public void OnExitGameClicked() {
        // The ExitGame event and the analytics call both run before Application.Quit.
        Singleton<GlobalEventManager>.Instance.Dispatch("ExitGame");
        Singleton<AnalyticsManager>.Instance.OnExitGame();
        Application.Quit();
    }

    public void OnMainMenuClicked() {
        Application.LoadLevel("Gameplay");
    }

    public void OnSettingsClicked() {
        Singleton<GameUIRoot>.Instance.SettingsMenu.Show();
    }

    public void OnReturnToGameClicked() {
        Hide();
    }
}
