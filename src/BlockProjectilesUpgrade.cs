using System;

/// <summary>
/// A sword held within CoveredAngleFromCenter degrees either side of the incoming projectile
/// deflects it, at the nearest enemy when DeflectAtNearestTarget is set.
/// </summary>
[Serializable]
public class BlockProjectilesUpgrade : UpgradeDescription
{
	public float CoveredAngleFromCenter;

	public bool DeflectAtNearestTarget;
}
