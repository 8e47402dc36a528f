using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Calls delegates after a delay in scaled game time, from its Update. Due callbacks run in the
/// order of their due times, ties in the order they were scheduled. A callback scheduled while
/// callbacks are running waits for a later Update, even with no delay.
/// </summary>
public class DelegateScheduler : Singleton<DelegateScheduler>
{
	private class ScheduledDelegate
	{
		public Action Callback;
		public float DueTime;
		public long Sequence;
	}

	private readonly List<ScheduledDelegate> _scheduled = new List<ScheduledDelegate>();

	private long _nextSequence;

	public void Schedule(Action callback, float delaySeconds)
	{
		ScheduledDelegate scheduled = new ScheduledDelegate { Callback = callback, DueTime = Time.time + delaySeconds, Sequence = _nextSequence++ };
		// Kept sorted by due time; an equal due time goes after the ones already waiting.
		int index = _scheduled.Count;
		while (index > 0 && _scheduled[index - 1].DueTime > scheduled.DueTime)
		{
			index--;
		}
		_scheduled.Insert(index, scheduled);
	}

	/// <summary>
	/// Each callback leaves the list before it runs, so one that throws does not stop the others
	/// from running on a later frame. Callbacks scheduled during this pass are stepped over.
	/// </summary>
	private void Update()
	{
		float now = Time.time;
		long firstSequenceOfThisPass = _nextSequence;
		int index = 0;
		while (index < _scheduled.Count && _scheduled[index].DueTime <= now)
		{
			ScheduledDelegate scheduled = _scheduled[index];
			if (scheduled.Sequence >= firstSequenceOfThisPass)
			{
				index++;
				continue;
			}
			_scheduled.RemoveAt(index);
			scheduled.Callback();
		}
	}
}
