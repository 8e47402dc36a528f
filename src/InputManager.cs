/*
 * Tracks whether the mouse cursor is free, and sets Unity's cursor lock state and visibility to
 * match.
 */
using UnityEngine;

public class InputManager : Singleton<InputManager>
{
	private bool _cursorEnabled;

	public bool IsCursorEnabled()
	{
		return _cursorEnabled;
	}

	public void SetCursorEnabled(bool value)
	{
		_cursorEnabled = value;
		if (_cursorEnabled)
		{
			Cursor.lockState = CursorLockMode.None;
			Cursor.visible = true;
			return;
		}
		Cursor.lockState = CursorLockMode.Locked;
		Cursor.visible = false;
		// Only locking the cursor dispatches CursorDisabled; enabling it returns early without an
		// event.
		Singleton<GlobalEventManager>.Instance.Dispatch("CursorDisabled");
	}
}
