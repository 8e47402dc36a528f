/*
 * Eases a transform's local position and rotation linearly to zero over a set time, snaps them to
 * zero at the end, calls an optional callback and removes the component.
 */
using System;
using UnityEngine;

public class MoveLocalToZero : MonoBehaviour 
{
	private Vector3 _moveSpeed;
	private Vector3 _rotationSpeed;
	private float _timeElapsed;
	private float _totalTime;
	private Action _completeCallback;

	public void StartMoving(float totalTime, Action completeCallback = null)
	{
		_completeCallback = completeCallback;
		_timeElapsed = 0.0f;

		_totalTime = totalTime;

		_moveSpeed = -transform.localPosition / totalTime;
		// DeltaAngle takes the shortest way round: a local y of 270 gives 90, so the transform
		// turns +90 degrees rather than -270.
		_rotationSpeed = new Vector3(Mathf.DeltaAngle(transform.localEulerAngles.x, 0.0f),
	                               Mathf.DeltaAngle(transform.localEulerAngles.y, 0.0f),
	                               Mathf.DeltaAngle(transform.localEulerAngles.z, 0.0f)) / totalTime;
	}

	void Update()
	{
		_timeElapsed += Time.deltaTime;
		// With totalTime 0, the first frame with a positive deltaTime lands here, so the speeds
		// from the division are never applied.
		if (_timeElapsed > _totalTime)
		{
			transform.localPosition = Vector3.zero;
			transform.localEulerAngles = Vector3.zero;

			if (_completeCallback != null)
			{
				_completeCallback();
			}

			GameObject.Destroy(this);
		}
		else
		{
			transform.localPosition += _moveSpeed * Time.deltaTime;
			transform.localEulerAngles += _rotationSpeed * Time.deltaTime;
		}
	}
}
