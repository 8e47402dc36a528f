/*
 * Plays the first ghost victory scene: it stops any current speech, starts the victory lines with
 * subtitles, and on the one-shot speech-finished event switches the animator to ShowUI, reveals
 * Continue and refreshes the cursor state.
 */
using UnityEngine;

public class GhostWin1Cutscene : MonoBehaviour 
{
  public float DelayBeforeSpeech;

  public void StartCutscene()
  {
    gameObject.SetActive(true);
    Singleton<SpeechAudioManager>.Instance.StopCurrentSequence();
    Singleton<SpeechAudioManager>.Instance.PlaySequence("GhostVictory1", isGlobalUnpausable: true, delayTime: DelayBeforeSpeech);
    GetComponent<Animator>().Play("Cutscene");
    Singleton<GameUIRoot>.Instance.GhostWinUI.ShowSubtitles();

    Singleton<GlobalEventManager>.Instance.AddEventListenerOnce("SpeechSequenceFinished", onSpeechSequenceFinished);
  }

  private void onSpeechSequenceFinished()
  {
    GetComponent<Animator>().Play("ShowUI");
    Singleton<GameUIRoot>.Instance.GhostWinUI.ShowContinue();
    Singleton<GameUIRoot>.Instance.RefreshCursorEnabled();
  }
 }
