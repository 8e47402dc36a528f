/*
 * Moves a character toward a target during a cutscene by steering its FirstPersonMover. While the
 * target is farther than RunForwardUntilRange, it runs forward and turns toward the target. Within
 * that range it stops advancing and turns to match the target's facing instead.
 */
using UnityEngine;

public class AICutsceneFollowController : AIController {

    public float HorzinotalCursorMovementPerRelativeRotation = 0.02f;
	public float RunForwardUntilRange = 3;

	FirstPersonMover _firstPersonMover;
	Transform _targetTransform;
	
	public void SetTargetTransform(Transform targetTransform) {
		_targetTransform = targetTransform;
	}

	void OnEnable() {
		_firstPersonMover = GetComponent<FirstPersonMover>();
	}

	void Update() {
		// Nothing happens until SetTargetTransform provides a target.
		if (_targetTransform == null || Singleton<TimeManager>.Instance.IsGamePaused()) {
			return;
		}
		
		Vector3 targetPosition = _targetTransform.position - transform.position;
		float targetRange = targetPosition.magnitude;

		float targetRotation;
		if (targetRange > RunForwardUntilRange) {
			_firstPersonMover.SetUpKeyDown(true);
			targetRotation = WorldQueries.GetRotationYFromDirection(targetPosition);
		} else {
			targetRotation = _targetTransform.eulerAngles.y;
		}

		float relativeRotation = Mathf.DeltaAngle(transform.eulerAngles.y, targetRotation);
        _firstPersonMover.SetHorizontalCursorMovement(relativeRotation * HorzinotalCursorMovementPerRelativeRotation);
    }
}
