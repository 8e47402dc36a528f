/*
 * Hammer impact area that cracks body-part voxels outward along the swing of the head, knocks
 * struck opponents sideways, and plays hammer effects. The swing direction comes from how far the
 * impact point moved since the previous FixedUpdate.
 */
using UnityEngine;

public class HammerImpactMeleeArea : MeleeImpactArea
{
	public Transform ImpactCenterPoint;
	public int NumOfPieces;

	private Vector3 _lastImpactCenterPoint;
	private float _timeOfLastImpactVFX;

	protected override bool tryDamageBodyPart(MechBodyPart bodyPart)
	{
		float strength = 1;
		if (Owner != null)
		{
			SingleValueFloatUpgrade upgrade = Owner.GetUpgrade<SingleValueFloatUpgrade>(UpgradeType.Hammer);
			if (upgrade != null)
			{
				strength = upgrade.Value;
			}
		}
		// Crack speed is 3 times the hammer upgrade value, or 3 when there is no owner or upgrade;
		// an upgrade value of 2 gives speed 6 along the swing.
		Vector3 velocity = (ImpactCenterPoint.position - _lastImpactCenterPoint).normalized * (3 * strength);
		bodyPart.CrackVolumeAround(ImpactCenterPoint.position, velocity, _attackID, _damageOrigin, NumOfPieces);
		return true;
	}

	protected override void FixedUpdate()
	{
		base.FixedUpdate();
		_lastImpactCenterPoint = ImpactCenterPoint.position;
	}

	protected override void onStruckOpponent(FirstPersonMover limbOwner)
	{
		Vector3 knockback = (ImpactCenterPoint.position - _lastImpactCenterPoint).normalized;
		// Vertical motion is dropped so the victim is pushed sideways at speed 20; a purely
		// vertical swing gives no push, because Normalize yields zero for a zero vector.
		knockback.y = 0.0f;
		knockback.Normalize();
		limbOwner.GetComponent<Rigidbody>().velocity = knockback * 20;
		Singleton<PlayerCameraMover>.Instance.ShakeCamera(0.35f, 0.4f);
	}

	protected override void onHitAnything()
	{
		// Limits the hit effect to one per 0.2 s when several contacts land close together.
		if (Time.time - _timeOfLastImpactVFX > 0.2f)
		{
			Singleton<AttackManager>.Instance.CreateHammerHitEffectVFX(ImpactCenterPoint.position);
			_timeOfLastImpactVFX = Time.time;
		}
	}

	protected override AudioClipDefinition[] GetPrimaryImpactSounds()
	{
		return Singleton<AudioLibrary>.Instance.HammerImpacts;
	}

	protected override AudioClipDefinition[] GetSecondaryImpactSounds()
	{
		return Singleton<AudioLibrary>.Instance.HammerImpacts2;
	}

	protected override void OnTriggerEnter(Collider otherCollider)
	{
		base.OnTriggerEnter(otherCollider);
		if (_isDamageActive &&
			otherCollider.tag == "Environment" && 
			Owner != null)
		{
			Owner.OnWeaponCollidedWithEnvironment();
			Singleton<AudioManager>.Instance.PlayClipAtTransform(Singleton<AudioLibrary>.Instance.HammerHitEnvironment, transform, 0, false, 1.0f);
			Singleton<AttackManager>.Instance.CreateSwordBlockVFX(ImpactCenterPoint.position);
		}
	}
}
