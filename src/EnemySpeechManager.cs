/*
 * Tracks how many enemy speeches are playing and when the latest one began. IsGoodTimeToSpeak is
 * true only when that count is zero and SpeechAudioManager reports no speaker.
 */
using UnityEngine;

public class EnemySpeechManager : Singleton<EnemySpeechManager> {

	private int _speakerCount;
	private float _lastSpeechTime;

	public void OnSpeechStarted() {
		_speakerCount++;
		_lastSpeechTime = Time.time;
	}

	public void OnSpeechEnded() {
		_speakerCount--;
	}

	public bool IsGoodTimeToSpeak() {
		return _speakerCount == 0 && !Singleton<SpeechAudioManager>.Instance.IsAnyoneSpeaking();
	}

	public float GetTimeSinceLastSpeech() {
		return Time.time - _lastSpeechTime;
	}
}
