/*
 * Lets a player who has reached the Alpha Centauri milestone restart story mode from chapter 1 or
 * chapter 2, resetting metagame progress before the game starts.
 */
using UnityEngine;

public class StoryModeChapterSelect : MonoBehaviour
{
    public void OnChapter1Clicked()
    {
        Singleton<MetagameProgressManager>.Instance.ResetToChapter1();
        Singleton<GameFlowManager>.Instance.StartStoryModeGame(true);
    }

    public void OnChapter2Clicked()
    {
        Singleton<MetagameProgressManager>.Instance.ResetToChapter2();
        Singleton<GameFlowManager>.Instance.StartStoryModeGame(true);
        // This runs after the story game has started, and only the chapter 2 path clears the
        // humans in storage.
        Singleton<GameDataManager>.Instance.ResetHumansInStorage();
    }

    public bool ShouldDisplay()
    {
        return Singleton<MetagameProgressManager>.Instance.HighestProgressReached(MetagameProgress.P5_DestroyedAlphaCentauri);
    }

    public void Show()
    {
        gameObject.SetActive(true);
    }

    public void OnExitClicked()
    {
        gameObject.SetActive(false);
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }
}
