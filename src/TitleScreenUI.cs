/*
 * Drives the title menu: Show resets the sub-panels, the version text and the update notice. The
 * button handlers route to chapter select, game starts, settings, credits, Twitch setup or
 * quitting.
 */
using UnityEngine;
using UnityEngine.UI;

public class TitleScreenUI : MonoBehaviour
{
    public CreditsUI CreditsUI;
    public TwitchSetupScreen TwitchSetupUI;
    public Text VersionLabel;
    public NewVersionPanel NewVersionPanel;
    public StoryModeChapterSelect ChapterSelectUI;

    public void PlayExplosionAudio()
    {
        Singleton<AudioManager>.Instance.PlayClipGlobal(Singleton<AudioLibrary>.Instance.MortarExplosion[0], 0f);
    }

    public void PlayCloneDroneAudio()
    {
        Singleton<AudioManager>.Instance.PlayClipGlobal(Singleton<AudioLibrary>.Instance.CloneDroneIntro, 0f);
    }

    public void Show()
    {
        gameObject.SetActive(true);
        CreditsUI.Hide();
        TwitchSetupUI.Hide();
        VersionLabel.text = "Version: " + Singleton<VersionNumberManager>.Instance.GetVersionString();
        // The panel is hidden first so it stays closed unless the remote check below finds a newer
        // version and reactivates it.
        NewVersionPanel.Hide();
        NewVersionPanel.ShowIfNewerVersion();
        ChapterSelectUI.Hide();
        Singleton<AudioManager>.Instance.PlayClipGlobal(Singleton<AudioLibrary>.Instance.CloneDroneRiser, 0f);
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }

    public void OnPlayStoryButtonClicked()
    {
        // Once the milestone checked by ShouldDisplay is reached, the chapter picker opens
        // instead; otherwise story mode starts directly with false, whereas the picker's handlers
        // pass true.
        if(ChapterSelectUI.ShouldDisplay())
        {
            ChapterSelectUI.Show();
        }
        else
        {
            Singleton<GameFlowManager>.Instance.StartStoryModeGame(false);
        }
    }

    public void OnPlayEndlessButtonClicked()
    {
        Singleton<GameFlowManager>.Instance.StartEndlessModeGame();
    }

    public void OnOptionsButtonClicked()
    {
        Singleton<GameUIRoot>.Instance.SettingsMenu.Show();
    }

    public void OnExitButtonClicked()
    {
        // The ExitGame event and the analytics call run before Application.Quit, so listeners get
        // a chance to act first.
        Singleton<GlobalEventManager>.Instance.Dispatch("ExitGame");
        Singleton<AnalyticsManager>.Instance.OnExitGame();
        Application.Quit();
    }

    public void OnCreditsButtonClicked()
    {
        CreditsUI.Show();
    }

    public void OnTwitchButtonClicked()
    {
        TwitchSetupUI.Show();
    }
}
