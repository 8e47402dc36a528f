/*
 * Feedback prompt shown only after the first level has been beaten: until feedback is marked as
 * sent the full panel shows, afterwards only a small button.
 */
using UnityEngine;

public class FeedbackOverlay : MonoBehaviour
{
    public GameObject SmallFeedbackButton;

    public GameObject FeedbackPanel;

    public void ShowIfFirstLevelbeaten()
    {
        if (Singleton<MetagameProgressManager>.Instance.HasBeatenFirstLevelOnce())
        {
            gameObject.SetActive(true);
            SmallFeedbackButton.gameObject.SetActive(Singleton<SettingsManager>.Instance.HasSentFeedback());
            FeedbackPanel.gameObject.SetActive(!Singleton<SettingsManager>.Instance.HasSentFeedback());
        }
        else
        {
            gameObject.SetActive(false);
        }
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }

    public void OnFeedbackButtonClicked()
    {
        // Launching marks feedback as sent first, so the two visibility lines below switch to the
        // small button.
        LaunchFeedbackForm();
        SmallFeedbackButton.gameObject.SetActive(Singleton<SettingsManager>.Instance.HasSentFeedback());
        FeedbackPanel.gameObject.SetActive(!Singleton<SettingsManager>.Instance.HasSentFeedback());
    }

    /// <summary>
    /// Static so other code can open the form; feedback is recorded as sent as soon as the page
    /// opens.
    /// </summary>
    public static void LaunchFeedbackForm()
    {
        Application.OpenURL("https://goo.gl/forms/FEEDBACK_FORM_ID");
        Singleton<SettingsManager>.Instance.SetHasSentFeedback();
    }
}
