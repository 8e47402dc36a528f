/*
 * Applies shake and environment pull-in to the player camera through its local position and
 * rotation. Shake combines a constant amount with a temporary amount that fades linearly on real
 * time, so slowed time scale does not stretch it. When OnTriggerStay reports Environment contact,
 * the camera casts a ray along its pitched view line, finds the nearest Environment hit and slides
 * forward until clear, clearing the flag when nothing blocks it.
 */
using UnityEngine;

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
		transform.localPosition = Vector3.zero;
	}

	private void Update()
	{
		float shakeAmount = _constantShakeAmount;
		// Example: ShakeCamera(0.15, 0.3) sampled 0.15 s later gives progress 0.5, which adds
		// 0.075 to the constant amount.
		if (Time.realtimeSinceStartup < _temporaryShakeStartTime + _temporaryShakeDuration)
		{
			float shakeProgress = (Time.realtimeSinceStartup - _temporaryShakeStartTime) / _temporaryShakeDuration;
			shakeAmount += _temporaryShakeAmount * (1f - shakeProgress);
		}
		if (shakeAmount > 0f)
		{
			transform.localPosition = new Vector3(UnityEngine.Random.Range(-shakeAmount, shakeAmount), UnityEngine.Random.Range(-shakeAmount, shakeAmount), 0f * UnityEngine.Random.Range(-shakeAmount, shakeAmount));
			// Rotation jitter is five times the positional range, in degrees.
			float rotationShakeAmount = shakeAmount * 5f;
			transform.localEulerAngles = new Vector3(UnityEngine.Random.Range(-rotationShakeAmount, rotationShakeAmount), UnityEngine.Random.Range(-rotationShakeAmount, rotationShakeAmount), UnityEngine.Random.Range(-rotationShakeAmount, rotationShakeAmount));
		}
		else
		{
			transform.localPosition = Vector3.zero;
			transform.localEulerAngles = Vector3.zero;
		}
		// This branch runs after the shake and overwrites localPosition, so position shake is lost
		// while pulled in.
		if (_hasCollidedWithEnvironment)
		{
			float cameraPitch = getTotalCameraXAngle(transform) * Mathf.Deg2Rad;
			Vector3 centeredRootAtCameraHeight = new Vector3(CenteredCameraRoot.position.x, transform.position.y, CenteredCameraRoot.position.z);
			float distanceFromCenteredRoot = (transform.position - centeredRootAtCameraHeight).magnitude;
			// The horizontal distance divided by cos(pitch) gives the slant length, and times
			// sin(pitch) gives the drop, which places the ray origin on the camera's pitched line.
			// Example: 3 units at 30° gives a slant of about 3.46 and a drop of about 1.73.
			float pitchedDistance = distanceFromCenteredRoot / Mathf.Cos(cameraPitch);
			float dropBelowCenteredRoot = pitchedDistance * Mathf.Sin(cameraPitch);
			Vector3 rayOrigin = new Vector3(centeredRootAtCameraHeight.x, centeredRootAtCameraHeight.y - dropBelowCenteredRoot, centeredRootAtCameraHeight.z);
			Vector3 rayOriginToCamera = transform.position - rayOrigin;
			float maxDistance = 2f * (rayOriginToCamera.magnitude + transform.localPosition.magnitude);
			// The ray runs backward toward and past the camera, doubled in length so that
			// obstacles just behind it are still found.
			RaycastHit[] hits = Physics.RaycastAll(rayOrigin, -transform.forward, maxDistance);
			if (hits.Length <= 0)
			{
				transform.localPosition = Vector3.zero;
				_hasCollidedWithEnvironment = false;
				return;
			}
			float nearestEnvironmentDistance = -1f;
			for (int i = 0; i < hits.Length; i++)
			{
				if (hits[i].collider.tag == "Environment")
				{
					if (nearestEnvironmentDistance < 0f)
					{
						nearestEnvironmentDistance = hits[i].distance;
					}
					else
					{
						nearestEnvironmentDistance = Mathf.Min(nearestEnvironmentDistance, hits[i].distance);
					}
				}
			}
			if (nearestEnvironmentDistance > 0f)
			{
				// Example: the camera is 4 units from the origin, the nearest wall is at 3, and
				// ShortenedDistanceAddition is 0.5, so the camera moves 1.5 forward and rises 1.5
				// times PositionYChangePerDistance.
				float pullInDistance = rayOriginToCamera.magnitude - nearestEnvironmentDistance + ShortenedDistanceAddition;
				if (pullInDistance > 0f)
				{
					transform.localPosition = new Vector3(0f, PositionYChangePerDistance * pullInDistance, pullInDistance);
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
	/// Sums local X angles up the hierarchy until CameraRoot, so this transform must be a
	/// descendant of CameraRoot.
	/// </summary>
	private float getTotalCameraXAngle(Transform targetTransform)
	{
		if (targetTransform == CameraRoot)
		{
			return targetTransform.localEulerAngles.x;
		}
		return targetTransform.localEulerAngles.x + getTotalCameraXAngle(targetTransform.parent);
	}

	/// <summary>
	/// A new call replaces any shake still running rather than adding to it.
	/// </summary>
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

	private void OnTriggerStay(Collider otherCollider)
	{
		if (otherCollider.tag == "Environment")
		{
			_hasCollidedWithEnvironment = true;
		}
	}
}
