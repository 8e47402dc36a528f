/*
 * Flies an arrow that cuts with its blade area and can home on enemies. StartFlying arms the blade
 * with the shooter immune, a deflection rearms it without immunity and ends homing, and
 * SetInactive disarms it. After SetSeekTargetAtSpeed, FixedUpdate picks an enemy inside a 45
 * degree cone, turns toward it by a fixed angle per step in yaw and pitch, and rebuilds the
 * velocity from the new facing.
 */
using UnityEngine;

public class ArrowProjectile : Projectile
{
	public BladeCutArea BladeCutArea;
	public Transform BladeTransform;

	private bool _isSeekingTarget;
	private float _seekTargetSpeed;
	private Character _targetCharacter;

	/// <summary>
	/// Time.time before which no new target search runs; set 0.5 s ahead when a search finds
	/// nothing, so searches are not repeated every physics step.
	/// </summary>
	private float _timeToTryToFindNextTarget;

	public override void SetInactive()
	{
		base.SetInactive();
		BladeCutArea.SetDamageActive(false);
		_targetCharacter = null;
		_isSeekingTarget = false;
	}

	public override void StartFlying(Vector3 startPosition, Vector3 flyDirection, bool makeFlyBySound, Character owner)
	{
 		base.StartFlying(startPosition, flyDirection, makeFlyBySound, owner);
		BladeCutArea.SetDamageActive(true);
		BladeCutArea.SetImmuneCharacter(owner);
		BladeCutArea.SetDamageOrigin(owner);
	}

	protected override void OnProjectileDeflected()
	{
		BladeCutArea.ClearVolumesTouched();
		BladeCutArea.TemporarilyDisableCutting(0.05f);
		// Removing immunity lets the deflected arrow cut its own shooter.
		BladeCutArea.SetImmuneCharacter(null);
		BladeCutArea.SetDamageOrigin(_owner);
		_isSeekingTarget = false;
	}

	public void SetBladeWidth(float scale)
	{
		// Scale 4 gives (4, 1, 2) and scale 1 gives (1, 1, 1): z grows at half the rate of x but
		// never drops below 1.
		BladeTransform.localScale = new Vector3(scale, 1, Mathf.Max(1, 0.5f * scale));
	}

	public void SetSeekTargetAtSpeed(float seekSpeed)
	{
		_isSeekingTarget = true;
		_seekTargetSpeed = seekSpeed;
	}

	protected override void FixedUpdate()
	{
		base.FixedUpdate();

		if (!_isFlying)
		{
			return;
		}

		if (_isSeekingTarget)
		{
			if (_targetCharacter == null || !_targetCharacter.IsAlive())
			{
				if (Time.time > _timeToTryToFindNextTarget)
				{
					_targetCharacter = Singleton<CharacterTracker>.Instance.GetEnemyAtClosestAngleInDirection(
						_owner, 
						transform,
						45);
					if (_targetCharacter == null)
					{
						_timeToTryToFindNextTarget = Time.time + 0.5f;
					}
				}
			}
			else
			{
				// Compute the vector from the bullet to the target.
				Vector3 dirFromArrowToTarget = _targetCharacter.transform.position - transform.position;

				// If the target is close to horizontal, just make it horizontal.  Otherwise aim at the chest.
				dirFromArrowToTarget.y += 1.4f;
				// With the 1.4 raise, a target 1.2 below the arrow gives y = 0.2, which is under
				// 0.3, so the arrow flies level.
				if (Mathf.Abs(dirFromArrowToTarget.y) < 0.3f)
				{
					dirFromArrowToTarget.y = 0.0f;
				}
				
				// Compute the angle between the player the target.
				float yRotationTargetCharacter = WorldQueries.GetRotationYFromDirection(dirFromArrowToTarget);
				float rotationYDiff = Mathf.DeltaAngle(transform.eulerAngles.y, yRotationTargetCharacter);

				float rotationOffsetUp = Mathf.DeltaAngle(transform.eulerAngles.x, WorldQueries.GetRotationXFromDirection(dirFromArrowToTarget));

				// If the angle is greater than some threshold, then stop seeking
				if (Mathf.Abs(rotationYDiff) > 45.0f)
				{
					_targetCharacter = null;
					return;
				}

				// Otherwise rotate the projectile towards the target

				float adjustToHorizontal = 0.0f;
				if (rotationYDiff > 0.0f)
				{
					// The step ignores how far off the target is: a seek speed of 90 with a 0.02 s
					// fixed step turns 1.8 degrees per step.
					adjustToHorizontal = _seekTargetSpeed * Time.fixedDeltaTime;
				}
				else if (rotationYDiff < 0.0f)
				{
					adjustToHorizontal = -_seekTargetSpeed * Time.fixedDeltaTime;
				}
				
				float adjustToVertical = 0.0f;
				if (rotationOffsetUp > 0.0f)
				{
					adjustToVertical = _seekTargetSpeed * Time.fixedDeltaTime;
				}
				else if (rotationOffsetUp < 0.0f)
				{
					adjustToVertical = -_seekTargetSpeed * Time.fixedDeltaTime;
				}

				transform.RotateAround(transform.position, Vector3.up, adjustToHorizontal);

				// Pitch turns about the horizontal axis perpendicular to the bearing to the
				// target.
				Vector3 axis = WorldQueries.GetDirectionFromYRotation((yRotationTargetCharacter + 90.0f));
				transform.RotateAround(transform.position, axis, adjustToVertical);

				_velocity = transform.forward * VelocityMagnitude;
			}
		}
	}
}
