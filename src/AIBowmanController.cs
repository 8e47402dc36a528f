/*
 * Drives an enemy that fights with bow and swords by sending simulated key presses and cursor
 * movement to its FirstPersonMover every frame, and it aims at the player transform that
 * CharacterTracker supplies. OnEnable seeds the random timers and aim offsets. Update then runs a
 * fixed sequence: recover from a fall, estimate the player's velocity, build the aim vector, pick
 * a weapon, pulse the jetpack, turn and tilt toward the target, strafe, keep a chosen distance,
 * attack, and jump or kick. Most of these actions are gated by Time.time deadlines, and each one
 * moves its deadline forward by a random MinMaxRange value when it fires.
 */
using UnityEngine;

public class AIBowmanController : AIController {

	public float MaxRangeToAttack = 5;
	public float HorzinotalCursorMovementPerRelativeRotation;
	public float VerticalCursorMovementPerRelativeRotation;
	public MinMaxRange WaitBetweenAttacks;
	public MinMaxRange WaitBetweenJumps;
	public MinMaxRange JumpKickFrequency;
    public MinMaxRange AttackDuration;
    public MinMaxRange AimHeightRange;
	public Vector3 RandomAimError;
	public bool UsePredictiveAiming;
	public float WaitBetweenAimMeasurements;
	public MinMaxRange StrafeDuration;
	public MinMaxRange WaitbetweenStrafes;
	public bool AllowStrafing;
	public bool AllowMovingTowardsPlayer;
	public MinMaxRange TargetDistanceToPlayer;
	public MinMaxRange TimeToStayAtTargetDistance;
	public float TargetDistanceBuffer = 1;
	public bool AllowSwitchingWeapons;
	public float RangeToSwitchToSwords;
	public float RangeToSwitchToBow;
	public float MaxAngleToFire = -1;
	public float RunForwardUntilSwordDistance;
	public MinMaxRange WaitbetweenJetpacks;

	FirstPersonMover _firstPersonMover;
	Transform _playerTransform;
	float _nextAttack;
	float _nextAttackKeyUp;
	float _nextJump;
	float _nextKickAttempt;
	float _nextJetpack;
	Vector3 _aimOffset;
	float _lastAimTime;
	Vector3 _lastPlayerPosition;
	Vector3 _estimatedPlayerVelocity;
	Vector3 _randomAimErrorAppliedToThisAim;
	float _startStrafe;
	float _endStrafe;
	bool _strafeRight;
	float _targetDistanceToPlayer;
	float _timeToPickNewTargetDistance;

	/// <summary>
	/// Disabling always puts the bow back in hand, whatever weapon was switched to during combat.
	/// </summary>
	void OnDisable() {
		_firstPersonMover.SetEquippedWeaponType(WeaponType.Bow);
	}

	void OnEnable() {
		_firstPersonMover = GetComponent<FirstPersonMover>();
		// Every timer is an absolute Time.time deadline, so enabling the controller again (for
		// example from AIManager) schedules each one from now instead of reusing stale past
		// deadlines that would fire at once.
		_nextAttack = Time.time + WaitBetweenAttacks.GetRandomValue();
		// A value of -1 means no drawn shot is waiting for release, because the release check in
		// Update needs a positive value.
		_nextAttackKeyUp = -1;
		_nextJump = Time.time + WaitBetweenJumps.GetRandomValue();
		_aimOffset = Vector3.zero;
        _aimOffset.y = AimHeightRange.GetRandomValue();
		_estimatedPlayerVelocity = Vector3.zero;
		_lastAimTime = Time.time;
		Transform playerTransform = Singleton<CharacterTracker>.Instance.GetPlayerTransform();
		// Seeding the last player position keeps the first velocity sample from measuring the
		// whole distance since the last seed.
		if (playerTransform != null) {
			_lastPlayerPosition = playerTransform.position;
		}
		// Each axis error is drawn uniformly between minus and plus the configured value, so
		// RandomAimError.x = 0.5 gives an x error in [-0.5, 0.5]. The error is added only to the
		// measured player movement, so it skews the predicted velocity rather than the aim point.
		_randomAimErrorAppliedToThisAim = new Vector3(Random.Range(-RandomAimError.x, RandomAimError.x), Random.Range(-RandomAimError.y, RandomAimError.y), Random.Range(-RandomAimError.z, RandomAimError.z));
		scheduleNextStrafe();
		_targetDistanceToPlayer = TargetDistanceToPlayer.GetRandomValue();
		_timeToPickNewTargetDistance = Time.time + TimeToStayAtTargetDistance.GetRandomValue();
		_nextJetpack = Time.time + WaitbetweenJetpacks.GetRandomValue();
	}

	/// <summary>
	/// The next strafe starts after a random wait and lasts a random duration. Its side is a coin
	/// flip, because integer Random.Range(0, 2) returns only 0 or 1.
	/// </summary>
	void scheduleNextStrafe() {
		_startStrafe = Time.time + WaitbetweenStrafes.GetRandomValue();
		_strafeRight = Random.Range(0, 2) == 0;
		_endStrafe = _startStrafe + StrafeDuration.GetRandomValue();
	}

	void Update() {
		if (Singleton<TimeManager>.Instance.IsGamePaused()) {
			return;
		}

		_playerTransform = Singleton<CharacterTracker>.Instance.GetPlayerTransform();

		if (_playerTransform == null) {
			return;
		}

		// While the enemy is down, one random movement key is pressed each frame and the rest of
		// the AI is skipped, so it neither aims nor attacks.
		if (_firstPersonMover.HasFallenDown()) {
			int direction = Random.Range(0, 4);
			if (direction == 0) {
				_firstPersonMover.SetUpKeyDown(true);
			} else if (direction == 1) {
				_firstPersonMover.SetDownKeyDown(true);
			} else if (direction == 2) {
				_firstPersonMover.SetRightKeyDown(true);
			} else if (direction == 3) {
				_firstPersonMover.SetLeftKeyDown(true);
			}
			return;
		}

		if (UsePredictiveAiming) {
			// Velocity is sampled once per WaitBetweenAimMeasurements over the elapsed interval.
			// For example, 3 units of movement (aim error included) over 0.5 s gives an estimate
			// of 6 units per second.
			if (Time.time > _lastAimTime + WaitBetweenAimMeasurements) {
				float t = Time.time - _lastAimTime;
				Vector3 movement = _playerTransform.position - _lastPlayerPosition + _randomAimErrorAppliedToThisAim;
				_estimatedPlayerVelocity = movement / t;
				_lastPlayerPosition = _playerTransform.position;
				_lastAimTime = Time.time;
			}
		}

		// This vector runs from this enemy to the player, shifted by the random aim height. Its
		// length is the range used by every later distance check.
		Vector3 targetPosition = _playerTransform.position + _aimOffset - transform.position;
		float targetRange = targetPosition.magnitude;

		if (UsePredictiveAiming) {
			// The aim leads the player by the distance they cover during the arrow's flight. At
			// range 20 and arrow speed 40, the flight takes 0.5 s, so a player moving at 6 units
			// per second is aimed 3 units ahead. The range is then measured to this led point.
			float timeToImpact = targetRange / Singleton<ProjectileManager>.Instance.GetArrowVelocity();
			targetPosition += _estimatedPlayerVelocity * timeToImpact;
			targetRange = targetPosition.magnitude;
		}
		if (AllowSwitchingWeapons) {
			// Between RangeToSwitchToSwords and RangeToSwitchToBow the current weapon is kept.
			// Switching to swords also sets the desired distance to RunForwardUntilSwordDistance,
			// so the movement step closes in.
			if (targetRange < RangeToSwitchToSwords) {
				if (_firstPersonMover.GetEquippedWeaponType() != WeaponType.Sword) {
					_firstPersonMover.SetEquippedWeaponType(WeaponType.Sword);
					_targetDistanceToPlayer = RunForwardUntilSwordDistance;
				}
			} else if (targetRange > RangeToSwitchToBow) {
				if (_firstPersonMover.GetEquippedWeaponType() != WeaponType.Bow) {
					_firstPersonMover.SetEquippedWeaponType(WeaponType.Bow);
				}
			}
		}

        // The jetpack key is down only on the frame its deadline passes and is released on all
        // other frames.
        if (Time.time > _nextJetpack) {
            _firstPersonMover.SetJetPackKeyDown(true);
            _nextJetpack = Time.time + WaitbetweenJetpacks.GetRandomValue();
        } else {
            _firstPersonMover.SetJetPackKeyDown(false);
        }

		float targetRotationY = WorldQueries.GetRotationYFromDirection(targetPosition);
		// DeltaAngle gives the signed shortest turn in -180..180; for example, facing 350 with the
		// target at 10 gives +20. Scaling this into cursor movement makes the turn slow down as
		// the error shrinks.
		float relativeRotation = Mathf.DeltaAngle(transform.eulerAngles.y, targetRotationY);

		if (!_firstPersonMover.IsJetpackEngaged() && !Singleton<TimeManager>.Instance.IsGamePaused()) { // Don't turn toward target while flying, it'll be jarring. Also don't turn if the game is paused.
			_firstPersonMover.SetHorizontalCursorMovement(relativeRotation * HorzinotalCursorMovementPerRelativeRotation);
		}

		float targetRotationX = WorldQueries.GetRotationXFromDirection(targetPosition);
		// Pitch is corrected against the mover's current tilt in the same proportional way, and it
		// keeps correcting while the jetpack is engaged.
		float relativeTilt = Mathf.DeltaAngle(_firstPersonMover.GetTilt(), targetRotationX);
		_firstPersonMover.SetVerticalCursorMovement(relativeTilt * VerticalCursorMovementPerRelativeRotation);

		if (AllowStrafing && Time.time > _startStrafe) {
			if (_strafeRight) {
				_firstPersonMover.SetRightKeyDown(true);
			} else {
				_firstPersonMover.SetLeftKeyDown(true);
			}
			if (Time.time > _endStrafe) {
				scheduleNextStrafe();
			}
		}

		if (AllowMovingTowardsPlayer) {
			// TargetDistanceBuffer creates a dead band. With a target distance of 8 and a buffer
			// of 1, the enemy advances above 9 and holds still between 7 and 9. Below 7 it backs
			// off only once the current strafe end time has passed.
			if (targetRange > _targetDistanceToPlayer + TargetDistanceBuffer) {
				_firstPersonMover.SetUpKeyDown(true);
			} else if (targetRange < _targetDistanceToPlayer - TargetDistanceBuffer && Time.time > _endStrafe) {
				_firstPersonMover.SetDownKeyDown(true);
			}
			// A new desired distance is drawn only while the bow is held, so the sword approach
			// distance set above stays in effect until the bow returns.
			if (Time.time > _timeToPickNewTargetDistance && _firstPersonMover.GetEquippedWeaponType() == WeaponType.Bow) {
				_targetDistanceToPlayer = TargetDistanceToPlayer.GetRandomValue();
				_timeToPickNewTargetDistance = Time.time + TimeToStayAtTargetDistance.GetRandomValue();
			}
		}
		
		if (targetRange < MaxRangeToAttack) {
			if (Time.time > _nextAttack) {
				_firstPersonMover.SetAttackKeyDown(true);
				_nextAttack = Time.time + WaitBetweenAttacks.GetRandomValue();
				_nextKickAttempt = Time.time + WaitBetweenAttacks.GetRandomValue();
                // The next attack is pushed to at least 0.2 s after this draw's release. A wait of
                // 1 s with a 1.5 s draw gives the next attack at +1.7 s. Each shot also gets a
                // fresh aim height and aim error.
                _nextAttackKeyUp = Time.time + AttackDuration.GetRandomValue();
                _nextAttack = Mathf.Max(_nextAttack, _nextAttackKeyUp + 0.2f);
                _aimOffset.y = AimHeightRange.GetRandomValue();
				_randomAimErrorAppliedToThisAim = new Vector3(Random.Range(-RandomAimError.x, RandomAimError.x), Random.Range(-RandomAimError.y, RandomAimError.y), Random.Range(-RandomAimError.z, RandomAimError.z));
            } else {
                _firstPersonMover.SetAttackKeyDown(false);
                // Once the draw time has passed, the shot is released only within MaxAngleToFire
                // of the target; a negative value turns this check off. Otherwise the draw is held
                // and checked again next frame.
                if (_nextAttackKeyUp > 0 && Time.time > _nextAttackKeyUp) {
                    if (MaxAngleToFire < 0 || Mathf.Abs(relativeRotation) < MaxAngleToFire) { // Only release the arrow once we're aimed roughly at the target.
                        _nextAttackKeyUp = -1;
                        _firstPersonMover.SetAttackKeyUp(true);
                    } else {
                        _firstPersonMover.SetAttackKeyUp(false);
                    }
                } else {
                    _firstPersonMover.SetAttackKeyUp(false);
                }
            }
        }

		// Jumps need working legs. On the ground, a jump is pressed when due and sets the first
		// kick time. In the air, another jump press is sent at each JumpKickFrequency interval.
		if (!_firstPersonMover.HasLegDamage()) {
			if (!_firstPersonMover.IsJumping()) {
				if (Time.time > _nextJump) {
					_firstPersonMover.SetJumpKeyDown(true);
					_nextJump = Time.time + WaitBetweenJumps.GetRandomValue();
					_nextKickAttempt = Time.time + JumpKickFrequency.GetRandomValue();
				}
			} else {
				if (Time.time > _nextKickAttempt) {
					_firstPersonMover.SetJumpKeyDown(true);
					_nextKickAttempt = Time.time + JumpKickFrequency.GetRandomValue();
				}
			}
		}
	}
}
