/*
 * Blade damage area that cuts along the strip swept by its two edge points: each FixedUpdate
 * stores their positions, and a hit passes those stored positions together with the current ones
 * to TryCutVolume.
 */
using UnityEngine;

public class BladeCutArea : MeleeImpactArea
{
	public Transform EdgePoint1;
	public Transform EdgePoint2;

	protected Vector3 _lastEdgePosition1;
	protected Vector3 _lastEdgePosition2;

	public bool KnockbackOnImpact = true;

	public Vector3 GetEdgePointCenter()
	{
		return (EdgePoint1.position + EdgePoint2.position) * 0.5f;
	}

	protected override void FixedUpdate()
	{
		base.FixedUpdate();
		_lastEdgePosition1 = EdgePoint1.position;
		_lastEdgePosition2 = EdgePoint2.position;
	}

	protected override bool tryDamageBodyPart(MechBodyPart bodyPart)
	{
		return bodyPart.TryCutVolume(_lastEdgePosition1, _lastEdgePosition2, EdgePoint1.position, EdgePoint2.position, _attackID, KnockbackOnImpact, _damageOrigin);
	}
}
