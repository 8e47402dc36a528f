/*
 * Periodically asks SummonWalker to schedule a spawn after a random delay, but only once its own
 * timer has passed and no spawn is pending. The timer starts at zero, so the first request happens
 * on the first frame.
 */
using UnityEngine;

public class AISummonWalker : AIController
{
	public MinMaxRange SummonInterval;

	private SummonWalker _summonWalker;

	private float _timeToSummon;

	private void Start()
	{
		_summonWalker = GetComponent<SummonWalker>();
	}

	private void Update()
	{
		if (Time.time > _timeToSummon && !_summonWalker.HasScheduledSpawn())
		{
			float summonDelay = SummonInterval.GetRandomValue();
			_summonWalker.ScheduleNextSpawn(summonDelay);
			_timeToSummon = Time.time + summonDelay;
		}
	}
}
