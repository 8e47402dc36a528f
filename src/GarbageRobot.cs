/*
 * A flying Character that carries garbage. Each attack press toggles between picking up nearby
 * unclaimed pieces, with the AI's chosen target first, and dropping everything into the chute
 * state. FixedUpdate flies it straight to a point set by SetTargetMovePosition and calls a
 * callback on arrival. Hitting the environment starts a short detour whose direction changes as
 * collisions repeat. On death it drops its garbage as ReadyToCollect, stops its audio and notifies
 * GarbageManager. Update clears movement keys and cursor input after base.Update each frame.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class GarbageRobot : Character
{
	public float CursorRotationSpeedHorizontal;

	public float CursorRotationSpeedVertical;

	public Transform GarbageAttachPoint;

	public ParticleSystem CollectParticleSystem;

	public float RadiusToPickUpGarbage;

	public int MaxPiecesToPickUp;

	public float MoveStopDistance;

	public float TimeToNavigateAroundObstacle;

	public float RotationSpeed;

	public Rotator PropellerRotator;

	private Vector3 _positionLastFrame;

	private List<GarbageTarget> _attachedGarbagePieces;

	private bool _isMoving;

	private Vector3 _targetMovePosition;

	private System.Action _moveArrivedCallback;

	private WorldAudioSource _helicopterAudio;

	private float _timeToResumeNavigationAroundObstacle;

	private int _stuckCount;

	private Vector3 _obstacleNavigationVector;

	private bool _centerGarbageDisabled;

	protected override void Awake()
	{
		base.Awake();
		_attachedGarbagePieces = new List<GarbageTarget>();
		// The attach point is hidden; only its position is used, as the place held garbage is
		// pulled toward.
		GarbageAttachPoint.gameObject.SetActive(false);
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		if (_helicopterAudio != null)
		{
			_helicopterAudio.StopPlaying();
			_helicopterAudio = null;
		}
	}

	protected override void onDeath(Character killer)
	{
		base.onDeath(killer);
		if (PropellerRotator != null)
		{
			UnityEngine.Object.Destroy(PropellerRotator);
			PropellerRotator = null;
		}
		DropAllGarbage(GarbageState.ReadyToCollect);
		if (_helicopterAudio != null)
		{
			_helicopterAudio.StopPlaying();
			_helicopterAudio = null;
		}
		Singleton<GarbageManager>.Instance.OnRobotKilled();
	}

	public override void OnBodyPartsDamaged(MechBodyPart damagedBodyPart, List<MechBodyPart> disconnectedBodyParts, Vector3 impactDirection, int attackID, bool knockbackOnImpact, Character damageOrigin)
	{
		base.OnBodyPartsDamaged(damagedBodyPart, disconnectedBodyParts, impactDirection, attackID, knockbackOnImpact, damageOrigin);
		for (int i = 0; i < disconnectedBodyParts.Count; i++)
		{
			// Losing any part other than the torso marks the robot dead, which leads to the
			// onDeath call below.
			if (disconnectedBodyParts[i].PartType != MechBodyPartType.Torso)
			{
				_isAlive = false;
			}
		}
		if (!IsAlive())
		{
			onDeath(damageOrigin);
		}
		else
		{
			GetComponent<EnemySpeaker>().PlaySpeech("GarbageRobotDamage");
		}
	}

	public void SetTargetMovePosition(Vector3 targetPosition, System.Action arrivedCallback)
	{
		_targetMovePosition = targetPosition;
		_moveArrivedCallback = arrivedCallback;
		// A new target replaces any pending callback without calling it.
		_isMoving = true;
	}

	public void StopMoving()
	{
		_isMoving = false;
	}

	protected override void Update()
	{
		base.Update();
		if (!IsAlive())
		{
			return;
		}
		// The attack key is consumed here, so each press toggles pick-up and drop once.
		if (_attackKeyDown)
		{
			_attackKeyDown = false;
			if (_attachedGarbagePieces.Count == 0)
			{
				List<GarbageTarget> unclaimedGarbageAround = Singleton<GarbageManager>.Instance.GetUnclaimedGarbageAround(GarbageAttachPoint.position, RadiusToPickUpGarbage);
				AIGarbageRobotController garbageRobotController = GetComponent<AIGarbageRobotController>();
				if (garbageRobotController != null)
				{
					GarbageTarget garbageTarget = garbageRobotController.GetGarbageTarget();
					if (garbageTarget != null)
					{
						// The AI's chosen piece goes to the front of the list, so it is taken
						// first even when it lies outside RadiusToPickUpGarbage.
						unclaimedGarbageAround.Insert(0, garbageTarget);
					}
				}
				// The pick-up is capped: with MaxPiecesToPickUp 3 and 5 pieces found, the first 3
				// are taken.
				for (int i = 0; i < MaxPiecesToPickUp && i < unclaimedGarbageAround.Count; i++)
				{
					PickUpGarbageTarget(unclaimedGarbageAround[i]);
				}
				GetComponent<EnemySpeaker>().PlaySpeechIfGoodTime("GarbageRobotCollect");
			}
			else
			{
				DropAllGarbage(GarbageState.InGarbageShute);
			}
			// Particles play while any garbage is held and stop once none is.
			if (HasGarbageAttached())
			{
				CollectParticleSystem.Play();
			}
			else
			{
				CollectParticleSystem.Stop();
			}
		}
		if (!_centerGarbageDisabled)
		{
			// Each frame, every held piece is pulled toward the attach point, unless
			// SetCenterGarbageEnabled(false) was called.
			for (int j = 0; j < _attachedGarbagePieces.Count; j++)
			{
				_attachedGarbagePieces[j].MoveTowards(GarbageAttachPoint.position);
			}
		}
		_downKeyDown = false;
		_upKeyDown = false;
		_leftKeyDown = false;
		_rightKeyDown = false;
		_jumpKeyDown = false;
		_verticalCursorMovement = 0f;
		_horizontalCursorMovement = 0f;
	}

	public void PickUpGarbageTarget(GarbageTarget garbageTarget)
	{
		_attachedGarbagePieces.Add(garbageTarget);
		// Parenting keeps the world position, so the piece stays where it is and then travels with
		// the robot.
		garbageTarget.transform.SetParent(base.transform, true);
		garbageTarget.SetCarrier(this);
	}

	public void SetCenterGarbageEnabled(bool enabled)
	{
		_centerGarbageDisabled = !enabled;
	}

	private void FixedUpdate()
	{
		if (!IsAlive())
		{
			return;
		}
		if (_isMoving)
		{
			Vector3 toTarget = _targetMovePosition - base.transform.position;
			// During a detour the robot moves along the obstacle vector at 60% of MaxSpeed and
			// ignores the target.
			if (Time.time < _timeToResumeNavigationAroundObstacle)
			{
				toTarget.y = 0f;
				base.transform.position += _obstacleNavigationVector.normalized * MaxSpeed * 0.6f * Time.deltaTime;
			}
			else if (toTarget.magnitude > MoveStopDistance)
			{
				// The step is capped at the remaining distance to avoid overshoot. For example,
				// MaxSpeed 10 with a 0.02 s step moves 0.2.
				float moveStep = MaxSpeed * Time.deltaTime;
				if (moveStep > toTarget.magnitude)
				{
					moveStep = toTarget.magnitude;
				}
				base.transform.position += toTarget.normalized * moveStep;
				float targetRotationY = WorldQueries.GetRotationYFromDirection(toTarget);
				// Yaw turns by a fraction of the remaining gap each step. For example, a 90° gap
				// with dt 0.02 and RotationSpeed 5 turns 9°.
				base.transform.eulerAngles += new Vector3(0f, Mathf.DeltaAngle(base.transform.eulerAngles.y, targetRotationY) * Time.deltaTime * RotationSpeed, 0f);
			}
			else
			{
				_isMoving = false;
				if (_moveArrivedCallback != null)
				{
					// The callback is cleared before its call, so arriving fires it only once and a
					// new target it sets keeps its own callback.
					System.Action moveArrivedCallback = _moveArrivedCallback;
					_moveArrivedCallback = null;
					moveArrivedCallback();
				}
			}
		}
	}

	private void OnCollisionEnter(Collision collision)
	{
		// Only objects tagged Environment count, and only when no detour is running and the robot
		// is past GarbageManager's minimum x.
		if (!(collision.gameObject.tag == "Environment") || !(Time.time > _timeToResumeNavigationAroundObstacle) || !(base.transform.position.x > Singleton<GarbageManager>.Instance.GetMinXToEnagageObstacleAvoidance()))
		{
			return;
		}
		// A hit within three detour lengths after the last detour ended counts as stuck again.
		// Counts 2, 4 and 6–7 choose right, left and forward. Counts above 8 reset to 0, and all
		// other counts head up and slightly back.
		if (Time.time < _timeToResumeNavigationAroundObstacle + TimeToNavigateAroundObstacle * 3f)
		{
			_stuckCount++;
			if (_stuckCount == 2)
			{
				_obstacleNavigationVector = base.transform.right - base.transform.forward * 0.2f;
			}
			else if (_stuckCount == 4)
			{
				_obstacleNavigationVector = -base.transform.right - base.transform.forward * 0.2f;
			}
			else if (_stuckCount == 6 || _stuckCount == 7)
			{
				_obstacleNavigationVector = base.transform.forward;
			}
			else if (_stuckCount > 8)
			{
				_stuckCount = 0;
				_obstacleNavigationVector = base.transform.up - base.transform.forward * 0.2f;
			}
			else
			{
				_obstacleNavigationVector = base.transform.up - base.transform.forward * 0.2f;
			}
		}
		else
		{
			_stuckCount = 0;
			_obstacleNavigationVector = base.transform.up - base.transform.forward * 0.2f;
		}
		// Every detour lasts TimeToNavigateAroundObstacle from this hit.
		_timeToResumeNavigationAroundObstacle = Time.time + TimeToNavigateAroundObstacle;
	}

	public void DropAllGarbage(GarbageState newState)
	{
		// Each piece gets the new state, is reparented under GarbageWorldRoot keeping its world
		// position, and loses its carrier. The list is then emptied.
		for (int i = 0; i < _attachedGarbagePieces.Count; i++)
		{
			_attachedGarbagePieces[i].State = newState;
			_attachedGarbagePieces[i].transform.SetParent(Singleton<GarbageWorldRoot>.Instance.transform, true);
			_attachedGarbagePieces[i].SetCarrier(null);
		}
		_attachedGarbagePieces.Clear();
	}

	public bool HasGarbageAttached()
	{
		return _attachedGarbagePieces.Count > 0;
	}
}
