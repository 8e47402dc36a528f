/*
 * Base component for every fighter: it holds per-frame input flags that external controllers write
 * through the Set methods, and it registers with and reports to CharacterTracker across its
 * lifetime. Awake prepares the cursor-sample buffer and damage records before Start registers the
 * character. Kill runs onDeath only once, and onDeath turns the body into a physics object,
 * notifies the tracker and any AIController, and marks the object for garbage collection. Damage
 * is counted once per attack ID, and causes hit-slowdown and camera shake near the player.
 */
using System.Collections.Generic;
using UnityEngine;

public class Character : MonoBehaviour
{
	public EnemyType CharacterType;

	public string CharacterName;

	public Sprite CharacterPortraitSprite;

	public bool IsPlayer;

	public bool IsNeutral;

	public int NumFramesToSumCursorMovements;

	public float MaxSpeed;

	public float MaxLegsRotation;

	public string SpawnID;

	public int SpawnCost;

	public Transform NameTagAttachOverride;

	protected bool _downKeyDown;

	protected bool _upKeyDown;

	protected bool _leftKeyDown;

	protected bool _rightKeyDown;

	protected float _horizontalCursorMovement;

	protected float _verticalCursorMovement;

	protected bool _jumpKeyDown;

	protected bool _attackKeyDown;

	protected bool _attackKeyUp;

	protected bool _attackKeyHeld;

	protected bool _secondAttackKeyDown;

	protected bool _secondAttackKeyUp;

	protected bool _secondAttackKeyHeld;

	protected bool _jetpackKeyDown;

	protected float _scrollWheelDelta;

	/// <summary>
	/// Holds NumFramesToSumCursorMovements samples, all starting at zero, indexed by
	/// _horizontalMeasurementIndex.
	/// </summary>
	protected List<float> _horizontalCursorMovements;

	protected int _horizontalMeasurementIndex;

	protected bool _isAlive;

	protected Vector3 _temporaryVelocity;

	protected float _distanceLeftToKnockBack;

	protected Dictionary<MechBodyPartType, bool> _damagedBodyParts;

	/// <summary>
	/// Records each attack ID that has already damaged this character, so multi-part hits from one
	/// attack count once.
	/// </summary>
	protected Dictionary<int, bool> _damagedByAttackIDs;

	protected Vector3 _spawnPosition;

	protected Character _killer;

	protected virtual void Awake()
	{
		_isAlive = true;
		_horizontalCursorMovements = new List<float>();
		// With NumFramesToSumCursorMovements at zero or below, the buffer stays empty.
		for (int i = 0; i < NumFramesToSumCursorMovements; i++)
		{
			_horizontalCursorMovements.Add(0f);
		}
		_horizontalMeasurementIndex = 0;
		_damagedBodyParts = new Dictionary<MechBodyPartType, bool>();
		_damagedByAttackIDs = new Dictionary<int, bool>();
	}

	protected virtual void Start()
	{
		Singleton<CharacterTracker>.Instance.TrackLivingCharacter(this);
	}

	protected virtual void OnDestroy()
	{
		Singleton<CharacterTracker>.Instance.OnCharacterDestroyed(this);
	}

	protected virtual void Update()
	{
		if (!IsAlive())
		{
			return;
		}
	}

	public bool IsAlive()
	{
		return _isAlive;
	}

	/// <summary>
	/// The alive check makes repeat calls no-ops, so onDeath and the tracker's death report happen
	/// once per character.
	/// </summary>
	public void Kill(Character killer)
	{
		if (IsAlive())
		{
			_isAlive = false;
			onDeath(killer);
		}
	}

	protected virtual void onDeath(Character killer)
	{
		_killer = killer;
		// Releasing every constraint and turning on gravity lets the body fall and tumble freely
		// after death.
		GetComponent<Rigidbody>().constraints = RigidbodyConstraints.None;
		GetComponent<Rigidbody>().useGravity = true;
		Singleton<CharacterTracker>.Instance.OnCharacterDied(this, killer);
		// Assumes GarbageTarget and Rigidbody are present; the AIController is optional.
		GetComponent<GarbageTarget>().State = GarbageState.ReadyToCollect;
		AIController aiController = GetComponent<AIController>();
		if (aiController != null)
		{
			aiController.OnDeath();
		}
	}

	/// <summary>
	/// Returns the signed yaw, in degrees, that turns the body toward the move direction, limited
	/// to plus or minus MaxLegsRotation. Forward and side movement take priority over backward
	/// movement, and backward movement aims the body opposite the direction of travel. Example:
	/// facing 0 while moving back along 170 gives a target of 350, so DeltaAngle returns -10.
	/// Facing 350 while moving forward along 20 gives 30, which a MaxLegsRotation of 25 clamps to
	/// 25. With no movement the result is 0.
	/// </summary>
	protected float getRotationDiffFromMove(bool movedThisFrame, bool isMovingBack, bool isMovingForward, bool isMovingLeft, bool isMovingRight, Vector3 moveDirection)
	{
		float rotationDiff = 0f;
		if (movedThisFrame && (isMovingForward || isMovingLeft || isMovingRight))
		{
			float rotationYFromDirection = WorldQueries.GetRotationYFromDirection(moveDirection);
			rotationDiff = Mathf.DeltaAngle(transform.eulerAngles.y, rotationYFromDirection);
		}
		else if (movedThisFrame && isMovingBack)
		{
			float rotationYFromDirection = WorldQueries.GetRotationYFromDirection(moveDirection);
			rotationDiff = Mathf.DeltaAngle(transform.eulerAngles.y, rotationYFromDirection + 180f);
		}
		else
		{
			rotationDiff = 0f;
		}
		if (rotationDiff > 180f)
		{
			rotationDiff -= 360f;
		}
		if (rotationDiff < -180f)
		{
			rotationDiff += 360f;
		}
		rotationDiff = Mathf.Min(MaxLegsRotation, rotationDiff);
		rotationDiff = Mathf.Max(-MaxLegsRotation, rotationDiff);
		return rotationDiff;
	}

	public virtual void OnBodyPartsDamaged(MechBodyPart damagedBodyPart, List<MechBodyPart> disconnectedBodyParts, Vector3 impactDirection, int attackID, bool knockbackOnImpact, Character damageOrigin)
	{
		// The attack is recorded before any effects, so later body parts hit by the same attack ID
		// return here.
		if (!IsAlive() || _damagedByAttackIDs.ContainsKey(attackID))
		{
			return;
		}
		_damagedByAttackIDs[attackID] = true;
		// Only the player, or characters within 20 units of the player, trigger the 0.7 time scale
		// for 0.3 s and a 0.15 camera shake over 0.3 s.
		if (IsPlayer || Singleton<CharacterTracker>.Instance.GetDistanceToPlayer(transform.position) < 20f)
		{
			Singleton<TimeManager>.Instance.SetTimeScaleForSeconds(0.7f, 0.3f);
			Singleton<PlayerCameraMover>.Instance.ShakeCamera(0.15f, 0.3f);
		}
	}

	public void SetDownKeyDown(bool value)
	{
		_downKeyDown = value;
	}

	public void SetUpKeyDown(bool value)
	{
		_upKeyDown = value;
	}

	public void SetLeftKeyDown(bool value)
	{
		_leftKeyDown = value;
	}

	public void SetRightKeyDown(bool value)
	{
		_rightKeyDown = value;
	}

	public void SetJumpKeyDown(bool value)
	{
		_jumpKeyDown = value;
	}

	public void SetAttackKeyDown(bool value)
	{
		_attackKeyDown = value;
	}

	public void SetAttackKeyUp(bool value)
	{
		_attackKeyUp = value;
	}

	public void SetAttackKeyHeld(bool value)
	{
		_attackKeyHeld = value;
	}

	public void SetSecondAttackKeyDown(bool value)
	{
		_secondAttackKeyDown = value;
	}

	public void SetSecondAttackKeyUp(bool value)
	{
		_secondAttackKeyUp = value;
	}

	public void SetSecondAttackKeyHeld(bool value)
	{
		_secondAttackKeyHeld = value;
	}

	public void SetVerticalCursorMovement(float value)
	{
		_verticalCursorMovement = value;
	}

	public void SetHorizontalCursorMovement(float value)
	{
		_horizontalCursorMovement = value;
	}

	public void SetJetPackKeyDown(bool value)
	{
		_jetpackKeyDown = value;
	}

	public void SetScrollWheelDelta(float value)
	{
		_scrollWheelDelta = value;
	}

	public void SetSpawnPosition(Vector3 spawnPosition)
	{
		_spawnPosition = spawnPosition;
	}

	public Vector3 GetSpawnPosition()
	{
		return _spawnPosition;
	}

	public Character GetKiller()
	{
		return _killer;
	}

	/// <summary>
	/// Teams are decided by the two flags together; for example, a neutral non-player and a hostile
	/// non-player differ on IsNeutral and so are on different teams.
	/// </summary>
	public bool IsOnSameTeam(Character character)
	{
		return IsPlayer == character.IsPlayer && IsNeutral == character.IsNeutral;
	}
}
