/*
 * Moves a pooled projectile by hand each physics step and works out what it hits. StartFlying sets
 * the position, heading, speed, optional lifetime and fly-by sound, and SetInactive stops it; a
 * FixedUpdate that finds it not flying does nothing. A trigger with an Environment-tagged collider
 * ends the flight with sound and VFX and returns the object to its pool. Contact with a sword
 * block area or a character may instead call flyBackFromDeflection, which redirects the velocity
 * and knocks the blocker back. Subclasses can react through OnProjectileDeflected.
 */
using UnityEngine;

public class Projectile : MonoBehaviour
{
    public float VelocityMagnitude;
    public float TimeToLive;
    public float DeflectKnockBackVelocity;
    public float DeflectKnockBackDistance;
    public float RangeToMakeFlyBySound;
    public Collider MainCollider;

    protected Vector3 _velocity;
    protected bool _isFlying;
    protected FirstPersonMover _lastDeflectedBy;
    protected float _timeToEnableAdditionalDeflection;
    protected Transform _playerTransform;
    protected bool _hasMadeFlyBySound;
    protected Character _owner;

    public void DestroyProjectile()
    {
        GetComponent<PooledPrefabReference>().OwnerPool.DestroyObject(gameObject);
    }

    public virtual void SetInactive()
    {
        _isFlying = false;
        // Cancelling the pending call keeps the trail from reappearing on a projectile stopped
        // within 0.3 seconds of launch.
        CancelInvoke("enableTrailRenderer");

        DestroyPooledAfterWait destroyAfter = gameObject.GetComponent<DestroyPooledAfterWait>();

        if(destroyAfter != null)
        {
            destroyAfter.StopCountdown();
        }

        TrailRenderer trail = GetComponent<TrailRenderer>();

        if(trail != null)
            trail.enabled = false;
    }

    public virtual void StartFlying(Vector3 startPosition, Vector3 flyDirection, bool makeFlyBySound, Character owner)
    {
        _isFlying = true;
        _owner = owner;
        MainCollider.enabled = true;

        transform.position = startPosition;
        // The current roll is saved because assigning transform.forward recomputes the whole
        // rotation.
        var existingRotz = transform.localEulerAngles.z;
        transform.forward = flyDirection;
        // A bullet fired standing straight up/down gets turned around to face "spin" direction pointing towards you. Annoying!
        transform.localEulerAngles = new Vector3(transform.localEulerAngles.x, transform.localEulerAngles.y, existingRotz);

        // flyDirection is used as given, so the speed is VelocityMagnitude times its length.
        _velocity = VelocityMagnitude * flyDirection;

        if(TimeToLive > 0)
        {
            DestroyPooledAfterWait destroyAfter = gameObject.GetComponent<DestroyPooledAfterWait>();

            if(destroyAfter == null)
            {
                destroyAfter = gameObject.AddComponent<DestroyPooledAfterWait>();
            }

            destroyAfter.StartCountdown(TimeToLive);
        }

        // Passing makeFlyBySound as false marks the sound as already made, so FixedUpdate never
        // plays it.
        _hasMadeFlyBySound = !makeFlyBySound;

        _playerTransform = Singleton<CharacterTracker>.Instance.GetPlayerTransform();

        Invoke("enableTrailRenderer", 0.3f); // Enable the trail delayed because else it "jumps" which looks bad :-(
    }

    void enableTrailRenderer()
    {
        TrailRenderer trail = GetComponent<TrailRenderer>();

        if(trail != null)
            trail.enabled = true;
    }

    protected virtual void FixedUpdate()
    {
        if(!_isFlying)
            return;

        // Time.deltaTime inside FixedUpdate is the fixed timestep, so this advances one physics
        // step of travel.
        transform.position += _velocity * Time.deltaTime;

        if(!_hasMadeFlyBySound && _playerTransform != null)
        {
            // Plays at most once per flight, on the first step the projectile is within
            // RangeToMakeFlyBySound of the player.
            if((_playerTransform.position - transform.position).magnitude < RangeToMakeFlyBySound)
            {
                _hasMadeFlyBySound = true;
                Singleton<AudioManager>.Instance.PlayClipAtTransform(Singleton<AudioLibrary>.Instance.ArrowFlyBy, transform, 0);
            }        
        }        
    }

    protected virtual void OnTriggerEnter(Collider otherCollider)
    {
        if(!_isFlying)
            return;

        if(otherCollider.tag == "Environment")
        {
            MainCollider.enabled = false;

            Singleton<AudioManager>.Instance.PlayClipAtPosition(Singleton<AudioLibrary>.Instance.ArrowImpactGround, transform.position);
            Singleton<ProjectileManager>.Instance.CreateArrowGroundImpactVFX(transform.position, _velocity);
            GetComponent<PooledPrefabReference>().OwnerPool.DestroyObject(gameObject);
        }
        else
        {
            SwordBlockArea swordBlockArea = otherCollider.GetComponent<SwordBlockArea>();

            if(swordBlockArea != null)
            {
                FirstPersonMover characterHit = swordBlockArea.SwordHitArea.Owner;

                if(characterHit != null)
                {
                    flyBackFromDeflection(characterHit);
                }
            }

            // This check runs even after the block area check above; the 0.2 second guard in
            // flyBackFromDeflection stops the same character from deflecting twice in one contact.
            if (otherCollider.attachedRigidbody != null)
            {
                FirstPersonMover characterHit = otherCollider.attachedRigidbody.GetComponent<FirstPersonMover>();

                if (characterHit != null)
                {
                    if (!characterHit.IsSwingingMeleeWeapon())
                    {
                        flyBackFromDeflection(characterHit);
                    }
                }            
            }
        }
    }

    private void flyBackFromDeflection(FirstPersonMover characterHit)
    {
        // Stops the same character from deflecting again within 0.2 seconds of a deflection, for
        // example while the projectile is still inside its colliders.
        if(Time.time < _timeToEnableAdditionalDeflection && characterHit == _lastDeflectedBy)
            return;

        if(!characterHit.IsAlive() || !characterHit.HasUpgrade(UpgradeType.BlockArrows) || characterHit.GetEquippedWeaponType() != WeaponType.Sword || characterHit.HasFallenDown())
            return;

        float weaponYRot = WorldQueries.GetRotationYFromDirection(characterHit.transform.forward);
        // Reversing the velocity gives the direction the projectile came from, so for a head-on
        // shot the facing and incoming angles match.
        float projectileDirectionYRot = WorldQueries.GetRotationYFromDirection(-_velocity);

        float angleDistBetweenSwordAndBall = Mathf.DeltaAngle(weaponYRot, projectileDirectionYRot);

        BlockProjectilesUpgrade upgrade = characterHit.GetUpgrade<BlockProjectilesUpgrade>(UpgradeType.BlockArrows);
        
        // Example: a character facing 0 degrees and a projectile arriving from 30 degrees give a
        // difference of 30; it is deflected only if CoveredAngleFromCenter is at least 30.
        if(Mathf.Abs(angleDistBetweenSwordAndBall) > upgrade.CoveredAngleFromCenter)
            return;

        bool didFlyToNearestEnemy = false;

        if(upgrade.DeflectAtNearestTarget)
        {
            // Redirection aims at the chest of the enemy that CharacterTracker returns for a 70
            // degree angle around the character's facing, and keeps the current speed.
            FirstPersonMover nearestEnemy = Singleton<CharacterTracker>.Instance.GetEnemyAtClosestAngleInDirection(characterHit, characterHit.transform, 70f);

            if(nearestEnemy != null)
            {
                Vector3 directionToNearestEnemy = nearestEnemy.GetCenterOfChestPosition() - transform.position;
                _velocity = directionToNearestEnemy.normalized * _velocity.magnitude;
                didFlyToNearestEnemy = true;
            }
        }

        if(!didFlyToNearestEnemy)
        {
            // Make it fly in the opposite direction
            float swordFaceRotation = weaponYRot - angleDistBetweenSwordAndBall;
            Vector3 flyDirection = WorldQueries.GetDirectionFromYRotation(swordFaceRotation);
            // Ignore height
            flyDirection.y = _velocity.normalized.y;
            
            _velocity = flyDirection * _velocity.magnitude;
        }

        // The push runs along the old travel direction minus the new one, so the blocker is driven
        // roughly the way the projectile was going; DeflectKnockBackVelocity and
        // DeflectKnockBackDistance set its strength.
        characterHit.KnockBackCharacter((transform.forward - _velocity.normalized).normalized * DeflectKnockBackVelocity, DeflectKnockBackDistance);

        transform.forward = _velocity.normalized;

        characterHit.PlayBlockProjectileAnimation(transform);

        _lastDeflectedBy = characterHit;

        _timeToEnableAdditionalDeflection = Time.time + 0.2f;

        OnProjectileDeflected();
    }

    protected virtual void OnProjectileDeflected()
    {

    }

    public bool IsOwnedByPlayer()
    {
        return _owner != null && _owner.IsPlayer;
    }
}
