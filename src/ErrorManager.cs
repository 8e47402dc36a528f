using System;
using UnityEngine;

/// <summary>
/// Catches every unhandled exception the game logs: the game is paused for good (TimeManager asks
/// HasCrashed) and the error window shows the message with its stack trace.
/// </summary>
public class ErrorManager : Singleton<ErrorManager>
{
	public ErrorWindow ErrorWindow;

	private bool _hasCrashed;
	private bool _isLoggingWithoutPausing;

	public override void Awake()
	{
		base.Awake();
		Application.logMessageReceived += onLogMessageReceived;
	}

	private void OnDestroy()
	{
		Application.logMessageReceived -= onLogMessageReceived;
	}

	public bool HasCrashed()
	{
		return _hasCrashed;
	}

	/// <summary>
	/// For exceptions the caller has handled: printed to the log, and the game goes on.
	/// </summary>
	public void LogExceptionWithoutPausingGame(Exception exception, UnityEngine.Object context)
	{
		_isLoggingWithoutPausing = true;
		Debug.LogException(exception);
		_isLoggingWithoutPausing = false;
	}

	private void onLogMessageReceived(string condition, string stackTrace, LogType type)
	{
		if (type != LogType.Exception || _isLoggingWithoutPausing)
		{
			return;
		}

		_hasCrashed = true;
		Singleton<TimeManager>.Instance.OnGamePaused();
		ErrorWindow.Show(condition + Environment.NewLine + stackTrace);
		Singleton<InputManager>.Instance.SetCursorEnabled(true);
	}
}
