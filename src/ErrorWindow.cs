/*
 * Error screen that shows a message with a context line built from whichever managers exist, and
 * quits the application on exit.
 */
using UnityEngine;
using UnityEngine.UI;

public class ErrorWindow : MonoBehaviour
{
    public Text stackTraceLabel;
    public Text contextInfoLabel;

    public void Hide()
    {
        gameObject.SetActive(false);
    }

    public void Show(string errorMessage)
    {
        gameObject.SetActive(true);
        stackTraceLabel.text = errorMessage;
        contextInfoLabel.text = string.Empty;
        // Each manager is null-checked so the window still works if the error happens before it
        // exists; the parts read version, level ID, lift target, separated by " | ".
        if (Singleton<VersionNumberManager>.Instance != null)
        {
            contextInfoLabel.text = contextInfoLabel.text + Singleton<VersionNumberManager>.Instance.GetVersionString() + " | ";
        }
        if (Singleton<LevelManager>.Instance != null)
        {
            contextInfoLabel.text = contextInfoLabel.text + Singleton<LevelManager>.Instance.GetLastSpawnedLevelID() + " | ";
        }
        if (Singleton<ArenaLiftManager>.Instance != null)
        {
            contextInfoLabel.text += Singleton<ArenaLiftManager>.Instance.GetLiftTarget();
        }
    }

    public void OnExitClicked()
    {
        Application.Quit();
    }
}
