/*
 * Sets Time.timeScale from three inputs: a base scale, a temporary distortion multiplier and a
 * pause flag, recombined by refreshActualTimeScale after every change. The distortion counts down
 * with real time in Update, so it expires on schedule even when game time is slowed or paused.
 */
using UnityEngine;

public class TimeManager : Singleton<TimeManager>
{
	public void SetTimeScaleForSeconds(float timeScale, float waitBeforeRestore)
	{
		_hasDistortedTimeScale = true;
		_distortedTimeScale = timeScale;
		_timeUntilTimescaleRestored = waitBeforeRestore;
		refreshActualTimeScale();
	}

	public bool IsGamePaused()
	{
		return _isGamePaused;
	}

	public void OnGamePaused()
	{
		_isGamePaused = true;
		refreshActualTimeScale();
	}

	public void OnGameUnPaused()
	{
		// Unpausing is refused once the error manager reports a crash, so time stays paused.
		if (Singleton<ErrorManager>.Instance != null && Singleton<ErrorManager>.Instance.HasCrashed())
		{
			return;
		}
		_isGamePaused = false;
		refreshActualTimeScale();
	}

	public void RestoreTimeScale()
	{
		_hasDistortedTimeScale = false;
		refreshActualTimeScale();
	}

	private void Update()
	{
		if (_hasDistortedTimeScale)
		{
			_timeUntilTimescaleRestored -= Time.realtimeSinceStartup - _lastRealTimeSinceStartup;
			if (_timeUntilTimescaleRestored <= 0f)
			{
				_hasDistortedTimeScale = false;
				refreshActualTimeScale();
			}
		}
		_lastRealTimeSinceStartup = Time.realtimeSinceStartup;
	}

	private void refreshActualTimeScale()
	{
		if (_isGamePaused)
		{
			// While paused, a distortion of 0.1 or lower leaves Time.timeScale as it is instead of
			// applying PausedTimeScale; for example, a 0.05 slow-down stays in effect.
			if (!_hasDistortedTimeScale || _distortedTimeScale > 0.1f)
			{
				Time.timeScale = PausedTimeScale;
			}
		}
		else if (_hasDistortedTimeScale)
		{
			Time.timeScale = _distortedTimeScale * _baseTimeScale;
		}
		else
		{
			Time.timeScale = _baseTimeScale;
		}
	}

	public void SetBaseTimeScale(float baseTimeScale)
	{
		_baseTimeScale = baseTimeScale;
		refreshActualTimeScale();
	}

	public bool HasModifiedBaseTimeScale()
	{
		return _baseTimeScale != 1f;
	}

	public float PausedTimeScale;

	private float _lastRealTimeSinceStartup;

	private float _timeUntilTimescaleRestored;

	private bool _hasDistortedTimeScale;

	private float _distortedTimeScale;

	private bool _isGamePaused;

	private float _baseTimeScale = 1f;
}
