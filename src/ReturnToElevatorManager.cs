using UnityEngine;

/// <summary>
/// After a won round outside chat mode, reminds the player to walk back to the lift: the reminder sequence plays
/// FirstReminderDelay after the win and then every ReminderInterval (game time), skipping a turn while someone is
/// speaking, until StopReturnSpeech (the player entered the lift, the next level was set up or the game was reset).
/// </summary>
public class ReturnToElevatorManager : Singleton<ReturnToElevatorManager>
{
	private const string ReminderSequenceName = "ReturnToElevator";

	public float FirstReminderDelay = 20f;
	public float ReminderInterval = 20f;

	private bool _isTimerRunning;
	private float _nextReminderTime;

	public void StartReturnSpeechTimer()
	{
		_isTimerRunning = true;
		_nextReminderTime = Time.time + FirstReminderDelay;
	}

	public void StopReturnSpeech()
	{
		_isTimerRunning = false;
	}

	private void Update()
	{
		if (!_isTimerRunning || Time.time < _nextReminderTime)
		{
			return;
		}
		_nextReminderTime = Time.time + ReminderInterval;
		if (!Singleton<SpeechAudioManager>.Instance.IsAnyoneSpeaking())
		{
			Singleton<SpeechAudioManager>.Instance.PlaySequence(ReminderSequenceName, false, 0f);
		}
	}
}
