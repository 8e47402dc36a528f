/*
 * Shows an update notice only when the remote version is newer than the local one.
 * ShowIfNewerVersion subscribes to the remote-version event and then starts the load. The handler
 * fills both version labels and picks the major or minor message, turning each "|||" into a line
 * break.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class NewVersionPanel : MonoBehaviour
{
    public Text LocalVersionLabel;
    public Text RemoteVersionLabel;
    public Text NewVersionBody;
    public string MajorVersionText;
    public string MinorVersionText;

    public void Hide()
    {
        gameObject.SetActive(false);
    }

    public void ShowIfNewerVersion()
    {
        // The handler is subscribed before the load is requested, so a dispatch raised during
        // LoadRemoteVersion still reaches it.
        Singleton<GlobalEventManager>.Instance.AddEventListenerOnce("RemoteVersionLoaded", onRemoteVersionLoaded);

        Singleton<VersionNumberManager>.Instance.LoadRemoteVersion();
    }

    private void onRemoteVersionLoaded()
    {
        if (Singleton<VersionNumberManager>.Instance.HasNewerMajorVersion() || Singleton<VersionNumberManager>.Instance.HasNewerMinorVersion())
        {
            gameObject.SetActive(true);
            LocalVersionLabel.text = Singleton<VersionNumberManager>.Instance.GetVersionString();
            RemoteVersionLabel.text = Singleton<VersionNumberManager>.Instance.GetRemoteVersion();

            // When both checks hold, the major text wins; a text like "A|||B" shows as two lines.
            if (Singleton<VersionNumberManager>.Instance.HasNewerMajorVersion())
            {
                NewVersionBody.text = MajorVersionText.Replace("|||", Environment.NewLine);
            }
            else
            {
                NewVersionBody.text = MinorVersionText.Replace("|||", Environment.NewLine);
            }
        }
    }

    public void OnDownloadButtonClicked()
    {
        Application.OpenURL("https://studio.example/download");
    }

    public void OnBlogVersionClicked()
    {
        Application.OpenURL("http://game.example/blog/");
    }
}
