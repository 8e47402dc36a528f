/*
 * Button handlers for a debug menu that act on enemies, skill points and saved progress, or raise
 * an exception; most of them close the menu afterwards through Hide.
 */
using UnityEngine;
using System.Collections.Generic;

public class DebugMenu : MonoBehaviour
{
  /// <summary>
  /// The menu is deactivated first, so RefreshCursorEnabled recomputes the cursor state with the
  /// menu already gone.
  /// </summary>
  private void Hide()
  {
    gameObject.SetActive(false);
    Singleton<GameUIRoot>.Instance.RefreshCursorEnabled();
  }

  public void OnKillAllEnemiesClicked()
  {
    List<Character> enemyCharacters = Singleton<CharacterTracker>.Instance.GetEnemyCharacters();
    for (int i = 0; i < enemyCharacters.Count; ++i)
    {
      if (enemyCharacters[i].IsAlive())
      {
        enemyCharacters[i].Kill(null);
      }
    }
    Hide();
  }

  public void OnDisableAllEnemiesClicked()
  {
    List<Character> enemyCharacters = Singleton<CharacterTracker>.Instance.GetEnemyCharacters();
    for (int i = 0; i < enemyCharacters.Count; ++i)
    {
      // Only living enemies have their AIController disabled; they are not killed.
      if (enemyCharacters[i].IsAlive())
      {
        AIController aiController = enemyCharacters[i].GetComponent<AIController>();
        if (aiController != null)
        {
          aiController.enabled = false;
        }
      }
    }
    Hide();
  }

  /// <summary>
  /// Leaves the menu open, so the button can be pressed repeatedly.
  /// </summary>
  public void OnIncreaseSkillPointsClicked()
  {
    Singleton<UpgradeManager>.Instance.IncreaseSkillPoints();
  }

  public void OnResetDataClicked()
  {
    Singleton<GameFlowManager>.Instance.ResetMetagameProgress();
    Hide();
  }

  public void OnThrowErrorClicked()
  {
    gameObject.SetActive(false);

    // Reading Length on a null string raises a NullReferenceException, so the log call is never
    // reached.
    string errorString = null;
    int errorInt = errorString.Length;
    Debug.Log(errorInt);
  }
}
