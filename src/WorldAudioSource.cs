using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;

/// <summary>
/// One pooled sound. A manager takes it from its pool active; it deactivates itself when its sound ends or
/// StopPlaying is called, which returns it to the pool, so callers treat an inactive object as finished. The start
/// waits the delay in game time; the length runs in real time, as sound does. The engine stand-in plays no sound, so
/// the console line given to Play is printed when the sound starts.
/// </summary>
public class WorldAudioSource : MonoBehaviour
{
	private AudioSource _audioSource;
	private string _consoleLine;
	private float _volumeScale;
	private float _length;
	private float _startTime;
	private float _endTime;
	private bool _hasStarted;
	private Action _doneCallback;

	/// <summary>
	/// The first inactive source of the pool, or a new one under the parent; returned active.
	/// </summary>
	public static WorldAudioSource TakeFromPool(List<WorldAudioSource> pool, Transform parent)
	{
		pool.RemoveAll(source => source == null);
		WorldAudioSource found = pool.Find(source => !source.gameObject.activeSelf);
		if (found == null)
		{
			GameObject sourceObject = new GameObject("WorldAudioSource");
			sourceObject.transform.SetParent(parent, false);
			sourceObject.AddComponent<AudioSource>();
			found = sourceObject.AddComponent<WorldAudioSource>();
			pool.Add(found);
		}
		found.gameObject.SetActive(true);
		return found;
	}

	/// <summary>
	/// A changed volume setting reaches the pool's sources still playing.
	/// </summary>
	public static void ApplyVolumeSettingToPool(List<WorldAudioSource> pool, float volumeSetting)
	{
		foreach (WorldAudioSource source in pool)
		{
			if (source != null && source.gameObject.activeSelf)
			{
				source.ApplyVolumeSetting(volumeSetting);
			}
		}
	}

	/// <summary>
	/// A null console line prints nothing. A looping sound plays until StopPlaying.
	/// </summary>
	public void Play(string consoleLine, AudioClip clip, AudioMixerGroup mixerGroup, float volumeScale, float volumeSetting, float length, bool loop, float delay)
	{
		_audioSource = GetComponent<AudioSource>();
		_audioSource.clip = clip;
		_audioSource.outputAudioMixerGroup = mixerGroup;
		_audioSource.loop = loop;
		_volumeScale = volumeScale;
		ApplyVolumeSetting(volumeSetting);
		_consoleLine = consoleLine;
		_length = length;
		_startTime = Time.time + delay;
		_hasStarted = false;
		_doneCallback = null;
		if (delay <= 0f)
		{
			startPlaying();
		}
	}

	public void ApplyVolumeSetting(float volumeSetting)
	{
		_audioSource.volume = _volumeScale * volumeSetting;
	}

	/// <summary>
	/// Called once, when the sound ends or is stopped early.
	/// </summary>
	public void SetDoneCallback(Action callback)
	{
		_doneCallback = callback;
	}

	public void StopPlaying()
	{
		_audioSource.Stop();
		gameObject.SetActive(false);
		Action callback = _doneCallback;
		_doneCallback = null;
		if (callback != null)
		{
			callback();
		}
	}

	private void startPlaying()
	{
		_hasStarted = true;
		_endTime = Time.unscaledTime + _length;
		_audioSource.Play();
		if (_consoleLine != null)
		{
			Console.WriteLine(_consoleLine);
		}
	}

	private void Update()
	{
		if (!_hasStarted)
		{
			if (Time.time < _startTime)
			{
				return;
			}
			startPlaying();
		}
		if (!_audioSource.loop && Time.unscaledTime >= _endTime)
		{
			StopPlaying();
		}
	}
}
