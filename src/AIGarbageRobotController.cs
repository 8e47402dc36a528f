/*
 * Runs a garbage-collecting robot as a loop of moves: fly to a garbage target, press attack, wait,
 * fly to the drop point, press attack, wait, then repeat. When GarbageManager has no target left,
 * the robot flies back and destroys itself. GarbageRobot reports each arrival through
 * onMoveArrived, and Update starts the next leg after each wait.
 */
using UnityEngine;

public class AIGarbageRobotController : AIController {

	public Vector3 TargetOffset;
	public float HorzinotalCursorMovementPerRelativeRotation;
	public float VerticalCursorMovementPerRelativeRotation;
	public float RunForwardUntilRange = 1;
	public float WaitAfterPickingUpGarbage;

	GarbageRobot _garbageRobot;
	GarbageTarget _garbageTarget;
	float _timeToSwitchTarget;
	bool _flyingToGarbage;
	bool _isFlyingBack;

	void OnEnable() {
		_garbageRobot = GetComponent<GarbageRobot>();
	}

	public void AssignTarget(GarbageTarget garbageTarget) {
		_garbageTarget = garbageTarget;
		// The target is marked BeingCollected here, and OnDeath sets it back to ReadyToCollect if
		// the robot dies before finishing.
		_garbageTarget.State = GarbageState.BeingCollected;
		_garbageRobot.SetTargetMovePosition(_garbageTarget.transform.position + TargetOffset, onMoveArrived);
		_flyingToGarbage = true;
		_timeToSwitchTarget = -1;
	}

	void onMoveArrived() {
		if (_isFlyingBack) {
			Singleton<GarbageManager>.Instance.OnRobotArrivedBack();
			Destroy(gameObject);
		} else if (_flyingToGarbage && !_garbageRobot.HasGarbageAttached() || !_flyingToGarbage && _garbageRobot.HasGarbageAttached()) {
			_garbageRobot.SetAttackKeyDown(true);
			_timeToSwitchTarget = Time.time + WaitAfterPickingUpGarbage;
		}
	}

	public GarbageTarget GetGarbageTarget() {
		return _garbageTarget;
	}

	public override void OnDeath() {
		base.OnDeath();
		if (_garbageTarget != null && _garbageTarget.State == GarbageState.BeingCollected) {
			_garbageTarget.State = GarbageState.ReadyToCollect;
		}
	}

	void Update() {
		// A value of -1 means no wait is pending, so each arrival triggers exactly one switch.
		if (_timeToSwitchTarget > 0 && Time.time > _timeToSwitchTarget) {
			_flyingToGarbage = !_flyingToGarbage;
			_timeToSwitchTarget = -1;
			if (_flyingToGarbage) {
				GarbageTarget newGarbageTarget = Singleton<GarbageManager>.Instance.GetNextAvailableGarbageTarget();
				if (newGarbageTarget != null) {
					AssignTarget(newGarbageTarget);
				} else {
					Transform target = Singleton<GarbageManager>.Instance.GetFlyBackTarget();
					_garbageRobot.SetTargetMovePosition(target.position, onMoveArrived);
					_isFlyingBack = true;
					_flyingToGarbage = false;
				}
			} else if (!_flyingToGarbage) {
				Transform target = Singleton<GarbageManager>.Instance.GetTargetGarbageDropTransform();
				_garbageRobot.SetTargetMovePosition(target.position + TargetOffset, onMoveArrived);
			}
		}
	}
}
