using UnityEngine;

/// <summary>
/// The end-of-chapter-2 screen, shown when the hideout animation ends; its button goes back to the
/// title screen, where the chapter select is now offered.
/// </summary>
public class EndChapter2Panel : MonoBehaviour
{
	public void Show()
	{
		gameObject.SetActive(true);
	}

	public void Hide()
	{
		gameObject.SetActive(false);
	}

	public void OnMainMenuClicked()
	{
		Hide();
		Singleton<GameFlowManager>.Instance.ResetGameToStart();
		Singleton<GameFlowManager>.Instance.ShowTitleScreen();
	}
}
