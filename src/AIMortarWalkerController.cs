/*
 * Runs a mortar-walking enemy by setting virtual input on its Character each frame and aiming its
 * MortarWalker. OnEnable starts timers for the next attack, the start of aiming, strafing and a
 * preferred distance to the player. Update turns toward the player, strafes, and closes or opens
 * the distance. Between _nextStartAim and _nextAttack it rotates the head and sets a ballistic
 * launch speed; at _nextAttack it presses attack and reschedules. With predictive aiming it
 * samples the player's position at intervals to estimate a velocity, then leads the shot by the
 * estimated flight time.
 */
using UnityEngine;

public class AIMortarWalkerController : AIController
{
	public float HorzinotalCursorMovementPerRelativeRotation;

	public MinMaxRange WaitBetweenAttacks;

	public MinMaxRange AimTimeBeforeAttack;

	public Vector3 RandomAimError;

	public float TargetDistanceBuffer = 1f;

	public bool UsePredictiveAiming;

	public float WaitBetweenAimMeasurements;

	public MinMaxRange StrafeDuration;

	public MinMaxRange WaitbetweenStrafes;

	public bool AllowStrafing;

	public bool AllowMovingTowardsPlayer;

	public MinMaxRange TargetDistanceToPlayer;

	public MinMaxRange TimeToStayAtTargetDistance;

	private Character _character;

	private MortarWalker _mortarWalker;

	private Transform _playerTransform;

	private float _nextAttack;

	private float _nextStartAim;

	private Vector3 _aimOffset;

	private float _lastAimTime;

	private Vector3 _lastPlayerPosition;

	private Vector3 _estimatedPlayerVelocity;

	private Vector3 _randomAimErrorAppliedToThisAim;

	private float _startStrafe;

	private float _endStrafe;

	private bool _strafeRight;

	private float _targetDistanceToPlayer;

	private float _timeToPickNewTargetDistance;

	private void OnEnable()
	{
		_character = GetComponent<Character>();
		_mortarWalker = GetComponent<MortarWalker>();
		_nextAttack = Time.time + WaitBetweenAttacks.GetRandomValue();
		// Aiming begins a random aim time before the attack. For example, an attack at now+4 with
		// 1.5 of aim starts aiming at now+2.5. If the aim time is longer than the wait, the aim
		// start is already in the past, so aiming begins at once.
		_nextStartAim = _nextAttack - AimTimeBeforeAttack.GetRandomValue();
		_aimOffset = Vector3.zero;
		_estimatedPlayerVelocity = Vector3.zero;
		// Starting the sample clock now makes the first velocity sample cover at least
		// WaitBetweenAimMeasurements. If no player exists yet, _lastPlayerPosition keeps whatever
		// value it held before.
		_lastAimTime = Time.time;
		Transform playerTransform = Singleton<CharacterTracker>.Instance.GetPlayerTransform();
		if (playerTransform != null)
		{
			_lastPlayerPosition = playerTransform.position;
		}
		// Each axis is drawn uniformly from minus to plus the matching RandomAimError component.
		// The error is added to the measured player movement, so it skews the estimated velocity
		// rather than the aim point, and it only matters with predictive aiming.
		_randomAimErrorAppliedToThisAim = new Vector3(Random.Range(-RandomAimError.x, RandomAimError.x), Random.Range(-RandomAimError.y, RandomAimError.y), Random.Range(-RandomAimError.z, RandomAimError.z));
		scheduleNextStrafe();
		_targetDistanceToPlayer = TargetDistanceToPlayer.GetRandomValue();
		_timeToPickNewTargetDistance = Time.time + TimeToStayAtTargetDistance.GetRandomValue();
	}

	private void scheduleNextStrafe()
	{
		_startStrafe = Time.time + WaitbetweenStrafes.GetRandomValue();
		// The integer Range excludes its upper bound, so this is 0 or 1: an even chance of
		// strafing either way.
		_strafeRight = Random.Range(0, 2) == 0;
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
			// Releases attack while there is no player, so no press stays held until one appears.
			_character.SetAttackKeyDown(false);
			return;
		}
		// This is an offset from the walker to the player, not a world position; getFireVelocity
		// takes it in the same form.
		Vector3 targetPosition = _playerTransform.position + _aimOffset - base.transform.position;
		float targetRange = targetPosition.magnitude;
		float targetRotationY = WorldQueries.GetRotationYFromDirection(targetPosition);
		// DeltaAngle returns the signed shortest gap in -180..180. For example, facing 350 with a
		// target at 10 gives 20. Because the cursor input is proportional to this gap, turning
		// slows as the walker lines up.
		float relativeRotation = Mathf.DeltaAngle(base.transform.eulerAngles.y, targetRotationY);
		_character.SetHorizontalCursorMovement(relativeRotation * HorzinotalCursorMovementPerRelativeRotation);
		// After _startStrafe the chosen side key is pressed every frame. Once _endStrafe passes,
		// the next strafe is scheduled from the current time.
		if (AllowStrafing && Time.time > _startStrafe)
		{
			if (_strafeRight)
			{
				_character.SetRightKeyDown(true);
			}
			else
			{
				_character.SetLeftKeyDown(true);
			}
			if (Time.time > _endStrafe)
			{
				scheduleNextStrafe();
			}
		}
		if (AllowMovingTowardsPlayer)
		{
			// The buffer makes a dead band. With a target of 10 and a buffer of 1, the walker
			// moves forward beyond 11, backs off below 9, and does neither in between. Backing off
			// also waits until _endStrafe has passed.
			if (targetRange > _targetDistanceToPlayer + TargetDistanceBuffer)
			{
				_character.SetUpKeyDown(true);
			}
			else if (targetRange < _targetDistanceToPlayer - TargetDistanceBuffer && Time.time > _endStrafe)
			{
				_character.SetDownKeyDown(true);
			}
			if (Time.time > _timeToPickNewTargetDistance)
			{
				_targetDistanceToPlayer = TargetDistanceToPlayer.GetRandomValue();
				_timeToPickNewTargetDistance = Time.time + TimeToStayAtTargetDistance.GetRandomValue();
			}
		}
		// Velocity is the displacement since the last sample, plus this shot's error, divided by
		// the elapsed time. For example, moving (3,0,0) over 0.5 s with zero error gives (6,0,0).
		// Because the error is fixed, a longer interval shrinks its effect on the velocity.
		if (UsePredictiveAiming && Time.time > _lastAimTime + WaitBetweenAimMeasurements)
		{
			float t = Time.time - _lastAimTime;
			Vector3 movement = _playerTransform.position - _lastPlayerPosition + _randomAimErrorAppliedToThisAim;
			_estimatedPlayerVelocity = movement / t;
			_lastPlayerPosition = _playerTransform.position;
			_lastAimTime = Time.time;
		}
		// There are three phases. Before _nextStartAim attack is released; until _nextAttack the
		// walker aims; after that it fires once and reschedules.
		if (!(Time.time > _nextStartAim))
		{
			_character.SetAttackKeyDown(false);
		}
		else if (Time.time < _nextAttack)
		{
			if (UsePredictiveAiming)
			{
				float fireVelocityHorizontal = getFireVelocityHorizontal(targetPosition);
				// Flight time is estimated as the full range, including height, divided by
				// horizontal launch speed. For example, a range of 20 at 10 per second gives 2 s,
				// so the target moves ahead by twice the estimated velocity.
				float timeToImpact = targetRange / fireVelocityHorizontal;
				targetPosition += _estimatedPlayerVelocity * timeToImpact;
				targetRange = targetPosition.magnitude;
				// After leading the shot, the heading is measured from transform.forward instead
				// of eulerAngles.y.
				float facingRotationY = WorldQueries.GetRotationYFromDirection(base.transform.forward);
				targetRotationY = WorldQueries.GetRotationYFromDirection(targetPosition);
				relativeRotation = Mathf.DeltaAngle(facingRotationY, targetRotationY);
			}
			_mortarWalker.RotateHeadTowards(relativeRotation);
			_mortarWalker.SetProjectileVelocity(getFireVelocity(targetPosition));
		}
		else
		{
			_character.SetAttackKeyDown(true);
			_nextAttack = Time.time + WaitBetweenAttacks.GetRandomValue();
			// The next aim start is kept at least 0.5 s away, so next frame falls in the first
			// phase and the attack press lasts one frame. For example, a wait of 1 with an aim of
			// 2 gives an aim start of now-1, which is clamped to now+0.5.
			_nextStartAim = Mathf.Max(_nextAttack - AimTimeBeforeAttack.GetRandomValue(), Time.time + 0.5f);
			_randomAimErrorAppliedToThisAim = new Vector3(Random.Range(-RandomAimError.x, RandomAimError.x), Random.Range(-RandomAimError.y, RandomAimError.y), Random.Range(-RandomAimError.z, RandomAimError.z));
		}
	}

	/// <summary>
	/// Solves the projectile formula y = x·tanθ − g·x²/(2v²cos²θ) for v, with x the horizontal
	/// distance and y the height from the fire point. For example, g = 9.81, x = 10, θ = 45° and y
	/// = 0 give a gap of 10, sqrt(49.05) ≈ 7.0, then 7.0 / 0.707 ≈ 9.9. Both 0.01 floors stop
	/// division by zero.
	/// </summary>
	private float getFireVelocity(Vector3 playerPositionDiff)
	{
		Vector3 fireToTarget = base.transform.position + playerPositionDiff - _mortarWalker.GetFirePosition();
		float horizontalDistance = Mathf.Sqrt(fireToTarget.x * fireToTarget.x + fireToTarget.z * fireToTarget.z);
		Vector3 fireDirection = _mortarWalker.GetFireDirection();
		Vector3 fireDirectionFlat = new Vector3(fireDirection.x, 0f, fireDirection.z);
		float launchAngle = Mathf.Atan2(fireDirection.y, fireDirectionFlat.magnitude);
		float launchLineGap = Mathf.Abs(horizontalDistance * Mathf.Tan(launchAngle) - fireToTarget.y);
		if (launchLineGap == 0f)
		{
			launchLineGap = 0.01f;
		}
		float cosLaunchAngle = Mathf.Abs(Mathf.Cos(launchAngle));
		if (cosLaunchAngle == 0f)
		{
			cosLaunchAngle = 0.01f;
		}
		return Mathf.Sqrt(0.5f * Physics.gravity.magnitude * horizontalDistance * horizontalDistance / launchLineGap) / cosLaunchAngle;
	}

	private float getFireVelocityHorizontal(Vector3 playerPositionDiff)
	{
		Vector3 fireDirection = _mortarWalker.GetFireDirection();
		Vector3 fireDirectionFlat = new Vector3(fireDirection.x, 0f, fireDirection.z);
		float launchAngle = Mathf.Atan2(fireDirection.y, fireDirectionFlat.magnitude);
		// This is the horizontal part of the launch speed: the speed times the cosine of the
		// launch angle.
		return getFireVelocity(playerPositionDiff) * Mathf.Abs(Mathf.Cos(launchAngle));
	}
}
