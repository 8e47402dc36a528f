/*
 * Drives one mech character, either the player or an AI, from per-frame input flags inherited from
 * Character. Update turns those flags into a move direction, camera tilt and yaw, kicks, melee
 * swings and bow draws, then clears the one-shot flags so each press acts once. FixedUpdate moves
 * the character by writing transform.position directly from _moveDirection, the decaying
 * _temporaryVelocity knockback and jetpack thrust, and drains energy for the jetpack and
 * slow-motion aiming. Physics, probe and animation callbacks flip shared state such as _isFalling,
 * _isOnFloorFromKick, _isKicking and _isUnbalanced, which Update and FixedUpdate then read. Awake
 * builds the model, Start must run before weapon changes apply, and upgrades are reapplied on
 * every UpgradeCompleted event.
 */
using UnityEngine;
using System.Collections.Generic;

public class FirstPersonMover : Character 
{
	public float AttackSpeed;
	public float CursorRotationSpeedHorizontal;
	public float CursorRotationSpeedVertical;
	public float CollisionRadius;

    public float VelocityKnockbackOnImpact;
    public float DistanceToKnockback;
    public float HorizontalMovementRequiredForSideStrike = 0.1f;
    public float RotationForSideStrike = 15;
    /// <summary>
    /// Degrees of roll added around a nocked arrow's local z axis per unit of scroll wheel delta,
    /// used only while an arrow is held.
    /// </summary>
    public float ArrowRotationPerScrollWheelDelta;

    public float BaseAnimatorRunSpeed = 2;

    public CharacterModel CharacterModelPrefab;
	public Transform CameraHolderTransform;
    public Animator CameraHolderAnimator;

    public Camera PlayerCamera;

	/// <summary>
	/// Bounds in signed degrees. Update wraps the camera's x angle into -180..180 before it clamps
	/// to this range, so a downward look limit is negative here, not near 360.
	/// </summary>
	public float MinCameraTilt;
	public float MaxCameraTilt;

	/// <summary>
	/// Assigned straight to the rigidbody velocity by TriggerJump, replacing any velocity the body
	/// already had rather than adding to it.
	/// </summary>
	public Vector3 JumpVelocity;

    /// <summary>
    /// Recoil speed of the kicker after a kick lands. KickedVelocityMagnitude is the launch speed
    /// given to a kicked character (scaled by the kicker's KickPower) and to kicked garbage.
    /// </summary>
    public float KickVelocityMagnitude;
    public float KickedVelocityMagnitude;

    public float MaxDistanceToKick;
    /// <summary>
    /// Base time a kicked character stays down. SendFalling passes it through the GetUp upgrade
    /// before adding it to Time.time.
    /// </summary>
    public float KickedTimeToStayDown;

    /// <summary>
    /// Per-degree and per-second rates that push _hammerIdleRight toward 0 or 1 while the hammer is
    /// held; positive rotation or right movement raises the value.
    /// </summary>
    public float HammerIdleRightFractionPerRotation;
    public float HammerIdleRightFractionPerMoveRight;

	/// <summary>
	/// Set in Update from this frame's input. _isMovingRight and _isMovingLeft are true only for
	/// pure strafing, when neither forward nor back is held.
	/// </summary>
	private bool _isMoving;
	private bool _isMovingForward;
	private bool _isMovingBack;
	private bool _isMovingRight;
	private bool _isMovingLeft;
	private bool _isJumping;
    private bool _isKicking;
    private bool _isFalling;
    /// <summary>
    /// _isOnFloorFromKick is set by SendFalling and stays true until a get-up roll finishes.
    /// _isGettingUpFromKick stops a second roll from starting and stops hit reactions while the
    /// roll plays.
    /// </summary>
    private bool _isOnFloorFromKick;
    private bool _isGettingUpFromKick;
	private bool _isAirCleaving;
    private bool _isGrabbedByGarbageBot;

	/// <summary>
	/// Normalized each Update, so it is either zero or unit length. FixedUpdate scales it by speed.
	/// </summary>
	private Vector3 _moveDirection;
	private float _moveSpeedMultiplier;

	/// <summary>
	/// Last local y of the model's floor collider. FixedUpdate compares against it to lift the root
	/// when the collider drops.
	/// </summary>
	private float _lastFloorColliderY;
	/// <summary>
	/// Lets OnStruckOpponent handle each attack ID once, even when one swing reports several hits.
	/// </summary>
	private int _lastAttackIDThatLanded = -1;

    private bool _struckForwardRightLastTime;
    private ArrowProjectile _nockedArrow;

    private bool _isUnbalanced;

    /// <summary>
    /// Absolute Time.time marks: the earliest moment a get-up roll is allowed, and the moment
    /// FixedUpdate starts applying _temporaryVelocity. The second mark delays the push of a roll
    /// until its animation is under way.
    /// </summary>
    private float _timeToRecoverFromKick;
    private float _timeToEngageTemporaryVelocity;

    /// <summary>
    /// Absolute time until which playImpactReactAnimation does nothing, so the bow-to-sword switch
    /// animation is not cut off.
    /// </summary>
    private float _hitReactionsDisabledUntil;

    private WeaponType _currentWeapon;
    /// <summary>
    /// Holds a weapon request made before Start has created _equippedWeapons. Start applies it and
    /// resets the field to None.
    /// </summary>
    private WeaponType _currentWeaponToInitialize;
    private WeaponModel _currentWeaponModel;

    /// <summary>
    /// Null until Start. SetEquippedWeaponType uses that null to detect calls made before Start.
    /// Starts with only the sword; refreshUpgrades adds the bow and hammer.
    /// </summary>
    private List<WeaponType> _equippedWeapons;
    
    private CharacterModel _characterModel;
	private EnergySource _energySource;
	private UpgradeCollection _upgradeCollection;

    private float _originalSwordBlockAreaScale;

    private SwordBlockArea _swordBlockArea;

    private Transform _cameraLookAtTarget;
    private float _cameraLookAtSpeedMultiplier;

    private float _lastAttackTime;

    private Transform _playerCameraParent;

    private float _timeBowDrawStarted;

    private WorldAudioSource _bowDrawSound;

    private float _lastJumpTime;

    /// <summary>
    /// Running sum of yaw applied from cursor movement. It decays toward zero each Update, so it
    /// reflects only recent turning.
    /// </summary>
    private float _rotatedYSwingSum;

    private float _cameraRotationOffset;

    private FacingDirection _kickDirection;

    private bool _isJetpackEngaged;
    /// <summary>
    /// Energy still owed by the current jetpack burst. When it reaches zero, FixedUpdate either
    /// starts a new burst or disengages the jetpack.
    /// </summary>
    private float _jetpackEnergyLeftToDrain;

    private bool _isSlowMoAiming;
    private float _slowMoAimEnergyDrain;

    /// <summary>
    /// Blend value kept within 0..1 and mirrored to the upper animator's HammerIdleRight float.
    /// </summary>
    private float _hammerIdleRight;

	/// <summary>
	/// Creates the model under this root with an identity local transform, so the model follows the
	/// root exactly. Caches components and sets neutral multipliers before any Update runs.
	/// </summary>
	protected override void Awake()
	{
		base.Awake();

        _characterModel = Instantiate(CharacterModelPrefab);
		_characterModel.transform.SetParent(transform, false);
		_characterModel.transform.localPosition = Vector3.zero;
        _characterModel.transform.localEulerAngles = Vector3.zero;
        _characterModel.transform.localScale = Vector3.one;
        _characterModel.SetOwner(this);
        _characterModel.CreateKickProbes();
        _moveSpeedMultiplier = 1;

        _lastFloorColliderY = _characterModel.FloorCollider.localPosition.y;

        // The floor trigger probe is parented beside the floor collider and given this mover and
        // that collider, which lets it report floor contact.
        if (_characterModel.FloorCollider != null)
        {
            FloorTriggerProbe floorTriggerProbe = Instantiate<FloorTriggerProbe>(Singleton<EnemyFactory>.Instance.FloorTriggerProbePrefab);
            floorTriggerProbe.transform.SetParent(_characterModel.FloorCollider.parent, true);
            floorTriggerProbe.Initialize(this, _characterModel.FloorCollider.GetComponent<Collider>());
        }

		_energySource = GetComponent<EnergySource>();
		_upgradeCollection = GetComponent<UpgradeCollection>();

        _cameraLookAtSpeedMultiplier = 1;

        if (PlayerCamera != null)
        {
            // Remembers the camera's original parent so MovePlayerCameraBack can return the camera
            // after ReparentCamera moved it.
            _playerCameraParent = PlayerCamera.transform.parent;
        }
	}

	/// <summary>
	/// Order matters here. Upgrades are initialized before refreshUpgrades reads them, the block
	/// area's original scale is captured before any upgrade rescales it, and _equippedWeapons is
	/// created before the deferred weapon is applied.
	/// </summary>
	protected override void Start()
	{
		_upgradeCollection.InitializeUpgrades();

        _swordBlockArea = _characterModel.transform.GetComponentInChildren<SwordBlockArea>();
        _originalSwordBlockAreaScale = _swordBlockArea.transform.localScale.x;

        _equippedWeapons = new List<WeaponType>() { WeaponType.Sword };
        refreshUpgrades();

        if (_currentWeaponToInitialize != WeaponType.None)
        {
            SetEquippedWeaponType(_currentWeaponToInitialize);
            _currentWeaponToInitialize = WeaponType.None;
        }

        // Every upgrade completion reruns refreshUpgrades. OnDestroy removes this listener so the
        // global manager does not call into a destroyed object.
        Singleton<GlobalEventManager>.Instance.AddEventListener<UpgradeDescription>("UpgradeCompleted", onUpgradeCompleted);

        _characterModel.UpperAnimator.SetFloat("AttackSpeed", AttackSpeed);
        base.Start();
    }

    protected override void OnDestroy()
    {
        Singleton<GlobalEventManager>.Instance.RemoveEventListener<UpgradeDescription>("UpgradeCompleted", onUpgradeCompleted);
        base.OnDestroy();
    }

    void onUpgradeCompleted(UpgradeDescription upgrade)
    {
        refreshUpgrades();
    }

    /// <summary>
    /// Reapplies every upgrade effect and can run many times. Weapons are added only if they are
    /// missing and not dropped, and the block area width is always derived from the captured
    /// original scale, so repeated calls do not compound. For example, an original x of 1.2 with
    /// BlockAreaScale 1.5 gives 1.8 on every call.
    /// </summary>
    void refreshUpgrades()
    {
        // Dead characters are skipped, so a bow or hammer dropped at death is not re-added by a
        // later upgrade event.
        if (!IsAlive())
        {
            return;
        }

        if (_energySource != null && IsPlayer)
        {
            _energySource.SetMaxEnergy(_upgradeCollection.GetUpgradedInt(UpgradeType.EnergyCapacity, 1));
            _energySource.SetFillRateMultiplier(_upgradeCollection.GetUpgradedFloat(UpgradeType.EnergyRecharge, 1));
        }

        if (_upgradeCollection.HasUpgrade(UpgradeType.BowUnlock) && !_equippedWeapons.Contains(WeaponType.Bow))
        {
            WeaponModel bowModel = _characterModel.GetWeaponModel(WeaponType.Bow);
            // A dropped bow model is not re-equipped, so losing the left arm keeps the bow
            // unavailable even though the upgrade is still owned.
            if (bowModel != null && !bowModel.IsWeaponDropped())
            {
                _equippedWeapons.Add(WeaponType.Bow);
            }
        }
        if (_upgradeCollection.HasUpgrade(UpgradeType.Hammer) && !_equippedWeapons.Contains(WeaponType.Hammer))
        {
            WeaponModel hammerModel = _characterModel.GetWeaponModel(WeaponType.Hammer);
            if (hammerModel != null && !hammerModel.IsWeaponDropped())
            {
                _equippedWeapons.Add(WeaponType.Hammer);
            }
        }

        // The hammer's uniform scale comes straight from the upgraded float. A value of 1.3 sets
        // every axis of the local scale to 1.3.
        if (_equippedWeapons.Contains(WeaponType.Hammer))
        {
            float mult = _upgradeCollection.GetUpgradedFloat(UpgradeType.Hammer, 1);
            WeaponModel hammer = _characterModel.GetWeaponModel(WeaponType.Hammer);
            if (hammer != null)
            {
                hammer.transform.localScale = mult * Vector3.one;
            }
        }

        BlockSwordsUpgrade blockSwordsUpgrade = _upgradeCollection.GetUpgrade<BlockSwordsUpgrade>(UpgradeType.BlockSwords);
        if (blockSwordsUpgrade != null)
        {
            if (_swordBlockArea != null)
            {
                // Only the x axis is widened. The y and z scales are kept as they are.
                _swordBlockArea.transform.localScale = new Vector3(
                    blockSwordsUpgrade.BlockAreaScale * _originalSwordBlockAreaScale,
                    _swordBlockArea.transform.localScale.y,
                    _swordBlockArea.transform.localScale.z);
            }
        }
    }

	public bool HasUpgrade(UpgradeType upgradeType)
	{
		return _upgradeCollection.HasUpgrade(upgradeType);
	}

	public T GetUpgrade<T>(UpgradeType upgradeType) where T: UpgradeDescription
	{
		return _upgradeCollection.GetUpgrade<T>(upgradeType);
	}

	public EnergySource GetEnergySource()
	{
		return _energySource;
	}

	public bool IsMoving()	
	{
		return _isMoving;
	}

	public bool IsJumping()
	{
		return _isJumping;
	}

    public bool IsJetpackEngaged()
    {
        return _isJetpackEngaged;
    }

    public bool IsOnFloorFromKick()
    {
        return _isOnFloorFromKick;
    }

	public Vector3 GetFacingDirection()
	{
		return CameraHolderTransform.forward;
	}

	public CharacterModel GetCharacterModel()
	{
		return _characterModel;
	}

	/// <summary>
	/// Runs the whole input step for one frame: it ends finished actions, builds movement, handles
	/// the jetpack and turning, jumps, aims the camera, kicks, swings or draws, syncs animator
	/// flags and clears the one-shot input.
	/// </summary>
	protected override void Update()
	{
		base.Update();

		if (!IsAlive() || _characterModel == null)
			return;
        
        // The unbalanced, weapon-damage and kicking states have no timer. They end here once the
        // upper animator is back in one of the three idle states. Without this check, a kick or
        // swing could never be started again.
        if (_isUnbalanced || ((_currentWeaponModel != null && _currentWeaponModel.IsWeaponDamageActive()) || _isKicking))
        {
            AnimatorStateInfo stateInfo = GetCurrentAnimatorStateInfo();
            if (stateInfo.fullPathHash == Animator.StringToHash("Base Layer.Idle.Idle_Sword") ||
                stateInfo.fullPathHash == Animator.StringToHash("Base Layer.Idle.Idle_Bow") ||
                stateInfo.fullPathHash == Animator.StringToHash("Base Layer.Idle.Idle_Hammer"))
            {
                _isUnbalanced = false;
                if (_currentWeaponModel != null)
                {
                    _currentWeaponModel.SetWeaponDamageActive(false);
                }
                _isKicking = false;
            }
        }

		bool isTryingToMove = false;
		_moveDirection = Vector3.zero;

		_isMovingForward = false;
		_isMovingBack = false;
		_isMovingRight = false;
		_isMovingLeft = false;

        // No movement input is read while knocked down, falling or held by a garbage bot. The
        // direction stays zero, and isTryingToMove stays false unless the jetpack branch sets it.
        if (!_isOnFloorFromKick && !_isFalling && !_isGrabbedByGarbageBot)
        {
            // With the jetpack on, forward and back keys are ignored because FixedUpdate already
            // thrusts forward. The character still counts as moving, so strafing is allowed on top
            // of the thrust.
            if (!_isJetpackEngaged)
            {
                if (_upKeyDown)
                {
                    _moveDirection += transform.forward;
                    isTryingToMove = true;
                    _isMovingForward = true;
                }
                else if (_downKeyDown)
                {
                    _moveDirection -= transform.forward;
                    isTryingToMove = true;
                    _isMovingBack = true;
                }
            }
            else
            {
                isTryingToMove = true;
            }

            if (_rightKeyDown)
            {
                _moveDirection += transform.right;
                // Strafe flags are set only when nothing else set isTryingToMove first. With up
                // and right held, _isMovingForward is true and _isMovingRight is false. With right
                // alone, _isMovingRight is true.
                _isMovingRight = !isTryingToMove;
                isTryingToMove = true;
            }
            else if (_leftKeyDown)
            {
                _moveDirection -= transform.right;
                _isMovingLeft = !isTryingToMove;
                isTryingToMove = true;
            }
        }

        // Get-up rolls start only after the stay-down time and only once per knockdown. The key
        // checks are not exclusive, so later branches overwrite earlier ones. With up and right
        // held, the right roll's velocity, distance 10 and 0.8 s win, but the 0.6 s push delay set
        // by the up branch stays in force.
        if (_isOnFloorFromKick && !_isGettingUpFromKick && Time.time > _timeToRecoverFromKick)
        {
            float timeToGetUp = 0;
            if (_upKeyDown || _attackKeyDown)
            {
                _characterModel.PlayUpper("Fallen_RollUp");
                _characterModel.PlayLegs("Fallen_RollUp");
                _temporaryVelocity = transform.forward * 25;
                _distanceLeftToKnockBack = 2;
                _timeToEngageTemporaryVelocity = Time.time + 0.6f;
                _isGettingUpFromKick = true;
                timeToGetUp = 1;
            }
            if (_rightKeyDown)
            {
                _characterModel.PlayUpper("Fallen_RollRight");
                _characterModel.PlayLegs("Fallen_RollRight");
                _isGettingUpFromKick = true;
                _temporaryVelocity = transform.right * 25;
                _distanceLeftToKnockBack = 10;
                timeToGetUp = 0.8f;
            }
            if (_leftKeyDown)
            {
                _characterModel.PlayUpper("Fallen_RollLeft");
                _characterModel.PlayLegs("Fallen_RollLeft");
                _isGettingUpFromKick = true;
                _temporaryVelocity = -transform.right * 25;
                _distanceLeftToKnockBack = 10;
                timeToGetUp = 0.8f;
            }
            if (_downKeyDown)
            {
                _characterModel.PlayUpper("Fallen_RollBack");
                _characterModel.PlayLegs("Fallen_RollBack");
                _isGettingUpFromKick = true;
                _temporaryVelocity = -transform.forward * 25;
                _distanceLeftToKnockBack = 10;
                timeToGetUp = 1;
                _timeToEngageTemporaryVelocity = Time.time + 0.3f;
            }
            if (_isGettingUpFromKick)
            {
                // The flags are cleared by a scheduled callback after the roll time, so the
                // character stays counted as fallen for the whole roll.
                Singleton<DelegateScheduler>.Instance.Schedule(
                    delegate
                    {
                        _isOnFloorFromKick = false;
                        _isGettingUpFromKick = false;
                    },
                    timeToGetUp);
            }
        }


		// A diagonal such as forward plus right has length about 1.414 and becomes unit length, so
		// diagonal movement is not faster. A zero vector stays zero.
		_moveDirection.Normalize();

        // The jetpack starts only on a fresh press while upright and free. A character without an
        // energy source is always allowed. A player without enough energy gets an
        // InsufficientEnergyAttempt event carrying the required amount.
        if (_jetpackKeyDown && !_isJetpackEngaged && !_isFalling && !_isOnFloorFromKick && HasUpgrade(UpgradeType.Jetpack) && !_isGrabbedByGarbageBot)
        {
            JetpackUpgrade jetpackUpgrade = GetUpgrade<JetpackUpgrade>(UpgradeType.Jetpack);
            if (jetpackUpgrade != null)
            {
                if (_energySource == null || _energySource.CanConsume(jetpackUpgrade.MinEnergyToActivate))
                {
                    SetJetpackEngaged(true, jetpackUpgrade);
                }
                else if (IsPlayer)
                {
                    Singleton<GlobalEventManager>.Instance.Dispatch("InsufficientEnergyAttempt", jetpackUpgrade.MinEnergyToActivate);
                }
            }
        }

		// Horizontal cursor movement turns the whole root, not just the camera. Turning is blocked
		// while air-cleaving, and while lying down unless a roll is in progress. A swinging hammer
		// turns at half rate.
		if (_horizontalCursorMovement != 0 && !_isAirCleaving)
		{
            if (!_isOnFloorFromKick || _isGettingUpFromKick)
            {
                float cameraDiffFromCharacter = _horizontalCursorMovement * CursorRotationSpeedHorizontal;
                if (_currentWeapon == WeaponType.Hammer && IsSwingingMeleeWeapon())
                {
                    cameraDiffFromCharacter *= 0.5f;
                }
                transform.localEulerAngles += new Vector3(0, cameraDiffFromCharacter, 0);

                _rotatedYSwingSum += cameraDiffFromCharacter;

                if (_currentWeapon == WeaponType.Hammer)
                {
                    increaseIdleHammerRight(HammerIdleRightFractionPerRotation * cameraDiffFromCharacter);
                }
            }
        }
        // Strafing pushes the hammer idle blend toward 0 or 1 at a rate per second. Walking
        // forward instead eases it back toward 0.5: at 0.9 with deltaTime 0.02 it moves by (0.5 -
        // 0.9) * 0.02 = -0.008.
        if (_currentWeapon == WeaponType.Hammer)
        {
            if (_rightKeyDown || _leftKeyDown)
            {
                float frac = 0;
                if (_rightKeyDown)
                {
                    frac = HammerIdleRightFractionPerMoveRight * Time.deltaTime;
                }
                else if (_leftKeyDown)
                {
                    frac = -HammerIdleRightFractionPerMoveRight * Time.deltaTime;
                }
                increaseIdleHammerRight(frac);
            }
            else if (_isMovingForward)
            {
                increaseIdleHammerRight((0.5f - _hammerIdleRight) * Time.deltaTime);
            }
        }

		// Ring buffer of recent horizontal cursor values. The index wraps to 0 at the list's
		// length, and GetHorizontalCursorMovementSum totals all of its entries.
		_horizontalCursorMovements[_horizontalMeasurementIndex] = _horizontalCursorMovement;
		_horizontalMeasurementIndex++;
		if (_horizontalMeasurementIndex >= _horizontalCursorMovements.Count)
			_horizontalMeasurementIndex = 0;

        // Jumping needs a fresh press while upright, free and not already in a jump. _isJumping is
        // cleared later by OnTouchedFloor.
        if (_jumpKeyDown && !_isOnFloorFromKick && !_isFalling && !_isGrabbedByGarbageBot && !_isJumping)
        {
            TriggerJump(JumpVelocity);
            Singleton<AudioManager>.Instance.PlayClipAtTransform(Singleton<AudioLibrary>.Instance.JumpUp, transform, 0, false, 1);
        }

		// localEulerAngles.x comes back in 0..360, so looking up 10 degrees reads as 350. Wrapping
		// turns that into -10 so the clamp against MinCameraTilt and MaxCameraTilt compares like
		// with like.
		float newTilt = CameraHolderTransform.localEulerAngles.x + _verticalCursorMovement * CursorRotationSpeedVertical;

        if (newTilt > 180)
        {
            newTilt -= 360;
        }
        if (newTilt < -180)
        {
            newTilt += 360;
        }

		newTilt = Mathf.Max(MinCameraTilt, newTilt);
		newTilt = Mathf.Min(MaxCameraTilt, newTilt);

		// Target yaw for the model relative to the root. Later branches override it when movement
		// starts or when falling, lying down, air-cleaving, using the jetpack or kicking.
		float newCameraYaw = getRotationDiffFromMove(isTryingToMove, _isMovingBack, _isMovingForward, _isMovingLeft, _isMovingRight, _moveDirection);

		// Movement follows the root's axes, so the model's own yaw is zeroed when movement starts.
		// Otherwise the legs would keep facing a stale direction.
		if (_isMoving && !isTryingToMove)
		{
			_isMoving = false;
		}
		else if (!_isMoving && isTryingToMove)
		{
			_isMoving = true;

			// In this case the player started moving and uses the camera's forward to determine movement
			// thus we should clear out the character model's rotation
			newCameraYaw = 0;
			_characterModel.transform.localEulerAngles = Vector3.zero;
		}

        if (_isFalling || _isOnFloorFromKick || _isAirCleaving || _isJetpackEngaged)
        {
            newCameraYaw = 0;
            _characterModel.transform.localEulerAngles = Vector3.zero;
        }
        else if (_isKicking)
        {
            // Diagonal kicks turn the model 45 degrees so the kicking leg faces the kick: -45 for
            // back-left and forward-right, and +45 for forward-left and back-right.
            if (_kickDirection == FacingDirection.BackLeft || _kickDirection == FacingDirection.ForwardRight)
            {
                newCameraYaw = -45;
            }
            else if (_kickDirection == FacingDirection.ForwardLeft || _kickDirection == FacingDirection.BackRight)
            {
                newCameraYaw = 45;
            }
            else
            {
                newCameraYaw = 0;
            }
        }

        // The camera holder's yaw eases toward a look-at target, or back to 0 (straight ahead)
        // when no target is set. The step is 4 * dt * remaining angle * multiplier, so with dt
        // 0.02 and 30 degrees left it moves 2.4 degrees.
        float newCameraYawLocal = CameraHolderTransform.localEulerAngles.y;

        float desiredCameraYawLocal = 0;
        
        if (_cameraLookAtTarget != null)
        {
            float lookAtTargetHoriRotation = WorldQueries.GetRotationYFromDirection(_cameraLookAtTarget.position - transform.position);
            desiredCameraYawLocal = Mathf.DeltaAngle(transform.eulerAngles.y, lookAtTargetHoriRotation);
        }

        // When the game is paused, deltaTime is zero. A fixed step keeps the camera easing instead
        // of freezing.
        float deltaTime = Time.timeScale == 0 ? 0.016666668f : Time.deltaTime;
        newCameraYawLocal += 4 * deltaTime * Mathf.DeltaAngle(CameraHolderTransform.localEulerAngles.y, desiredCameraYawLocal) * _cameraLookAtSpeedMultiplier;


        // The model turns a fixed fraction of the remaining angle each frame: 5% normally and 25%
        // while kicking. With 45 degrees left, a normal frame turns 2.25 degrees.
        float turnYawModifier = _isKicking ? 0.25f : 0.05f;
        _characterModel.transform.localEulerAngles += new Vector3(0, Mathf.DeltaAngle(_characterModel.transform.localEulerAngles.y, newCameraYaw) * turnYawModifier, 0);
        // Update cameraholder's rotation.
        CameraHolderTransform.localEulerAngles = new Vector3(newTilt, newCameraYawLocal, 0);

        // The torso takes the camera tilt and cancels the model's yaw, so the upper body faces
        // where the camera looks while the legs turn. The spine copies the legs so they stay
        // attached.
        _characterModel.TorsoTransform.localEulerAngles = new Vector3(newTilt, -_characterModel.transform.localEulerAngles.y, 0);
        _characterModel.SpineTransform.localEulerAngles = _characterModel.LegsTransform.localEulerAngles;
        _characterModel.SpineTransform.localPosition = _characterModel.LegsTransform.localPosition;

        // Decays the swing sum by a factor of (1 - 2 * dt) each frame. At dt 0.02 that is 0.96, so
        // old turning fades within about a second.
        _rotatedYSwingSum *= (1 - Time.deltaTime * 2);

        // Kicks need the KickUnlock upgrade, a fresh second-attack press, no active melee swing
        // and no nocked arrow. Once started, _isKicking blocks further kicks and attacks until the
        // idle check above clears it.
        if (!_isOnFloorFromKick && !_isKicking)
        {
            if (_secondAttackKeyDown && !IsSwingingMeleeWeapon() && HasUpgrade(UpgradeType.KickUnlock) && _nockedArrow == null)
            {
                string suffix = _currentWeapon == WeaponType.Bow ? "_Bow" : "_Sword";

                if (_isJetpackEngaged)
                {
                    _characterModel.PlayLegs("KickJetpackSideLeft");
                    _characterModel.PlayUpper("KickJetpackSideLeft_Sword");
                    _kickDirection = FacingDirection.Forward;
                }
                else
                {
                    // Branches are ordered so that pure sideways keys win first, then forward
                    // diagonals, then back diagonals, then back alone. Anything else, including no
                    // keys or up alone, gives a forward kick. Each branch sets a dash velocity of
                    // 13 and a short distance budget, and records _kickDirection for
                    // getKickVector.
                    if (_leftKeyDown && !_upKeyDown && !_downKeyDown)
                    {
                        _characterModel.PlayLegs("KickSideLeft");
                        _characterModel.PlayUpper("KickSideLeft" + suffix);
                        _temporaryVelocity = -transform.right * 13;
                        _distanceLeftToKnockBack = 1;
                        _kickDirection = FacingDirection.Left;
                    }
                    else if (_rightKeyDown && !_upKeyDown && !_downKeyDown)
                    {
                        _characterModel.PlayLegs("KickSideRight");
                        _characterModel.PlayUpper("KickSideRight" + suffix);
                        _temporaryVelocity = transform.right * 13;
                        _distanceLeftToKnockBack = 1;
                        _kickDirection = FacingDirection.Right;
                    }
                    else if (_rightKeyDown && _upKeyDown && !_downKeyDown)
                    {
                        _characterModel.PlayLegs("KickSideRight");
                        _characterModel.PlayUpper("KickSideRight" + suffix);
                        _temporaryVelocity = (transform.forward + transform.right).normalized * 13;
                        _distanceLeftToKnockBack = 1;
                        _kickDirection = FacingDirection.ForwardRight;
                    }
                    else if (_leftKeyDown && _upKeyDown && !_downKeyDown)
                    {
                        _characterModel.PlayLegs("KickSideLeft");
                        _characterModel.PlayUpper("KickSideLeft" + suffix);
                        _temporaryVelocity = (transform.forward - transform.right).normalized * 13;
                        _distanceLeftToKnockBack = 1;
                        _kickDirection = FacingDirection.ForwardLeft;
                    }
                    else if (_leftKeyDown && _downKeyDown)
                    {
                        _characterModel.PlayLegs("KickSideLeft");
                        _characterModel.PlayUpper("KickSideLeft" + suffix);
                        _temporaryVelocity = (-transform.forward - transform.right).normalized * 13;
                        _distanceLeftToKnockBack = 1;
                        _kickDirection = FacingDirection.BackLeft;
                    }
                    else if (_rightKeyDown && _downKeyDown)
                    {
                        _characterModel.PlayLegs("KickSideRight");
                        _characterModel.PlayUpper("KickSideRight" + suffix);
                        _temporaryVelocity = (-transform.forward + transform.right).normalized * 13;
                        _distanceLeftToKnockBack = 1;
                        _kickDirection = FacingDirection.BackRight;
                    }
                    else if (_downKeyDown)
                    {
                        _characterModel.PlayLegs("KickBackSideRight");
                        _characterModel.PlayUpper("KickSideRight" + suffix);
                        _temporaryVelocity = -transform.forward * 13;
                        _distanceLeftToKnockBack = 0.5f;
                        _kickDirection = FacingDirection.Back;
                    }
                    else
                    {
                        _characterModel.PlayLegs("KickForwardSideLeft");
                        _characterModel.PlayUpper("KickSideLeft" + suffix);
                        _temporaryVelocity = transform.forward * 13;
                        _distanceLeftToKnockBack = 1;
                        _kickDirection = FacingDirection.Forward;
                    }
                }

                Singleton<AudioManager>.Instance.PlayClipAtTransform(Singleton<AudioLibrary>.Instance.KickSwoosh, transform, 0, false, 1);
                _isKicking = true;
            }

            // Melee attacks are blocked while unbalanced. The strike-direction flags are rewritten
            // every frame, so the animator picks a side from the current input when the
            // ReadyStrike swing resolves.
            if (_currentWeapon == WeaponType.Sword || _currentWeapon == WeaponType.Hammer)
            {
                if (!_isUnbalanced)
                {
                    // A new swing needs the previous one to be inactive and a per-weapon cooldown
                    // to have passed. A hammer swing at time 5.0 allows the next one only after
                    // 6.2.
                    if (_attackKeyDown && !_isAirCleaving && _currentWeaponModel != null && !_currentWeaponModel.IsWeaponDamageActive() &&
                        Time.time > _lastAttackTime + getWeaponDisabledTimeAfterCut())
                    {
                        _characterModel.PlayUpper("ReadyStrike");
                        _lastAttackTime = Time.time;
                        Singleton<AudioManager>.Instance.PlayClipAtTransform(Singleton<AudioLibrary>.Instance.BeginSwordSwings, _currentWeaponModel.transform, 0, false, 1);
                        // Attacking in the air with no sideways key and no jetpack turns into an
                        // air cleave. It ends only when OnTouchedFloor calls
                        // stopAirCleavingIfActive.
                        if (_isJumping && !_rightKeyDown && !_leftKeyDown && !_isJetpackEngaged)
                        {
                            _isAirCleaving = true;
                            _characterModel.SetUpperBool("StrikeAirCleave", true);
                        }
                        _struckForwardRightLastTime = !_struckForwardRightLastTime;
                    }

                    // While held by a garbage bot, strikes always go to a side. Cursor direction
                    // picks the side unless a sideways key is held. The right key maps to
                    // StrikeLeft and the left key to StrikeRight.
                    if (_isGrabbedByGarbageBot)
                    {
                        if (!_rightKeyDown && !_leftKeyDown)
                        {
                            _characterModel.SetUpperBool("StrikeRight", _horizontalCursorMovement >= 0);
                            _characterModel.SetUpperBool("StrikeLeft", _horizontalCursorMovement < 0);
                        }
                        else
                        {
                            _characterModel.SetUpperBool("StrikeLeft", _rightKeyDown);
                            _characterModel.SetUpperBool("StrikeRight", _leftKeyDown && !_rightKeyDown);
                        }
                    }
                    else if (_isAirCleaving || (!_rightKeyDown && !_leftKeyDown))
                    {
                        _characterModel.SetUpperBool("StrikeRight", false);
                        _characterModel.SetUpperBool("StrikeLeft", false);
                    }
                    else
                    {
                        // With keys held but no cursor motion, the key picks the mirrored strike.
                        // Otherwise the sign of the cursor motion picks the side. A zero cursor
                        // here never reaches the cursor branch.
                        if (_horizontalCursorMovement == 0)
                        {
                            _characterModel.SetUpperBool("StrikeLeft", _rightKeyDown);
                            _characterModel.SetUpperBool("StrikeRight", _leftKeyDown && !_rightKeyDown);
                        }
                        else
                        {
                            _characterModel.SetUpperBool("StrikeRight", _horizontalCursorMovement > 0);
                            _characterModel.SetUpperBool("StrikeLeft", _horizontalCursorMovement < 0);
                        }
                    }
                }
            }
            else if (_currentWeapon == WeaponType.Bow)
            {
                // Holding or pressing attack with the bow nocks one arrow. Further holding only
                // rolls the nocked arrow with the scroll wheel.
                if (_attackKeyHeld || _attackKeyDown) // Adding the attackKeyDown param just as an extra guard against stupid stuff happening
                {
                    if (_nockedArrow == null)
                    {
                        // Without enough energy no arrow is nocked. The event fires only on the
                        // press frame, so holding the button does not repeat it every frame.
                        if (_energySource != null && !_energySource.CanConsume(Singleton<ProjectileManager>.Instance.ArrowEnergyCost))
                        {
                            if (IsPlayer && _attackKeyDown)
                            {
                                Singleton<GlobalEventManager>.Instance.Dispatch("InsufficientEnergyAttempt", Singleton<ProjectileManager>.Instance.ArrowEnergyCost);
                            }
                        }
                        else
                        {
                            if (_energySource != null)
                            {
                                // Energy is taken when drawing starts, not on release. A too-quick
                                // release refunds it below.
                                _energySource.Consume(Singleton<ProjectileManager>.Instance.ArrowEnergyCost);
                            }

                            _bowDrawSound = Singleton<AudioManager>.Instance.PlayClipAtTransform(Singleton<AudioLibrary>.Instance.BowDraw, _currentWeaponModel.transform, 0, false, 1);
                            _characterModel.PlayUpper("Bow_DrawBack");
                            _characterModel.ArrowHolder.gameObject.SetActive(true);
                            _nockedArrow = Singleton<ProjectileManager>.Instance.CreateInactiveArrow();
                            _nockedArrow.transform.SetParent(_characterModel.ArrowHolder, false);
                            _nockedArrow.transform.localPosition = Vector3.zero;
                            _nockedArrow.transform.localEulerAngles = Vector3.zero;
                            _nockedArrow.SetBladeWidth(_upgradeCollection.GetUpgradedFloat(UpgradeType.ArrowWidth, 1));
                            // With a camera animator present, drawing pushes the character
                            // slightly left (4.5 speed, 1.5 extra distance). Releasing pushes it
                            // back right by the same amount.
                            if (CameraHolderAnimator != null)
                            {
                                _distanceLeftToKnockBack += 1.5f;
                                _temporaryVelocity = -transform.right * 4.5f;
                                CameraHolderAnimator.SetBool("HasNockedArrow", true);
                            }
                            _characterModel.SetUpperBool("HasNockedArrow", true);
                            _timeBowDrawStarted = Time.time;

                            // The AimTime upgrade slows the base time scale and speeds the draw
                            // animation by the inverse, so drawing takes the same real time. A
                            // NewTimeScale of 0.5 gives a draw multiplier of 2.
                            if (IsPlayer)
                            {
                                AimTimeUpgrade aimUpgrade = GetUpgrade<AimTimeUpgrade>(UpgradeType.AimTime);
                                if (aimUpgrade != null)
                                {
                                    _isSlowMoAiming = true;
                                    _slowMoAimEnergyDrain = aimUpgrade.EnergyDrainPerSecond;
                                    Singleton<TimeManager>.Instance.SetBaseTimeScale(aimUpgrade.NewTimeScale);
                                    _characterModel.SetUpperFloat("BowDrawMultiplier", 1 / aimUpgrade.NewTimeScale);

                                    AmplifyColorSwapper swapper = Camera.main.GetComponent<AmplifyColorSwapper>();
                                    if (swapper != null)
                                    {
                                        swapper.SwapColorToTimeSlowed();
                                    }
                                }
                            }
                        }
                    }
                    else if (_scrollWheelDelta != 0)
                    {
                        _nockedArrow.transform.localEulerAngles += new Vector3(0, 0, _scrollWheelDelta * ArrowRotationPerScrollWheelDelta);
                    }
                }
                else if (_attackKeyUp)
                {
                    if (_nockedArrow != null)
                    {
                        // A release too soon after drawing cancels the shot and refunds the
                        // energy. Time.time runs at timeScale, so the limit is scaled by it: at
                        // timeScale 0.5 the game-time limit is 0.1 s, which is still about 0.2
                        // real seconds.
                        if (Time.time - _timeBowDrawStarted < 0.2f * Time.timeScale)
                        {
                            if (_energySource != null)
                            {
                                _energySource.Credit(Singleton<ProjectileManager>.Instance.ArrowEnergyCost);
                            }

                            // Now stop playing the draw sound.
                            if (_bowDrawSound != null && _bowDrawSound.gameObject.activeSelf)
                            {
                                _bowDrawSound.StopPlaying();
                                _bowDrawSound = null;
                            }

                            Destroy(_nockedArrow.gameObject);
                            _nockedArrow = null;
                            _characterModel.SetUpperBool("HasNockedArrow", false);
                            if (CameraHolderAnimator != null)
                            {
                                CameraHolderAnimator.SetBool("HasNockedArrow", false);
                            }
                            if (IsPlayer)
                            {
                                Singleton<GameUIRoot>.Instance.EnergyUI.SetErrorLabelVisible("Hold to draw...");
                            }
                        }
                        else
                        {
                            _characterModel.PlayUpper("Bow_Release");
                            _characterModel.SetUpperBool("HasNockedArrow", false);
                            _characterModel.ArrowHolder.gameObject.SetActive(false);
                            // The arrow leaves the hand's hierarchy but keeps its world pose, so
                            // it flies on its own instead of following the model.
                            _nockedArrow.transform.SetParent(Singleton<LevelSpecificWorldRoot>.Instance.transform, true);
                            Singleton<AudioManager>.Instance.PlayClipAtTransform(Singleton<AudioLibrary>.Instance.BowRelease, _currentWeaponModel.transform, 0, false, 1);
                            _bowDrawSound = null;
                            if (CameraHolderAnimator != null)
                            {
                                // For the first-person camera, the shot starts ahead of the camera
                                // along its forward, at half the camera-to-hand distance. With the
                                // hand 1 unit from the camera, the arrow starts 0.5 units in
                                // front.
                                Vector3 camPos = CameraHolderTransform.GetChild(0).transform.position; // The actual camera for first person.
                                Vector3 camShotPos = camPos + 0.5f * CameraHolderTransform.forward * (_characterModel.ArrowHolder.position - camPos).magnitude;
                                _nockedArrow.StartFlying(camShotPos, CameraHolderTransform.forward, !IsPlayer, this);
                            }
                            else
                            {
                                _nockedArrow.StartFlying(_characterModel.ArrowHolder.position, CameraHolderTransform.forward, !IsPlayer, this);
                            }
                            SingleValueFloatUpgrade seekingArrowsUpgrade = GetUpgrade<SingleValueFloatUpgrade>(UpgradeType.SeekingArrows);
                            if (seekingArrowsUpgrade != null)
                            {
                                _nockedArrow.SetSeekTargetAtSpeed(seekingArrowsUpgrade.Value);
                            }
                            _nockedArrow = null;

                            if (CameraHolderAnimator != null)
                            {
                                _distanceLeftToKnockBack += 1.5f;
                                _temporaryVelocity = transform.right * 4.5f;
                                CameraHolderAnimator.SetBool("HasNockedArrow", false);
                            }
                        }

                        // Reached after both a cancelled and a fired shot, so the slow-motion time
                        // scale and color are restored either way.
                        stopSlowMoAiming();
                    }
                }
            }
        }

        // Pushes this frame's movement flags to both animators. Only forward and back are mirrored
        // to the legs.
        _characterModel.SetUpperBool("IsMoving", _isMoving);
        _characterModel.SetLegsBool("IsMoving", _isMoving);

        _characterModel.SetUpperBool("IsMovingForward", _isMovingForward);
        _characterModel.SetUpperBool("IsMovingBack", _isMovingBack);
        _characterModel.SetUpperBool("IsMovingLeft", _isMovingLeft);
        _characterModel.SetUpperBool("IsMovingRight", _isMovingRight);

        _characterModel.SetLegsBool("IsMovingForward", _isMovingForward);
        _characterModel.SetLegsBool("IsMovingBack", _isMovingBack);

		// Reset input
		_downKeyDown = false;
		_upKeyDown = false;
		_leftKeyDown = false;
		_rightKeyDown = false;
        _jumpKeyDown = false;
        _verticalCursorMovement = 0;
		_horizontalCursorMovement = 0;
        _jetpackKeyDown = false;
	}

    /// <summary>
    /// Cooldown in seconds between melee swings: 0.3 for the sword, 1.2 for the hammer and 0 for
    /// any other weapon.
    /// </summary>
    float getWeaponDisabledTimeAfterCut()
    {
        if (_currentWeapon == WeaponType.Sword)
        {
            return 0.3f;
        }
        if (_currentWeapon == WeaponType.Hammer)
        {
            return 1.2f;
        }
        return 0;
    }

    /// <summary>
    /// Does nothing unless slow-motion aiming is active, so callers such as SendFalling, onDeath
    /// and weapon switching can call it unconditionally.
    /// </summary>
    void stopSlowMoAiming()
    {
        if (_isSlowMoAiming)
        {
            _isSlowMoAiming = false;
            Singleton<TimeManager>.Instance.SetBaseTimeScale(1);
            _characterModel.SetUpperFloat("BowDrawMultiplier", 1);

            AmplifyColorSwapper swapper = Camera.main.GetComponent<AmplifyColorSwapper>();
            if (swapper != null)
            {
                swapper.SwapColorToArena();
            }
        }
    }

    public bool IsAimingBow()
    {
        return _nockedArrow != null;
    }

    /// <summary>
    /// Calls OnTouchedFloor first to clear any jump, fall or air-cleave state, then records
    /// _lastJumpTime. From then on, floor touches within 0.2 s are ignored, so the jump is not
    /// cancelled as soon as it starts.
    /// </summary>
    public void TriggerJump(Vector3 jumpVelocity)
    {
        OnTouchedFloor();
        _isJumping = true;
        _lastJumpTime = Time.time;
        GetComponent<Rigidbody>().velocity = jumpVelocity;
        _characterModel.SetLegsBool("IsJumping", true);
        _characterModel.SetUpperBool("IsJumping", true);
        // The jump animation is skipped when the jetpack is on or the character is down or
        // falling, so those animations are not interrupted.
        if (!_isJetpackEngaged && !_isOnFloorFromKick && !_isFalling)
        {
            _characterModel.PlayLegs("Jump");
        }
    }

    /// <summary>
    /// Applies movement by setting transform.position directly each physics step, rather than
    /// through rigidbody forces. Inside FixedUpdate, Time.deltaTime returns the fixed step.
    /// </summary>
    protected void FixedUpdate()
    {
        if (!IsAlive())
        {
            return;
        }

        // If an animation lowers the floor collider locally, the root is raised by the same amount
        // so the feet stay on the ground. A drop of 0.1 lifts the root by 0.1. Upward collider
        // motion is not compensated.
        float floorColliderPosYDelta = _characterModel.FloorCollider.localPosition.y - _lastFloorColliderY;
        if (floorColliderPosYDelta < 0)
        {
            transform.position += new Vector3(0, -floorColliderPosYDelta, 0);
        }

        _lastFloorColliderY = _characterModel.FloorCollider.localPosition.y;

		// No horizontal movement is applied while falling. The rigidbody's launch velocity from
		// SendFalling carries the body instead.
		if (!_isFalling)
		{
			if (_isMoving || _temporaryVelocity.magnitude > 0 || _isJetpackEngaged)
			{
				// Step length is dt * MaxSpeed * multiplier. With MaxSpeed 10, one damaged leg
				// (multiplier 0.5) and dt 0.02, the step is 0.1 units.
				float moveDistance = Time.deltaTime * MaxSpeed * _moveSpeedMultiplier;

				Vector3 movement = _moveDirection * moveDistance;
				Vector3 desiredPosition = transform.position + movement;

                // Knockback spends a distance budget. Each step subtracts |velocity| * dt, and the
                // push stops once the budget is gone or until the engage time is reached. At speed
                // 25 and dt 0.02, a budget of 2 lasts about four steps.
                if (_distanceLeftToKnockBack > 0 && Time.time > _timeToEngageTemporaryVelocity)
                {
                    _distanceLeftToKnockBack -= _temporaryVelocity.magnitude * Time.deltaTime;
                    desiredPosition += _temporaryVelocity * Time.deltaTime;
                }

                // The jetpack drains energy in bursts. While a burst is owed, energy is taken per
                // step, and running dry disengages the jetpack. When the burst reaches zero,
                // holding the key starts a new burst capped by current energy, and otherwise the
                // jetpack shuts off.
                if (_isJetpackEngaged)
                {
                    JetpackUpgrade jetpackUpgrade = GetUpgrade<JetpackUpgrade>(UpgradeType.Jetpack);
                    desiredPosition += jetpackUpgrade.TravelVelocity * Time.deltaTime * transform.forward;

                    if (_jetpackEnergyLeftToDrain <= 0)
                    {
                        if (_jetpackKeyDown)
                        {
                            _jetpackEnergyLeftToDrain += jetpackUpgrade.EnergyToDrain;
                            if (_energySource != null)
                            {
                                _jetpackEnergyLeftToDrain = Mathf.Min(_energySource.GetCurrentEnergy(), _jetpackEnergyLeftToDrain);
                            }
                        }
                        else
                        {
                            SetJetpackEngaged(false);
                        }
                    }
                    else
                    {
                        float toDrainNow = jetpackUpgrade.EnergyDrainPerSecond * Time.deltaTime;
                        if (_energySource != null)
                        {
                            if (_energySource.CanConsume(toDrainNow))
                            {
                                _energySource.Consume(toDrainNow);
                            }
                            else
                            {
                                // Stop u players out of energy!!!!
                                SetJetpackEngaged(false);
                            }
                        }

                        _jetpackEnergyLeftToDrain -= toDrainNow;
                    }
                }

                transform.position = desiredPosition;

                // Knockback velocity decays by (1 - dt) per step and snaps to zero below 0.05. At
                // dt 0.02, a speed of 25 becomes 24.5.
                _temporaryVelocity *= (1 - Time.deltaTime);
				if (_temporaryVelocity.magnitude < 0.05f)
				{
					_temporaryVelocity = Vector3.zero;
				}
			}
		}

        // Slow-motion aiming costs energy per physics step. If energy runs short, aiming ends and
        // normal time returns.
        if (_isSlowMoAiming)
        {
            float aimEnergyCostThisFrame = _slowMoAimEnergyDrain * Time.fixedDeltaTime;
            if (_energySource.CanConsume(aimEnergyCostThisFrame))
            {
                _energySource.Consume(aimEnergyCostThisFrame);
            }
            else
            {
                stopSlowMoAiming();
            }            
        }
    }

    public float GetRotatedYSwingSum()
    {
        return _rotatedYSwingSum;
    }

	/// <summary>
	/// Total of the ring buffer, which covers the last N frames of horizontal cursor input, where N
	/// is the buffer's length.
	/// </summary>
	public float GetHorizontalCursorMovementSum() 
	{
        // Don't care about average. Just want the sum.
        float toReturn = 0;
		for (int i = 0; i < _horizontalCursorMovements.Count; i++)
		{
			toReturn += _horizontalCursorMovements[i];
		}
		return toReturn;
	}

    /// <summary>
    /// Scales how fast the camera holder eases toward the look-at target in Update. A value of 1
    /// gives the default rate.
    /// </summary>
    public void SetCameraLookAtSpeedMultiplier(float value)
    {
        _cameraLookAtSpeedMultiplier = value;
    }

    public void SetCameraLookAtTarget(Transform target)
    {
        _cameraLookAtTarget = target;
    }

    public void ClearCameraLookAtTarget()
    {
        _cameraLookAtTarget = null;
    }

	/// <summary>
	/// Handles a kick probe touching something. Other characters are knocked down and the kicker
	/// recoils; ready garbage is launched. Own colliders are ignored. Targets already falling or
	/// down are skipped, so one kick cannot re-launch them.
	/// </summary>
	public void OnKickProbeCollidedWith(Collider collider)
	{
        if (collider.attachedRigidbody != null && collider.attachedRigidbody.gameObject != gameObject)
        {
            Character opponentCharacter = collider.attachedRigidbody.GetComponent<Character>();
            if (opponentCharacter != null)
            {
                FirstPersonMover opponent = opponentCharacter.GetComponent<FirstPersonMover>();
                if (opponent != null && opponent.IsAlive())
                {
                    if (opponent._isFalling || opponent.IsOnFloorFromKick())
                    {
                        return;
                    }

                    Vector3 kickVector = getKickVector();
                    // The kicker bounces up and away from the kick. A forward kick gives the
                    // direction (up - forward) normalized, which is 45 degrees up and backward, at
                    // KickVelocityMagnitude.
                    GetComponent<Rigidbody>().velocity = KickVelocityMagnitude * (transform.up - kickVector).normalized;

                    float kickMultiplier = _upgradeCollection.GetUpgradedFloat(UpgradeType.KickPower, 1);
                    opponent.SendFalling(kickVector, kickMultiplier);
                    Singleton<AudioManager>.Instance.PlayClipAtTransform(Singleton<AudioLibrary>.Instance.KickImpact, transform, 0, false, 1);

                    Singleton<PlayerCameraMover>.Instance.ShakeCamera(0.1f, 0.2f);
                }
                else
                {
                    GarbageTarget collided = collider.attachedRigidbody.GetComponent<GarbageTarget>();
                    if (collided != null && collided.State == GarbageState.ReadyToCollect)
                    {
                        Vector3 kickVector = getKickVector();
                        // Garbage is launched along the kick with an extra 0.75 of upward
                        // component, times KickedVelocityMagnitude. The result is not normalized,
                        // so a diagonal kick launches at a slightly different speed than a
                        // straight one.
                        collider.attachedRigidbody.velocity = (kickVector + (transform.up * 0.75f)) * KickedVelocityMagnitude;
                        Singleton<AudioManager>.Instance.PlayClipAtTransform(Singleton<AudioLibrary>.Instance.KickImpact, transform, 0, false, 1);
                    }
                }
            }
        }
	}

    /// <summary>
    /// Maps _kickDirection to a world direction, matching the dash directions chosen in Update.
    /// Forward is the fallback, which covers jetpack kicks.
    /// </summary>
    private Vector3 getKickVector()
    {
        Vector3 toReturn;
        if (_kickDirection == FacingDirection.Left)
        {
            toReturn = -transform.right;
        }
        else if (_kickDirection == FacingDirection.Right)
        {
            toReturn = transform.right;
        }
        else if (_kickDirection == FacingDirection.Back)
        {
            toReturn = -transform.forward;
        }
        else if (_kickDirection == FacingDirection.ForwardLeft)
        {
            toReturn = (transform.forward - transform.right).normalized;
        }
        else if (_kickDirection == FacingDirection.ForwardRight)
        {
            toReturn = (transform.forward + transform.right).normalized;
        }
        else if (_kickDirection == FacingDirection.BackLeft)
        {
            toReturn = (-transform.forward - transform.right).normalized;
        }
        else if (_kickDirection == FacingDirection.BackRight)
        {
            toReturn = (-transform.forward + transform.right).normalized;
        }
        else
        {
            toReturn = transform.forward;
        }
        return toReturn;
    }

	/// <summary>
	/// Distances add up across calls, but the velocity replaces any earlier one. The vertical part
	/// is dropped, so the push stays horizontal.
	/// </summary>
	public void KnockBackCharacter(Vector3 velocity, float distance)
	{
		_distanceLeftToKnockBack += distance;
		velocity.y = 0;
		_temporaryVelocity = velocity;
    }

	/// <summary>
	/// Returns the raw local x angle in 0..360, not the signed value used for clamping in Update.
	/// </summary>
	public float GetTilt()
	{
		return CameraHolderTransform.localEulerAngles.x;
    }

    /// <summary>
    /// Knocks this character down. It stops damage, animations, the jetpack, slow-motion aiming and
    /// any nocked arrow, then faces the character back toward the source, launches it, and sets the
    /// earliest get-up time.
    /// </summary>
    public void SendFalling(Vector3 direction, float powerMultiplier)
    {
        _isFalling = true;
        if (_currentWeaponModel != null)
        {
            _currentWeaponModel.SetWeaponDamageActive(false);
        }

        _characterModel.PlayLegs("FallDown_Intro");
        _characterModel.SetLegsBool("IsFalling", true);
        _characterModel.PlayUpper("FallDown_Intro");
        _characterModel.SetUpperBool("IsFalling", true);
        SetJetpackEngaged(false);
        stopSlowMoAiming();
        unEquipNockedArrow();

        // Adding 180 to the push direction's yaw makes the character face opposite the push.
        // Pushed along yaw 90, it ends up facing 270.
        transform.eulerAngles = new Vector3(0, WorldQueries.GetRotationYFromDirection(direction) + 180, 0);

        // The push direction plus half a unit of lift is normalized and scaled. For direction
        // (1,0,0), multiplier 1 and KickedVelocityMagnitude 10, the velocity is about (8.94, 4.47,
        // 0). The body is also moved 2 units along it so it clears the kicker.
        Vector3 velocity = powerMultiplier * KickedVelocityMagnitude * (direction + (Vector3.up * 0.5f)).normalized;
        transform.position += velocity.normalized * 2;
        GetComponent<Rigidbody>().velocity = velocity;
        _isOnFloorFromKick = true;

        float actualTimeToStayDown = _upgradeCollection.GetUpgradedFloat(UpgradeType.GetUp, KickedTimeToStayDown);

        _timeToRecoverFromKick = Time.time + actualTimeToStayDown;
    }

    /// <summary>
    /// A jetpackUpgrade must be given when engaging, because its drain and gravity settings are
    /// read. Both kick probes are switched off on every call, whether engaging or not.
    /// </summary>
    public void SetJetpackEngaged(bool engaged, JetpackUpgrade jetpackUpgrade = null)
    {
        _isJetpackEngaged = engaged;
        _characterModel.SetLegsBool("IsJetPackEngaged", engaged);
        _characterModel.SetUpperBool("IsJetPackEngaged", engaged);
        _characterModel.SetLeftLegKickProbeEnabled(false);
        _characterModel.SetRightLegKickProbeEnabled(false);

        if (CameraHolderAnimator != null)
        {
            CameraHolderAnimator.SetBool("HasJetPack", engaged);
        }

        if (engaged)
        {
            if (_energySource != null)
            {
                _jetpackEnergyLeftToDrain = Mathf.Min(_energySource.GetCurrentEnergy(), jetpackUpgrade.EnergyToDrain);
            }
            else
            {
                _jetpackEnergyLeftToDrain = jetpackUpgrade.EnergyToDrain;
            }

            _characterModel.PlayLegs("Jetpack_Idle");

            // Gravity stays off for the whole flight when the upgrade says so. Disengaging always
            // turns it back on.
            GetComponent<Rigidbody>().useGravity = !jetpackUpgrade.DisableGravity;
        }
        else
        {
            GetComponent<Rigidbody>().useGravity = true;
        }

        if (_characterModel.JetpackVFX != null)
        {
            _characterModel.JetpackVFX.SetVFXActive(engaged);
        }
        if (IsPlayer)
        {
            if (engaged)
            {
                Singleton<GlobalEventManager>.Instance.Dispatch("PlayerJetpackEngaged");
            }
            else
            {
                Singleton<GlobalEventManager>.Instance.Dispatch("PlayerJetpackDisengaged");
            }
        }
    }

	// This returns false since our physics technically doesn't move the character anymore.
	// We just let the rigidbody bump into things if potential collision has occurred.
	private bool hasCollisionInDirection(Vector3 probeDirection, Vector3 desiredMoveVector)
	{
		return false;
	}

	/// <summary>
	/// A falling non-player character knocks down other non-player characters it hits, but only
	/// once the player owns KickPower level 1 or more. The victim is launched along the faller's
	/// current velocity.
	/// </summary>
	private void OnCollisionEnter(Collision collision)
	{
		if (!IsAlive())
		{
			return;
        }

        if (!IsPlayer && _isFalling && Singleton<UpgradeManager>.Instance.GetPlayerUpgradeLevel(UpgradeType.KickPower) >= 1)
        {
            FirstPersonMover opponent = collision.gameObject.GetComponent<FirstPersonMover>();
            if (opponent != null && opponent.IsPlayer == IsPlayer && opponent.IsAlive() && !opponent.HasFallenDown())
            {
                opponent.SendFalling(GetComponent<Rigidbody>().velocity, 1);
            }
        }
    }

	/// <summary>
	/// Clears jump, fall and air-cleave state on landing. Touches within 0.2 s of a jump are
	/// ignored.
	/// </summary>
	public void OnTouchedFloor()
	{
        if (Time.time - _lastJumpTime < 0.2f)
        {
            // Immediately after jumping will often trigger trigger events.
            // We don't want to consider the jump canceled in that case.
            return;
        }

        if (_isJumping)
        {
            _isJumping = false;
            _characterModel.SetLegsBool("IsJumping", false);
            _characterModel.SetUpperBool("IsJumping", false);
        }

        if (_isFalling)
        {
            _characterModel.SetLegsBool("IsFalling", false);
            _characterModel.SetUpperBool("IsFalling", false);
            _isFalling = false;
        }

        stopAirCleavingIfActive();
	}

    private void stopAirCleavingIfActive()
    {
        if (_isAirCleaving)
        {
            _isAirCleaving = false;
            _characterModel.SetUpperBool("StrikeAirCleave", false);
        }
    }

	/// <summary>
	/// Ends the damaging part of a swing. Update clears the rest of the swing state once the idle
	/// state is reached.
	/// </summary>
	public void OnSwordCutFinished()
	{
        if (_currentWeaponModel != null)
        {
            _currentWeaponModel.SetWeaponDamageActive(false);
        }
    }
	
	/// <summary>
	/// Starts weapon damage unless the character is down. The swing sound is chosen from the upper
	/// animator state: horizontal for the side strikes, a separate sound for the air cleave, and
	/// vertical for everything else.
	/// </summary>
	public void OnSwordSwingStarted()
	{
        if (!HasFallenDown() && _currentWeaponModel != null)
        {
            _currentWeaponModel.SetWeaponDamageActive(true);
            AnimatorStateInfo stateInfo = GetCurrentAnimatorStateInfo();
            if (stateInfo.fullPathHash == Animator.StringToHash("Base Layer.StrikeRight") ||
                stateInfo.fullPathHash == Animator.StringToHash("Base Layer.StrikeLeft"))
            {
                Singleton<AudioManager>.Instance.PlayClipAtTransform(Singleton<AudioLibrary>.Instance.SwordSwingHorizontal, _currentWeaponModel.transform, 0, false, 1);
            }
            else if (stateInfo.fullPathHash == Animator.StringToHash("Base Layer.StrikeAirCleave"))
            {
                Singleton<AudioManager>.Instance.PlayClipAtTransform(Singleton<AudioLibrary>.Instance.SwordSwingAirCleave, _currentWeaponModel.transform, 0, false, 1);
            }
            else
            {
                Singleton<AudioManager>.Instance.PlayClipAtTransform(Singleton<AudioLibrary>.Instance.SwordSwingsVertical, _currentWeaponModel.transform, 0, false, 1);
            }
        }
	}

	/// <summary>
	/// Applies damage results after the base class. A head hit, or losing the right arm, head or
	/// spine, or both legs, kills. Lost arms drop weapons. Knockback and hit reactions follow for
	/// survivors.
	/// </summary>
	public override void OnBodyPartsDamaged(
		MechBodyPart damagedBodyPart,
		List<MechBodyPart> disconnectedBodyParts,
		Vector3 impactDirection,
		int attackID,
        bool knockbackOnImpact,
        Character damageOrigin)
	{
        if (!IsAlive())
        {
            return;
        }
            
        base.OnBodyPartsDamaged(damagedBodyPart, disconnectedBodyParts, impactDirection, attackID, knockbackOnImpact, damageOrigin);

        if (_currentWeaponModel != null)
        {
            _currentWeaponModel.SetWeaponDamageActive(false);
        }

		if (damagedBodyPart.PartType == MechBodyPartType.Head)
		{
			_isAlive = false;
		}

        bool shouldReact = true;

		foreach (MechBodyPart disconnectedBodyPart in disconnectedBodyParts)
		{
			// Records every disconnected part, so IsDamaged reports it from now on and the
			// both-legs check sees earlier losses too.
			_damagedBodyParts[disconnectedBodyPart.PartType] = true;

			if (disconnectedBodyPart.PartType == MechBodyPartType.RightArm || 
				disconnectedBodyPart.PartType == MechBodyPartType.Head || 
				disconnectedBodyPart.PartType == MechBodyPartType.Spine ||
				(IsDamaged(MechBodyPartType.LeftLeg) && IsDamaged(MechBodyPartType.RightLeg)))
			{
				_isAlive = false;
			}

            if (disconnectedBodyPart.PartType == MechBodyPartType.RightArm)
            {
                dropWeapon(WeaponType.Sword);
                dropWeapon(WeaponType.Hammer);
            }
            if (disconnectedBodyPart.PartType == MechBodyPartType.LeftArm)
            {
                // An AI holding the bow dies when it loses the left arm. The player instead drops
                // the bow and may switch to the sword.
                if (!IsPlayer && GetEquippedWeaponType() == WeaponType.Bow)
                {
                    _isAlive = false;
                }
                dropWeapon(WeaponType.Bow);

                if (_isAlive && _equippedWeapons.Contains(WeaponType.Sword))
                {
                    // If the sword is still held, the switch to it happens after 1.5 s, and only
                    // if the character is still alive and unarmed then. The switch animation also
                    // suppresses hit reactions for 1 s.
                    Singleton<DelegateScheduler>.Instance.Schedule(
                        delegate
                        {
                            if (_isAlive && _currentWeapon == WeaponType.None)
                            {
                                SetEquippedWeaponType(WeaponType.Sword);
                            }
                        },
                        1.5f);

                    if (!HasFallenDown())
                    {
                        _characterModel.PlayUpper("DroppedBow_SwitchToSword");
                        _hitReactionsDisabledUntil = Time.time + 1;
                        shouldReact = false;
                    }
                }
            }
		}

        // Downward impact parts are removed, so knockback never pushes the character into the
        // floor.
        if (impactDirection.y < 0)
        {
            impactDirection.y = 0;
        }

        if (knockbackOnImpact)
        {
            _distanceLeftToKnockBack = DistanceToKnockback;
            _temporaryVelocity = VelocityKnockbackOnImpact * impactDirection;
        }

		if (!IsAlive())
		{
            onDeath(damageOrigin);
		}
		else
		{
            if (shouldReact)
            {
                playImpactReactAnimation(impactDirection);
            }

			// Losing a leg plays the one-legged gait for the other side and halves speed. If the
			// left leg is damaged, the right-side branch wins even when both checks would pass.
			if (IsDamaged(MechBodyPartType.LeftLeg))
			{
                _characterModel.SetLegsBool("IsOneLeggedRight", true);
				setMoveSpeedMultiplier(0.5f);
			}
			else if (IsDamaged(MechBodyPartType.RightLeg))
			{
                _characterModel.SetLegsBool("IsOneLeggedLeft", true);
				setMoveSpeedMultiplier(0.5f);
			}
		}
	}

    /// <summary>
    /// Stops damage, slow-motion aiming and the jetpack, drops the held weapon, freezes both
    /// animators and makes the body parts solid. After that it removes any arrow, detaches the
    /// player's camera into a slow orbit, and moves the body under the level root before the base
    /// class runs.
    /// </summary>
    protected override void onDeath(Character killer)
    {
        if (_currentWeaponModel != null)
        {
            _currentWeaponModel.SetWeaponDamageActive(false);
        }

        stopSlowMoAiming();
        SetJetpackEngaged(false);
        dropWeapon(_currentWeapon);
        _characterModel.UpperAnimator.enabled = false;
        _characterModel.LegsAnimator.enabled = false;
        _characterModel.FloorCollider.gameObject.SetActive(false);
        _characterModel.MakeAllCollidersNonTriggers();

        if (_nockedArrow != null)
        {
            _nockedArrow.DestroyProjectile();
            _nockedArrow = null;
        }

        if (IsPlayer && CameraHolderTransform != null)
        {
            CameraHolderAnimator.Play("DeathCamera", 0, 0);
            CameraHolderTransform.SetParent(Singleton<LevelSpecificWorldRoot>.Instance.transform, true);
            CameraHolderTransform.eulerAngles = new Vector3(0, CameraHolderTransform.eulerAngles.y, 0);
            Rotator rotator = CameraHolderTransform.gameObject.AddComponent<Rotator>();
            // The detached player camera spins at 20 degrees per second around the vertical axis.
            rotator.SetRotationSpeed(new Vector3(0, 20, 0));
        }

        transform.SetParent(Singleton<LevelSpecificWorldRoot>.Instance.transform, true);

        base.onDeath(killer);
    }

    /// <summary>
    /// Removes the weapon from the held list, drops its model and unequips it if it was current.
    /// Switching to None is always accepted by SetEquippedWeaponType, even though None is not in
    /// the list.
    /// </summary>
    void dropWeapon(WeaponType weaponType)
    {
        if (_equippedWeapons.Contains(weaponType))
        {
            _equippedWeapons.Remove(weaponType);
        }
        WeaponModel weaponModel = _characterModel.GetWeaponModel(weaponType);
        if (weaponModel != null)
        {
            weaponModel.DropWeapon();
        }
        if (_currentWeapon == weaponType)
        {
            SetEquippedWeaponType(WeaponType.None);
        }
    }

    /// <summary>
    /// Picks the hit reaction whose direction is closest to the impact. With the torso at 0 and an
    /// impact at 80, the differences are 80 forward, 100 backward, 10 right and 170 left, so
    /// HitReactionRight plays.
    /// </summary>
    private void playImpactReactAnimation(Vector3 impactDirection)
	{
        // It looks like shit actually dude.
        if (Time.time < _hitReactionsDisabledUntil)
        {
            return;
        }

        // This means they got kicked!!
        if (HasFallenDown())
        {
            // A downed character plays a floor hit reaction instead, unless a get-up roll is
            // already playing.
            if (!_isGettingUpFromKick)
            {
                _characterModel.PlayUpper("Fallen_HitReaction");
                _characterModel.PlayLegs("Fallen_HitReaction");
            }
            return;
        }
        
        float damageDirectionDegree = WorldQueries.GetRotationYFromDirection(impactDirection);
        
        float bodyDirectionDegree = WorldQueries.GetRotationYFromDirection(_characterModel.TorsoTransform.forward);

        float minDiff = 10000;
        string animationName = string.Empty;

        float diff = Mathf.Abs(Mathf.DeltaAngle(bodyDirectionDegree, damageDirectionDegree));
        if (diff < minDiff)
        {
            minDiff = diff;
            animationName = "HitReactionForwards";
        }

        diff = Mathf.Abs(Mathf.DeltaAngle(bodyDirectionDegree + 180, damageDirectionDegree));
        if (diff < minDiff)
        {
            minDiff = diff;
            animationName = "HitReactionBackwards";
        }

        diff = Mathf.Abs(Mathf.DeltaAngle(bodyDirectionDegree + 90, damageDirectionDegree));
        if (diff < minDiff)
        {
            minDiff = diff;
            animationName = "HitReactionRight";
        }

        diff = Mathf.Abs(Mathf.DeltaAngle(bodyDirectionDegree - 90, damageDirectionDegree));
        if (diff < minDiff)
        {
            minDiff = diff;
            animationName = "HitReactionLeft";
        }

        _characterModel.PlayUpper(animationName);
	}

	public void OnStruckOpponent(FirstPersonMover opponent, int attackID)
	{
        // Only the first report of each attack ID is recorded. Repeated hits from one swing with
        // the same ID are ignored.
        if (_lastAttackIDThatLanded != attackID)
		{
			_lastAttackIDThatLanded = attackID;

			if (opponent.IsAlive())
			{
			}
        }
	}

    public void OnWeaponCollidedWithEnvironment()
    {
        beginBounceSword();
    }

    /// <summary>
    /// Sets the bounce flag for 0.1 s through Invoke and stops the swing's damage at once.
    /// </summary>
    private void beginBounceSword()
    {
        _characterModel.SetUpperBool("BounceSword", true);
        Invoke("resetSwordBounce", 0.1f);

        if (_currentWeaponModel != null)
        {
            _currentWeaponModel.SetWeaponDamageActive(false);
        }
    }

    private void resetSwordBounce()
    {
        _characterModel.SetUpperBool("BounceSword", false);
        _characterModel.SetUpperBool("BounceSwordUnbalanced", false);
    }

    /// <summary>
    /// Handles both sides of a sword clash. If this character is swinging, it is the attacker and
    /// may bounce or be unbalanced by the defender. Otherwise it is the defender and plays a block
    /// or knock-away. Both roles need the defender to own BlockSwords and not be unbalanced.
    /// </summary>
    public void OnSwordHitSword(FirstPersonMover opponent)
    {
        if (_currentWeaponModel != null && _currentWeaponModel.IsWeaponDamageActive())
        {
            if (!opponent._upgradeCollection.HasUpgrade(UpgradeType.BlockSwords) || opponent._isUnbalanced)
            {
                return;
            }

            UnbalanceOpponentUpgrade upgrade = _upgradeCollection.GetUpgrade<UnbalanceOpponentUpgrade>(UpgradeType.UnbalanceOpponent);
            // An attacker whose upgrade allows continuing the strike ignores the block entirely
            // and keeps swinging.
            if (upgrade != null && upgrade.ContinueStrike)
            {
                return;
            }

            Singleton<AudioManager>.Instance.PlayClipAtTransform(Singleton<AudioLibrary>.Instance.SwordBlocks, _currentWeaponModel.transform, 0, false, 1);
            
            Vector3 dir = transform.position - opponent.transform.position;
            float dirRot = WorldQueries.GetRotationYFromDirection(dir);
            float dirRotDelta = Mathf.DeltaAngle(opponent.transform.eulerAngles.y, dirRot);

            // Just block my damn sword!
            UnbalanceOpponentUpgrade opponentUpgrade = opponent._upgradeCollection.GetUpgrade<UnbalanceOpponentUpgrade>(UpgradeType.UnbalanceOpponent);
            // A defender that is not swinging and has a KnockAside reaction unbalances the
            // attacker. The bounce side comes from which side of the defender's facing the
            // attacker stands.
            if (!opponent.IsSwingingMeleeWeapon() && opponentUpgrade != null &&
                (opponentUpgrade.BlockReaction == BlockReaction.KnockAside || opponentUpgrade.BlockReaction == BlockReaction.KnockAsideHard))
            {
                _characterModel.SetUpperBool("BounceSwordUnbalanced", true);
                _characterModel.SetUpperBool("BounceRight", dirRotDelta < 0);
                setUnbalanced(opponentUpgrade.RecoveryMultiplier);
            }
            else
            {
                _characterModel.SetUpperBool("BounceSword", true);
            }
            
            Invoke("resetSwordBounce", 0.1f);

            if (_currentWeaponModel != null)
            {
                _currentWeaponModel.SetWeaponDamageActive(false);
            }
        }
        else
        {
            if (!_upgradeCollection.HasUpgrade(UpgradeType.BlockSwords) || _isUnbalanced)
            {
                return;
            }

            UnbalanceOpponentUpgrade upgrade = opponent._upgradeCollection.GetUpgrade<UnbalanceOpponentUpgrade>(UpgradeType.UnbalanceOpponent);

            AnimatorStateInfo stateInfo = opponent.GetCurrentAnimatorStateInfo();
            // A defender with a strike reaction becomes unbalanced too and knocks the sword away.
            // The side follows the attacker's strike state, or for other strikes the attacker's
            // side relative to this character's facing.
            if (upgrade != null && upgrade.StrikeReaction != StrikeReaction.None)
            {
                setUnbalanced(upgrade.RecoveryMultiplier);

                if (stateInfo.fullPathHash == Animator.StringToHash("Base Layer.StrikeRight"))
                {
                    _characterModel.PlayUpper("KnockAwaySwordRight");
                }
                else if (stateInfo.fullPathHash == Animator.StringToHash("Base Layer.StrikeLeft"))
                {
                    _characterModel.PlayUpper("KnockAwaySwordLeft");
                }
                else
                {
                    Vector3 dir = opponent.transform.position - transform.position;
                    float dirRot = WorldQueries.GetRotationYFromDirection(dir);
                    float dirRotDelta = Mathf.DeltaAngle(transform.eulerAngles.y, dirRot);

                    if (dirRotDelta < 0)
                    {
                        _characterModel.PlayUpper("KnockAwaySwordLeft");
                    }
                    else
                    {
                        _characterModel.PlayUpper("KnockAwaySwordRight");
                    }
                }
            }
            else
            {
                if (stateInfo.fullPathHash == Animator.StringToHash("Base Layer.StrikeRight"))
                {
                    _characterModel.PlayUpper("BlockRight");
                }
                else if (stateInfo.fullPathHash == Animator.StringToHash("Base Layer.StrikeLeft"))
                {
                    _characterModel.PlayUpper("BlockLeft");
                }
                else
                {
                    Vector3 dir = opponent.transform.position - transform.position;
                    float dirRot = WorldQueries.GetRotationYFromDirection(dir);
                    float dirRotDelta = Mathf.DeltaAngle(transform.eulerAngles.y, dirRot);

                    if (dirRotDelta < 0)
                    {
                        _characterModel.PlayUpper("BlockUpLeft");
                    }
                    else
                    {
                        _characterModel.PlayUpper("BlockUpRight");
                    }
                }
            }
        }
    }

    /// <summary>
    /// The recovery speed is the given multiplier times the GoodForm upgrade. For example, 0.5
    /// times 2 gives 1.0. It returns to 1 after 0.8 s, while _isUnbalanced itself clears at the
    /// idle check in Update.
    /// </summary>
    private void setUnbalanced(float recoveryMultiplier)
    {
        _isUnbalanced = true;
        recoveryMultiplier *= _upgradeCollection.GetUpgradedFloat(UpgradeType.GoodForm, 1);
        _characterModel.SetUpperFloat("UnbalancedRecoverSpeed", recoveryMultiplier);
        Invoke("restoreUnbalancedRecoverSpeed", 0.8f);
    }

    private void restoreUnbalancedRecoverSpeed()
    {
        _characterModel.SetUpperFloat("UnbalancedRecoverSpeed", 1);
    }

    public bool IsSwingingMeleeWeapon()
    {
        return _currentWeaponModel != null && _currentWeaponModel.IsWeaponDamageActive();
    }

    public void PlayGrabbedForUpgradeAnimation()
    {
        _characterModel.SetUpperBool("IsGrabbedForUpgrade", true);
        _characterModel.SetLegsBool("IsGrabbedForUpgrade", true);
        _characterModel.PlayUpper("GrabbedForUpgrade");
        _characterModel.PlayLegs("GrabbedForUpgrade");
    }

    public void StopGrabbedForUpgradeAnimation()
    {
        _characterModel.SetUpperBool("IsGrabbedForUpgrade", false);
        _characterModel.SetLegsBool("IsGrabbedForUpgrade", false);
    }

    public void PlayGrabbedForUpgradeCameraAnimation()
    {
        CameraHolderAnimator.Play("GrabbedForUpgrade", 0, 0);
    }

    public void RestoreCameraAnimation()
    {
        if (CameraHolderAnimator != null)
        {
            CameraHolderAnimator.Play("Sword", 0, 0);
        }
    }

    public void PlayBlockProjectileAnimation(Transform projectile)
    {
        if (_currentWeaponModel != null)
        {
            Singleton<AudioManager>.Instance.PlayClipAtTransform(Singleton<AudioLibrary>.Instance.ArrowHitSword, _currentWeaponModel.transform, 0, false, 1);
            if (_currentWeaponModel.IsWeaponDamageActive())
            {
                _currentWeaponModel.SetWeaponDamageActive(false);
            }
        }

        if (_isJetpackEngaged && _isKicking)
        {
            _characterModel.PlayUpper("KickJetpackSideLeftBlockArrows");
        }
        else
        {
            // Blocks that are not jetpack kicks play one of four block animations chosen at
            // random.
            List<string> blockAnimations = new List<string>() { "BlockUpLeft", "BlockUpRight", "BlockLeft", "BlockRight" };
            _characterModel.PlayUpper(blockAnimations[Random.Range(0, blockAnimations.Count)]);
        }
    }

    /// <summary>
    /// Reads layer 0 of the upper-body animator, where the strike, idle and block state names
    /// checked elsewhere are compared by full path hash.
    /// </summary>
    public AnimatorStateInfo GetCurrentAnimatorStateInfo()
    {
        return _characterModel.UpperAnimator.GetCurrentAnimatorStateInfo(0);
    }

    public bool HasLegDamage()
    {
        return IsDamaged(MechBodyPartType.RightLeg) || IsDamaged(MechBodyPartType.LeftLeg);
    }

    /// <summary>
    /// Checks only whether the key is present, not the stored value.
    /// </summary>
    public bool IsDamaged(MechBodyPartType partType)
    {
        return _damagedBodyParts.ContainsKey(partType);
    }

    private void setMoveSpeedMultiplier(float value)
    {
        _moveSpeedMultiplier = value;
    }

    public bool HasFallenDown()
    {
        return _isOnFloorFromKick || _isFalling;
    }

    public WeaponType GetEquippedWeaponType()
    {
        return _currentWeapon;
    }

    /// <summary>
    /// Requests made before Start are stored and applied by Start. After that, the same weapon or a
    /// weapon that is not held is ignored. A switch stops damage, shows only the new model, swaps
    /// the upper animator for the hammer, resets the hammer blend and drops any nocked arrow.
    /// </summary>
    public void SetEquippedWeaponType(WeaponType weaponType)
    {
        if (_equippedWeapons == null)
        {
            // I think this guarantees this is set correctly when Start is called.
            // Because the Update after could change the input variables used here,
            // tryna do this sort of thing is dangerous on AIs (since Update might run before Start).
            _currentWeaponToInitialize = weaponType;
            return;
        }

        if (_currentWeapon == weaponType || (!_equippedWeapons.Contains(weaponType) && weaponType != WeaponType.None))
        {
            return;
        }

        // Switching while swinging with the jetpack on forces the sword idle, so the old swing
        // does not keep playing.
        if (_isJetpackEngaged && IsSwingingMeleeWeapon())
        {
            _characterModel.PlayUpper("Idle_Sword");
        }
        if (_currentWeaponModel != null)
        {
            _currentWeaponModel.SetWeaponDamageActive(false);
        }
        _currentWeapon = weaponType;
        _currentWeaponModel = _characterModel.GetWeaponModel(_currentWeapon);
        _characterModel.SetAllWeaponModelsInactive();

        if (_currentWeaponModel != null)
        {
            _currentWeaponModel.gameObject.SetActive(true);
        }

        if (weaponType == WeaponType.Hammer)
        {
            _characterModel.SetUpperAnimator(Singleton<WeaponManager>.Instance.HammerUpperBodyAnimator);
        }
        else
        {
            _characterModel.SetUpperAnimator(Singleton<WeaponManager>.Instance.DefaultUpperBodyAnimator);
        }

        _characterModel.SetUpperBool("HasBow", weaponType == WeaponType.Bow);
        _characterModel.SetUpperBool("HasHammer", weaponType == WeaponType.Hammer);
        setIdleHammerRight(0.5f);

        stopSlowMoAiming();
        unEquipNockedArrow();

        if (IsPlayer) 
        {
            Singleton<GlobalEventManager>.Instance.Dispatch("PlayerWeaponChanged");
        }
    }

    /// <summary>
    /// Sets the blend directly, without clamping. Weapon switches use it to reset the blend to 0.5.
    /// </summary>
    private void setIdleHammerRight(float value)
    {
        _hammerIdleRight = value;
        _characterModel.SetUpperFloat("HammerIdleRight", _hammerIdleRight);
    }

    /// <summary>
    /// Adds to the blend and clamps it to 0..1. Adding 0.3 to 0.9 gives 1.
    /// </summary>
    private void increaseIdleHammerRight(float value)
    {
        _hammerIdleRight += value;
        if (_hammerIdleRight < 0)
        {
            _hammerIdleRight = 0;
        }
        if (_hammerIdleRight > 1)
        {
            _hammerIdleRight = 1;
        }
        _characterModel.SetUpperFloat("HammerIdleRight", _hammerIdleRight);
    }

    /// <summary>
    /// Destroys any nocked arrow and clears the nocked state on both animators. No energy is
    /// refunded here.
    /// </summary>
    private void unEquipNockedArrow()
    {
        _characterModel.ArrowHolder.gameObject.SetActive(false);
        if (_nockedArrow != null)
        {
            _nockedArrow.DestroyProjectile();
            _nockedArrow = null;
        }

        if (CameraHolderAnimator != null)
        {
            CameraHolderAnimator.SetBool("HasNockedArrow", false);
        }

        _characterModel.SetUpperBool("HasNockedArrow", false);
    }

    public Vector3 GetCenterOfChestPosition()
    {
        return _characterModel.GetCenterOfChestPosition();
    }

    public void SetCameraEnabled(bool isEnabled)
    {
        CameraHolderTransform.gameObject.SetActive(isEnabled);
    }

    public void PlayCloneActivationAnimation()
    {
        if (CameraHolderAnimator != null)
        {
            CameraHolderAnimator.Play("ActivateClone", 0, 0);
        }
        Singleton<AudioManager>.Instance.PlayClipGlobal(Singleton<AudioLibrary>.Instance.ActivateClone, 0);
    }

    /// <summary>
    /// Moves the player camera under another transform, keeping its world pose, then snaps or
    /// glides it to the new parent's origin. The camera mover is disabled until
    /// MovePlayerCameraBack turns it on again.
    /// </summary>
    public void ReparentCamera(Transform newCameraParent, float moveTime, System.Action completeCallback = null)
    {
        PlayerCamera.transform.SetParent(newCameraParent, true);

        if (moveTime <= 0)
        {
            PlayerCamera.transform.localPosition = Vector3.zero;
            PlayerCamera.transform.localEulerAngles = Vector3.zero;
        }
        else
        {
            MoveLocalToZero ltz = PlayerCamera.gameObject.AddComponent<MoveLocalToZero>();
            ltz.StartMoving(moveTime, completeCallback);
        }
        
        PlayerCamera.GetComponent<PlayerCameraMover>().enabled = false;
    }

    /// <summary>
    /// Returns the camera to the parent stored in Awake. It glides back over moveTime and
    /// re-enables the camera mover when the glide completes.
    /// </summary>
    public void MovePlayerCameraBack(float moveTime)
    {
        PlayerCamera.transform.SetParent(_playerCameraParent, true);
        MoveLocalToZero ltz = PlayerCamera.gameObject.AddComponent<MoveLocalToZero>();
        ltz.StartMoving(
            moveTime, 
            delegate() {
                PlayerCamera.GetComponent<PlayerCameraMover>().enabled = true; 
            });
    }

    public void RollbackAsIfKicked()
    {
        _characterModel.PlayLegs("SpinKickForward");
        // Unlike KnockBackCharacter, this keeps an upward part. FixedUpdate adds it straight to
        // the position, so the character rises while it rolls back for 7 units of budget.
        _temporaryVelocity = (-transform.forward + new Vector3(0, 0.55f, 0)) * 25;
        _distanceLeftToKnockBack = 7;
    }

    /// <summary>
    /// Being grabbed cancels the jetpack and air cleave and blocks movement, jumping and the
    /// jetpack in Update until UnSetGrabbedByGarbageBot is called.
    /// </summary>
    public void SetGrabbedByGarbageBot()
    {
        SetJetpackEngaged(false);
        stopAirCleavingIfActive();
        _isGrabbedByGarbageBot = true;
        _characterModel.PlayLegs("Dangling");
    }

    public void UnSetGrabbedByGarbageBot()
    {
        _isGrabbedByGarbageBot = false;
        _characterModel.PlayLegs("Jump");
    }
}
