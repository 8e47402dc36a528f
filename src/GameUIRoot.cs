/*
 * Holds the canvas's panel references and two pieces of shared UI state. The cursor is recomputed
 * by RefreshCursorEnabled from which cursor-needing screens are open, while the Esc key toggles
 * the pause menu unless opening has been blocked. Start is a coroutine so it can wait a frame
 * before broadcasting OnPostStart.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The UI canvas: holds every panel, keeps the cursor shown while a screen that needs it is open,
/// and opens or closes the pause menu on Esc.
/// </summary>
public class GameUIRoot : Singleton<GameUIRoot>
{
	public SaveDataResetDialog SaveDataResetDialog;
	public EnergyUI EnergyUI;
	public CloneUI CloneUI;
	public TitleScreenUI TitleScreenUI;
	public FeedbackOverlay FeedbackOverlay;
	public WinLoseDialog WinLoseDialog;
	public DifficultyShiftUI DifficultyShiftUI;
	public KillerBetPoolDisplay TwitchKillerBetPoolDisplay;
	public GameOverBetPoolDisplay TwitchGameOverBetPoolDisplay;
	public TutorialOverlay TutorialOverlay;
	public EndlessResultScreen EndlessResultScreen;
	public EscMenu EscMenu;
	public SettingsMenu SettingsMenu;
	public UpgradeUI UpgradeUI;
	public GhostWinUI GhostWinUI;
	public EndChapter2Panel EndChapter2Panel;
	public TwitchBetWinUI TwitchKillerBetWinUI;
	public TwitchBetWinUI TwitchGameOverBetWinUI;
	public TwitchCloneCreatedUI TwitchCloneCreatedUI;
	public TwitchEnemySettingsMenu TwitchEnemySettingsMenu;
	public TwitchEnemyVoteUI TwitchEnemyVoteUI;
	public TwitchModeSidebar TwitchModeSidebar;

	private bool _isEscMenuDisabled;

	/// <summary>
	/// Waits one frame so every Start has run, then sends OnPostStart to the scene's objects and to
	/// this canvas's panels, hidden ones included.
	/// </summary>
	private IEnumerator Start()
	{
		yield return null;

		// FindObjectsOfType skips inactive objects, so the second search (includeInactive true)
		// adds hidden panels; the set keeps an object found by both from getting the message
		// twice.
		HashSet<GameObject> receivers = new HashSet<GameObject>();
		foreach (MonoBehaviour behaviour in Object.FindObjectsOfType<MonoBehaviour>())
		{
			receivers.Add(behaviour.gameObject);
		}
		foreach (MonoBehaviour behaviour in GetComponentsInChildren<MonoBehaviour>(true))
		{
			receivers.Add(behaviour.gameObject);
		}
		foreach (GameObject receiver in receivers)
		{
			// SendMessage reaches every component on the object, so one call per GameObject is
			// enough.
			receiver.SendMessage("OnPostStart");
		}
	}

	private void Update()
	{
		if (!Input.GetKeyDown(KeyCode.Escape))
		{
			return;
		}

		// Closing works even while opening is disabled or the title screen is up.
		if (EscMenu.gameObject.activeSelf)
		{
			EscMenu.Hide();
		}
		else if (!_isEscMenuDisabled && !TitleScreenUI.gameObject.activeSelf)
		{
			EscMenu.Show();
			// Called after Show so the now-active menu counts and the cursor turns on.
			RefreshCursorEnabled();
		}
	}

	/// <summary>
	/// Blocks only opening the menu; Update still closes an open one on Esc.
	/// </summary>
	public void SetEscMenuDisabled(bool disabled)
	{
		_isEscMenuDisabled = disabled;
	}

	public void RefreshCursorEnabled()
	{
		Singleton<InputManager>.Instance.SetCursorEnabled(isScreenNeedingCursorOpen());
	}

	private bool isScreenNeedingCursorOpen()
	{
		// GhostWinUI counts only while its continue panel is shown, and the endless result screen
		// is judged by IsShowing, not by being active.
		return TitleScreenUI.gameObject.activeSelf
			|| EscMenu.gameObject.activeSelf
			|| SettingsMenu.gameObject.activeSelf
			|| SaveDataResetDialog.gameObject.activeSelf
			|| WinLoseDialog.gameObject.activeSelf
			|| TutorialOverlay.gameObject.activeSelf
			|| UpgradeUI.gameObject.activeSelf
			|| EndChapter2Panel.gameObject.activeSelf
			|| TwitchEnemySettingsMenu.gameObject.activeSelf
			|| TwitchEnemyVoteUI.gameObject.activeSelf
			|| EndlessResultScreen.IsShowing()
			|| (GhostWinUI.gameObject.activeSelf && GhostWinUI.ContinuePanel.activeSelf);
	}
}
