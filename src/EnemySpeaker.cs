/*
 * Runs idle and on-request speech for a single enemy, using EnemySpeechManager to avoid
 * overlapping other speakers. Update waits until _nextTimeToSpeakIdle, then either speaks or
 * schedules a new random wait. PlaySpeech sets _isSpeaking, plays through SpeechAudioManager and
 * registers onSpeechDone. That callback clears the flag, schedules the next idle line and calls
 * OnSpeechEnded, balancing OnSpeechStarted.
 */
using UnityEngine;

public class EnemySpeaker : MonoBehaviour
{

	public string IdleSpeechName;
	public MinMaxRange WaitBetweenIdleSpeak;
	public float MaxDistanceMultiplier = 1f;
	public bool WaitForOtherSpeakersToFinish= true;
	/// <summary>
	/// The default -1 turns the global-gap check off, because isGoodTimeToSpeak applies it only
	/// when the value is above zero.
	/// </summary>
	public float MinTimeSinceLastGlobalSpeech = -1f;

	private float _nextTimeToSpeakIdle;
	private bool _isSpeaking;

	// Use this for initialization
	void Start ()
	{
		_nextTimeToSpeakIdle = Time.time + WaitBetweenIdleSpeak.GetRandomValue();
	}
	
	// Update is called once per frame
	void Update ()
	{
		if (_isSpeaking) {
		} else if (Time.time > _nextTimeToSpeakIdle) {
			if (isGoodTimeToSpeak()) {
				PlaySpeech(IdleSpeechName);
			} else {
				// A blocked idle line waits a whole new random interval instead of retrying on the
				// next frame.
				_nextTimeToSpeakIdle = Time.time + WaitBetweenIdleSpeak.GetRandomValue();
			}
		}
	}

	public void PlaySpeechIfGoodTime(string speechName) {
		if (!_isSpeaking && isGoodTimeToSpeak()) {
			PlaySpeech(speechName);
		}
	}

	private bool isGoodTimeToSpeak() {
		if (MinTimeSinceLastGlobalSpeech > 0f &&
		    Singleton<EnemySpeechManager>.Instance.GetTimeSinceLastSpeech() < MinTimeSinceLastGlobalSpeech) {
			return false;
		}
		return !WaitForOtherSpeakersToFinish || Singleton<EnemySpeechManager>.Instance.IsGoodTimeToSpeak();
	}

	public void PlaySpeech(string speechName) {
		if (_isSpeaking) {
			return;
		}
		_isSpeaking = true;
		WorldAudioSource audioSource = Singleton<SpeechAudioManager>.Instance.PlayClipAtTransform (speechName, transform, 0f, MaxDistanceMultiplier);
		// Only this callback clears _isSpeaking. If the clip never reports done, this speaker
		// stays silent and the manager's count stays raised.
		audioSource.SetDoneCallback(onSpeechDone);
		Singleton<EnemySpeechManager>.Instance.OnSpeechStarted();
	}

	private void onSpeechDone() {
		_isSpeaking = false;
		_nextTimeToSpeakIdle = Time.time + WaitBetweenIdleSpeak.GetRandomValue();
		Singleton<EnemySpeechManager>.Instance.OnSpeechEnded();
	}
}
