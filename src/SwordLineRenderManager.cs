/*
 * Routes each attack's edge points to a trail renderer from the Renderers pool, keyed by attack
 * ID.
 */
using UnityEngine;

public class SwordLineRenderManager : Singleton<SwordLineRenderManager>
{
	public void AddPoints(int attackID, Vector3 point1, Vector3 point2)
	{
		getRenderer(attackID).AddPoints(point1, point2);
	}

	private SwordLineRenderer getRenderer(int attackID)
	{
		for (int i = 0; i < Renderers.Length; i++)
		{
			if (Renderers[i].AttackID == attackID)
			{
				return Renderers[i];
			}
		}
		// Unknown ID: claim the first free renderer (ID of zero or below), otherwise take over
		// renderer 0.
		for (int j = 0; j < Renderers.Length; j++)
		{
			if (Renderers[j].AttackID <= 0)
			{
				Renderers[j].AttackID = attackID;
				return Renderers[j];
			}
		}
		Renderers[0].AttackID = attackID;
		return Renderers[0];
	}

	public SwordLineRenderer[] Renderers;
}
