/*
 * Bullet that collects the damageable body parts its trigger touches and, on the next physics
 * step, tries to stab each one along its recent path, destroying itself on the first success and
 * optionally knocking the victim down.
 */
using System.Collections.Generic;
using PicaVoxel;
using UnityEngine;

public class BulletProjectile : Projectile
{
	public int VoxelDestructionRadius;
	public float KnockdownMultiplier = 1.0f;
	public bool ApplyKnockDown;
	public bool OwnerImmuneToDamage;

	private Vector3 _lastPosition1;
	private Vector3 _lastPosition2;

	protected List<MechBodyPart> _bodyPartsHit = new List<MechBodyPart>();

	public override void StartFlying(Vector3 startPosition, Vector3 flyDirection, bool makeFlyBySound, Character owner)
	{
		base.StartFlying(startPosition, flyDirection, makeFlyBySound, owner);
		// Both trail points start at the muzzle, so the first stab segment has no stale endpoint.
		_lastPosition1 = _lastPosition2 = transform.position;

		_bodyPartsHit.Clear();
	}

	protected override void OnTriggerEnter(Collider otherCollider)
	{
		base.OnTriggerEnter(otherCollider);
		if (!_isFlying)
		{
			return;
		}
		Chunk hitChunk = otherCollider.GetComponent<Chunk>();
		if (hitChunk != null)
		{
			MechBodyPart bodyPart = hitChunk.transform.parent.parent.parent.GetComponent<MechBodyPart>();  // This is so hacky... it's getting ridiculous
			if (bodyPart != null &&
				bodyPart.CanBeDamaged)
			{
				_bodyPartsHit.Add(bodyPart);
			}
		}
	}

	protected override void FixedUpdate()
	{
		base.FixedUpdate();
		if (!_isFlying)
		{
			return;
		}
		if (_bodyPartsHit.Count > 0)
		{
			for (int i = 0; i < _bodyPartsHit.Count ; i++)
			{
				if (_bodyPartsHit[i] == null)
				{
					continue;
				}

				Character characterHit = _bodyPartsHit[i].transform.GetComponentInParent<Character>();
				FirstPersonMover mover = null;

				if (characterHit != null)
				{
					if (OwnerImmuneToDamage && characterHit == _owner)
					{
						// Touching its own shooter while immune discards every pending hit for
						// this step, including hits on other parts.
						_bodyPartsHit.Clear();
						return;
					}
					mover = characterHit.GetComponent<FirstPersonMover>();
				}
				// The segment runs from the position two steps back to the current one; the trail
				// shift at the end keeps _lastPosition1 one step behind _lastPosition2.
				bool damaged = _bodyPartsHit[i].TryStabVolume(_lastPosition1, transform.position, 
					Singleton<AttackManager>.Instance.GetNextAttackID(),
					VoxelDestructionRadius,
					_owner);
				if (damaged)
				{
					if (ApplyKnockDown &&
						mover != null)
					{
						mover.SendFalling(_velocity.normalized, KnockdownMultiplier);
					}
				
					// Destroying on the first success means at most one body part is damaged per
					// bullet.
					DestroyProjectile();
					return;
				}
			}
		}
		_lastPosition1 = _lastPosition2;
		_lastPosition2 = transform.position;
	}
}
