/*
 * Forwards two calls: one explodes the Centauri station, the other shows the chapter-two end panel
 * and refreshes the cursor.
 */
using UnityEngine;
using UnityEngine.UI;

public class HideoutAnimationTrigger : MonoBehaviour {


    public void ExplodeStation () {
        Singleton<CentauriStationCinematicManager>.Instance.ExplodeStation();
    }

    public void ShowReturnToMainMenuUI () {
        Singleton<GameUIRoot>.Instance.EndChapter2Panel.Show();
        Singleton<GameUIRoot>.Instance.RefreshCursorEnabled();
    }

}
