using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A walking machine (the mortar walker, the summoner): it dies when it loses a vital part (head,
/// torso or spine) or both legs, and the killer is credited.
/// </summary>
public abstract class Walker : Character
{
	public override void OnBodyPartsDamaged(MechBodyPart damagedBodyPart, List<MechBodyPart> disconnectedBodyParts, Vector3 impactDirection, int attackID, bool knockbackOnImpact, Character damageOrigin)
	{
		if (!IsAlive())
		{
			return;
		}
		base.OnBodyPartsDamaged(damagedBodyPart, disconnectedBodyParts, impactDirection, attackID, knockbackOnImpact, damageOrigin);
		for (int i = 0; i < disconnectedBodyParts.Count; i++)
		{
			_damagedBodyParts[disconnectedBodyParts[i].PartType] = true;
		}
		if (_damagedBodyParts.ContainsKey(MechBodyPartType.Head) || _damagedBodyParts.ContainsKey(MechBodyPartType.Torso) || _damagedBodyParts.ContainsKey(MechBodyPartType.Spine)
			|| (_damagedBodyParts.ContainsKey(MechBodyPartType.LeftLeg) && _damagedBodyParts.ContainsKey(MechBodyPartType.RightLeg)))
		{
			Kill(damageOrigin);
		}
	}
}
