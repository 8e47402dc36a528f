using System;
using UnityEngine;

/// <summary>
/// Shakes this camera transform locally and pulls it forward along its own axes when it touches
/// "Environment" colliders.
/// </summary>
public class PlayerCameraMover : Singleton<PlayerCameraMover>
{
	public Transform CenteredCameraRoot;

	public Transform CameraRoot;

	public float ShortenedDistanceAddition;

	public float PositionYChangePerDistance;

	private float _constantShakeAmount;

	private float _temporaryShakeAmount;

	private float _temporaryShakeStartTime;

	private float _temporaryShakeDuration;

	private bool _hasCollidedWithEnvironment;

	public void SetConstantShakeAmount(float constantShakeAmount)
	{
		_constantShakeAmount = constantShakeAmount;
		// Resets any offset left by a pull-in or an earlier shake.
		transform.localPosition = Vector3.zero;
	}

	private void Update()
	{
		float num = _constantShakeAmount;
		// Real time is used, so temporary shakes run their full length while time is slowed.
		if (Time.realtimeSinceStartup < _temporaryShakeStartTime + _temporaryShakeDuration)
		{
			// Fraction of the shake elapsed; amount 0.15 over 0.3 s gives 0.075 extra at 0.15 s,
			// fading linearly to 0.
			float num2 = (Time.realtimeSinceStartup - _temporaryShakeStartTime) / _temporaryShakeDuration;
			num += _temporaryShakeAmount * (1f - num2);
		}
		if (num > 0f)
		{
			transform.localPosition = new Vector3(UnityEngine.Random.Range(0f - num, num), UnityEngine.Random.Range(0f - num, num), 0f * UnityEngine.Random.Range(0f - num, num));
			// Rotation jitter in degrees is five times the position jitter, e.g. 0.15 gives up to
			// ±0.75 degrees per axis.
			float num3 = num * 5f;
			transform.localEulerAngles = new Vector3(UnityEngine.Random.Range(0f - num3, num3), UnityEngine.Random.Range(0f - num3, num3), UnityEngine.Random.Range(0f - num3, num3));
		}
		else
		{
			transform.localPosition = Vector3.zero;
			transform.localEulerAngles = Vector3.zero;
		}
		if (_hasCollidedWithEnvironment)
		{
			// Summed local pitch from this transform up to CameraRoot, converted to radians for
			// the trigonometry below.
			float num4 = getTotalCameraXAngle(transform) * ((float)Math.PI / 180f);
			Vector3 vector = new Vector3(CenteredCameraRoot.position.x, transform.position.y, CenteredCameraRoot.position.z);
			float magnitude = (transform.position - vector).magnitude;
			float num5 = magnitude / Mathf.Cos(num4);
			float num6 = num5 * Mathf.Sin(num4);
			Vector3 vector2 = new Vector3(vector.x, vector.y - num6, vector.z);
			Vector3 vector3 = transform.position - vector2;
			float maxDistance = 2f * (vector3.magnitude + transform.localPosition.magnitude);
			// Casts backward from a point below the centred root at the camera height, in line
			// with the pitched view, to find the nearest environment hit.
			RaycastHit[] array = Physics.RaycastAll(vector2, -transform.forward, maxDistance);
			if (array.Length <= 0)
			{
				transform.localPosition = Vector3.zero;
				_hasCollidedWithEnvironment = false;
				return;
			}
			float num7 = -1f;
			for (int i = 0; i < array.Length; i++)
			{
				if (array[i].collider.tag == "Environment")
				{
					if (num7 < 0f)
					{
						num7 = array[i].distance;
					}
					else
					{
						num7 = Mathf.Min(num7, array[i].distance);
					}
				}
			}
			if (num7 > 0f)
			{
				// Pull-in depth is how much the camera path overshoots the nearest wall plus a
				// fixed margin; the height rises by PositionYChangePerDistance per unit.
				float num8 = vector3.magnitude - num7 + ShortenedDistanceAddition;
				if (num8 > 0f)
				{
					transform.localPosition = new Vector3(0f, PositionYChangePerDistance * num8, num8);
				}
				else
				{
					transform.localPosition = Vector3.zero;
					_hasCollidedWithEnvironment = false;
				}
			}
			else
			{
				transform.localPosition = Vector3.zero;
				_hasCollidedWithEnvironment = false;
			}
		}
	}

	/// <summary>
	/// CameraRoot must be an ancestor of the given transform; otherwise the recursion reaches a
	/// null parent.
	/// </summary>
	private float getTotalCameraXAngle(Transform targetTransform)
	{
		if (targetTransform == CameraRoot)
		{
			return targetTransform.localEulerAngles.x;
		}
		return targetTransform.localEulerAngles.x + getTotalCameraXAngle(targetTransform.parent);
	}

	public void ShakeCamera(float amount, float duration)
	{
		_temporaryShakeStartTime = Time.realtimeSinceStartup;
		_temporaryShakeAmount = amount;
		_temporaryShakeDuration = duration;
	}

	private void onShakeScreenComplete()
	{
		transform.localPosition = Vector3.zero;
	}

	/// <summary>
	/// Only sets the flag; Update clears it once no environment hit is close enough.
	/// </summary>
	private void OnTriggerStay(Collider otherCollider)
	{
		if (otherCollider.tag == "Environment")
		{
			_hasCollidedWithEnvironment = true;
		}
	}
}
