/*
 * Runs a melee enemy by setting virtual input on FirstPersonMover each frame. Update works in
 * order: random keys while fallen, a timed retreat from a close ally, then strafing, jetpack and
 * running in, none of which happen during a retreat. It then turns toward the player, attacks in
 * range, and jumps or jump-presses unless the legs are damaged. Timers hold absolute Time.time
 * values seeded in OnEnable from the MinMaxRange fields. OnDisable applies EquippedWeapon to the
 * mover.
 */
using System;
using UnityEngine;

public class AISwordsmanController : AIController
{
	public float RunForwardUntilRange = 3f;

	public float MaxRangeToAttack = 5f;

	public float HorzinotalCursorMovementPerRelativeRotation;

	public MinMaxRange WaitBetweenAttacks;

	public MinMaxRange WaitBetweenJumps;

	public MinMaxRange JumpKickFrequency;

	public MinMaxRange StrafeDuration;

	public MinMaxRange WaitbetweenStrafes;

	public MinMaxRange WaitbetweenJetpacks;

	public bool AllowStrafing;

	public WeaponType EquippedWeapon;

	public float KeepDistanceFromAllies = -1f;

	public float ClosestAllyRefreshInterval;

	public float ClosestAllyMoveAwayDuration;

	public float TimeToCommitToAttacks;

	private FirstPersonMover _firstPersonMover;

	private Transform _playerTransform;

	private Character _closestAlly;

	private float _timeToRefreshClosestAlly;

	private float _timeToStopMovingAwayFromClosestAlly;

	private float _timeToStartMovingAwayFromClosestAlly;

	private float _nextAttack;

	private float _nextJump;

	private float _nextJetpack;

	private float _nextKickAttempt;

	private float _startStrafe;

	private float _endStrafe;

	private bool _strafeRight;

	private void OnDisable()
	{
		_firstPersonMover.SetEquippedWeaponType(EquippedWeapon);
	}

	private void OnEnable()
	{
		_firstPersonMover = GetComponent<FirstPersonMover>();
		_nextAttack = Time.time + WaitBetweenAttacks.GetRandomValue();
		_nextJump = Time.time + WaitBetweenJumps.GetRandomValue();
		_nextJetpack = Time.time + WaitbetweenJetpacks.GetRandomValue();
		scheduleNextStrafe();
	}

	private void scheduleNextStrafe()
	{
		_startStrafe = Time.time + WaitbetweenStrafes.GetRandomValue();
		_strafeRight = UnityEngine.Random.Range(0, 2) == 0;
		_endStrafe = _startStrafe + StrafeDuration.GetRandomValue();
	}

	private void Update()
	{
		if (Singleton<TimeManager>.Instance.IsGamePaused())
		{
			return;
		}
		_playerTransform = Singleton<CharacterTracker>.Instance.GetPlayerTransform();
		if (_playerTransform == null)
		{
			return;
		}
		if (_firstPersonMover.HasFallenDown())
		{
			// The integer Range gives 0 to 3, so a fallen swordsman presses one random direction
			// key each frame.
			int direction = UnityEngine.Random.Range(0, 4);
			if (direction == 0)
			{
				_firstPersonMover.SetUpKeyDown(true);
			}
			else if (direction == 1)
			{
				_firstPersonMover.SetDownKeyDown(true);
			}
			else if (direction == 2)
			{
				_firstPersonMover.SetRightKeyDown(true);
			}
			else if (direction == 3)
			{
				_firstPersonMover.SetLeftKeyDown(true);
			}
			return;
		}
		bool isMovingAwayFromAlly = false;
		// KeepDistanceFromAllies defaults to -1, which turns this off. When on, it runs during a
		// retreat, or once the commit window opened by the last attack has passed. Between
		// retreats it also waits for the 0.5 s gap set below.
		if (KeepDistanceFromAllies > 0f && (Time.time < _timeToStopMovingAwayFromClosestAlly || Time.time > _timeToStartMovingAwayFromClosestAlly))
		{
			// The closest ally is cached and looked up again only every ClosestAllyRefreshInterval
			// seconds.
			if (Time.time > _timeToRefreshClosestAlly)
			{
				_closestAlly = Singleton<CharacterTracker>.Instance.GetClosestLivingAllyTo(_firstPersonMover);
				_timeToRefreshClosestAlly = Time.time + ClosestAllyRefreshInterval;
			}
			if (_closestAlly != null && _closestAlly.IsAlive())
			{
				Vector3 allyOffset = _closestAlly.transform.position - base.transform.position;
				// A retreat starts when an ally is nearer than KeepDistanceFromAllies and no
				// retreat is running. It lasts ClosestAllyMoveAwayDuration, and the next cannot
				// start until 0.5 s after it ends.
				if (Time.time > _timeToStopMovingAwayFromClosestAlly && allyOffset.magnitude < KeepDistanceFromAllies)
				{
					_timeToStopMovingAwayFromClosestAlly = Time.time + ClosestAllyMoveAwayDuration;
					_timeToStartMovingAwayFromClosestAlly = _timeToStopMovingAwayFromClosestAlly + 0.5f;
				}
				if (Time.time < _timeToStopMovingAwayFromClosestAlly)
				{
					float allyRotationY = WorldQueries.GetRotationYFromDirection(allyOffset);
					float relativeAllyRotation = Mathf.DeltaAngle(base.transform.eulerAngles.y, allyRotationY);
					// When the ally is 30 to 120 degrees off the facing, a sidestep key is picked
					// by the sign of the angle. Within 20 degrees of straight ahead the swordsman
					// backs up; beyond 120 degrees it moves forward. Between 20 and 30 degrees it
					// presses no key.
					if (relativeAllyRotation > 30f && relativeAllyRotation < 120f)
					{
						_firstPersonMover.SetLeftKeyDown(true);
					}
					else if (relativeAllyRotation < -30f && relativeAllyRotation > -120f)
					{
						_firstPersonMover.SetRightKeyDown(true);
					}
					if (Mathf.Abs(relativeAllyRotation) < 20f)
					{
						_firstPersonMover.SetDownKeyDown(true);
					}
					else if (Mathf.Abs(relativeAllyRotation) > 120f)
					{
						_firstPersonMover.SetUpKeyDown(true);
					}
					// This flag skips strafing, jetpack and the forward run below. Turning and
					// attacking still happen during a retreat.
					isMovingAwayFromAlly = true;
				}
			}
		}
		Vector3 targetPosition = _playerTransform.position - base.transform.position;
		float targetRange = targetPosition.magnitude;
		float targetRotationY = WorldQueries.GetRotationYFromDirection(targetPosition);
		float relativeRotation = Mathf.DeltaAngle(base.transform.eulerAngles.y, targetRotationY);
		if (!isMovingAwayFromAlly)
		{
			if (AllowStrafing && Time.time > _startStrafe)
			{
				if (_strafeRight)
				{
					_firstPersonMover.SetRightKeyDown(true);
				}
				else
				{
					_firstPersonMover.SetLeftKeyDown(true);
				}
				if (Time.time > _endStrafe)
				{
					scheduleNextStrafe();
				}
			}
			// The jetpack key is pressed for one frame each time the timer passes, and released on
			// every other frame.
			if (Time.time > _nextJetpack)
			{
				_firstPersonMover.SetJetPackKeyDown(true);
				_nextJetpack = Time.time + WaitbetweenJetpacks.GetRandomValue();
			}
			else
			{
				_firstPersonMover.SetJetPackKeyDown(false);
			}
			if (targetRange > RunForwardUntilRange)
			{
				_firstPersonMover.SetUpKeyDown(true);
			}
		}
		// While the jetpack is engaged, the swordsman only turns if the player is within 90
		// degrees of its facing.
		if (!_firstPersonMover.IsJetpackEngaged() || Mathf.Abs(relativeRotation) < 90f)
		{
			_firstPersonMover.SetHorizontalCursorMovement(relativeRotation * HorzinotalCursorMovementPerRelativeRotation);
		}
		if (targetRange < MaxRangeToAttack)
		{
			if (Time.time > _nextAttack)
			{
				// The press lasts one frame. It also delays the next kick attempt, and opens a
				// TimeToCommitToAttacks window in which no new ally retreat starts.
				_firstPersonMover.SetAttackKeyDown(true);
				_nextAttack = Time.time + WaitBetweenAttacks.GetRandomValue();
				_nextKickAttempt = Time.time + WaitBetweenAttacks.GetRandomValue();
				_timeToStartMovingAwayFromClosestAlly = Time.time + TimeToCommitToAttacks;
			}
			else
			{
				_firstPersonMover.SetAttackKeyDown(false);
			}
		}
		else
		{
			_firstPersonMover.SetAttackKeyDown(false);
		}
		// Leg damage stops jumps and air presses. This is the last step of the method, so nothing
		// else is skipped.
		if (_firstPersonMover.HasLegDamage())
		{
			return;
		}
		// On the ground, jumps follow the jump timer. In the air, the jump key is pressed again
		// each JumpKickFrequency interval.
		if (!_firstPersonMover.IsJumping())
		{
			if (Time.time > _nextJump)
			{
				_firstPersonMover.SetJumpKeyDown(true);
				_nextJump = Time.time + WaitBetweenJumps.GetRandomValue();
				_nextKickAttempt = Time.time + JumpKickFrequency.GetRandomValue();
			}
		}
		else if (Time.time > _nextKickAttempt)
		{
			_firstPersonMover.SetJumpKeyDown(true);
			_nextKickAttempt = Time.time + JumpKickFrequency.GetRandomValue();
		}
	}

	public void TriggerJetpackBurst()
	{
		// Sets the timer to now. Update's check is a strict greater-than, so the burst fires on
		// the next frame, when Time.time has advanced.
		_nextJetpack = Time.time;
	}
}
