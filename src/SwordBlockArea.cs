/*
 * Reacts to this sword's block trigger only while its hit area deals damage. Touching Environment
 * notifies the owner, plays the block sound and spawns block effects at the blade edge center;
 * touching another sword's block area, when both owners stand and the other lives, makes each hit
 * area register the clash and spawns effects at the average of all four edge points.
 */
using System;
using UnityEngine;

public class SwordBlockArea : MonoBehaviour
{
	private void OnTriggerEnter(Collider otherCollider)
	{
		if (!SwordHitArea.IsDamageActive())
		{
			return;
		}
		if (otherCollider.tag == "Environment")
		{
			SwordHitArea.Owner.OnWeaponCollidedWithEnvironment();
			Singleton<AudioManager>.Instance.PlayClipAtTransform(Singleton<AudioLibrary>.Instance.SwordBlocks, base.transform, 0f, false, 1f);
			Singleton<AttackManager>.Instance.CreateSwordBlockVFX(SwordHitArea.GetEdgePointCenter());
		}
		else
		{
			SwordBlockArea otherArea = otherCollider.GetComponent<SwordBlockArea>();
			if (otherArea != null)
			{
				FirstPersonMover mover = otherArea.SwordHitArea.Owner;
				if (mover == null || !mover.IsAlive() || mover.HasFallenDown() || SwordHitArea.Owner.HasFallenDown())
				{
					return;
				}
				SwordHitArea.OnCollidedWithSword(mover);
				otherArea.SwordHitArea.OnCollidedWithSword(SwordHitArea.Owner);
				Vector3 vfxPosition = (SwordHitArea.EdgePoint1.position + SwordHitArea.EdgePoint2.position + otherArea.SwordHitArea.EdgePoint1.position + otherArea.SwordHitArea.EdgePoint2.position) * 0.25f;
				Singleton<AttackManager>.Instance.CreateSwordBlockVFX(vfxPosition);
			}
		}
	}

	public SwordHitArea SwordHitArea;
}
