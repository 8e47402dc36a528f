using System;
using UnityEngine;

/// <summary>
/// Moves its object between where it starts (its local position on Awake) and EndLocalPosition
/// through the ITweenMover on the same object, with MoveHash unless a call gives another hash.
/// </summary>
public class TwoPositionMover : MonoBehaviour
{
	public Vector3 EndLocalPosition;

	public ITweenHash MoveHash;

	private Vector3 _startLocalPosition;

	private void Awake()
	{
		_startLocalPosition = transform.localPosition;
	}

	public void MoveToEndPosition(Action onFinished, ITweenHash overrideHash)
	{
		moveTo(EndLocalPosition, onFinished, overrideHash);
	}

	public void MoveToStartPosition(Action onFinished = null, ITweenHash overrideHash = null)
	{
		moveTo(_startLocalPosition, onFinished, overrideHash);
	}

	private void moveTo(Vector3 localPosition, Action onFinished, ITweenHash overrideHash)
	{
		ITweenHash tweenHash = overrideHash != null ? overrideHash : MoveHash;
		Vector3 target = tweenHash.IsLocal || transform.parent == null ? localPosition : transform.parent.TransformPoint(localPosition);
		GetComponent<ITweenMover>().MoveTo(target, tweenHash, onFinished);
	}
}
