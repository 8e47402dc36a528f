/*
 * Shows the ghost win overlay in two stages: ShowSubtitles activates it with Continue hidden, and
 * ShowContinue reveals Continue with its Show animation and a sound. The button handlers hide the
 * overlay before resetting the game to the title screen or to a new human, or they launch the
 * feedback form.
 */
using UnityEngine;

public class GhostWinUI : MonoBehaviour 
{
  public GameObject ContinuePanel;
  public GameObject FeedbackPanel;

  public void Hide()
  {
    gameObject.SetActive(false);
    FeedbackPanel.SetActive(false);
  }

  public void ShowSubtitles()
  {
    gameObject.SetActive(true);
    ContinuePanel.SetActive(false);
  }

  public void ShowContinue()
  {
    ContinuePanel.SetActive(true);
    // Time 0 restarts Show from its first frame on every call.
    ContinuePanel.GetComponent<Animator>().Play("Show", 0, 0.0f);
    Singleton<AudioManager>.Instance.PlayClipGlobal(Singleton<AudioLibrary>.Instance.GhostWin1HumansEscapedSound, 0.0f);
    FeedbackPanel.SetActive(false);
  }

  public void OnMainMenuClicked()
  {
    Hide();
    Singleton<GameFlowManager>.Instance.ResetGameToStart();
    Singleton<GameFlowManager>.Instance.ShowTitleScreen();
  }

  public void OnContinueButtonClicked()
  {
    Hide();
    Singleton<CutSceneManager>.Instance.HideCutsceneGameObjects();
    Singleton<GameFlowManager>.Instance.ResetGameAndSpawnHuman();
  }

  public void OnFeedbackButtonClicked()
  {
    FeedbackOverlay.LaunchFeedbackForm();
  }
}
