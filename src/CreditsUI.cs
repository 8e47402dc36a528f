/*
 * Credits panel that shows and hides its own GameObject and opens external pages in the system
 * browser from its social and website buttons; the exit button just hides the panel.
 */
using UnityEngine;

public class CreditsUI : MonoBehaviour
{
    public void Hide()
    {
        gameObject.SetActive(false);
    }

    public void Show()
    {
        gameObject.SetActive(true);
    }

    public void OnFacebookButtonClicked()
    {
        Application.OpenURL("http://www.facebook.com/examplestudio");
    }

    public void OnTwitterButtonClicked()
    {
        Application.OpenURL("http://www.twitter.com/examplestudio");
    }

    public void OnWebsiteButtonClicked()
    {
        Application.OpenURL("http://www.examplestudio.example");
    }

    public void OnExitButtonClicked()
    {
        Hide();
    }
}
