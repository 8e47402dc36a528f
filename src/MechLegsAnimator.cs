/*
 * Forwards leg events to OwnerModel: foot-down plays the robot footstep clip at the model's
 * position, and paired enable/disable calls switch each leg's kick probe on or off.
 */
using UnityEngine;

public class MechLegsAnimator : MonoBehaviour
{
	public void OnFootDown()
	{
		Singleton<AudioManager>.Instance.PlayClipAtPosition(Singleton<AudioLibrary>.Instance.FootstepRobot, OwnerModel.transform.position, 0f, false, 1f);
	}
	
	public void EnableRightLegKickProbe()
	{
		OwnerModel.SetRightLegKickProbeEnabled(true);
	}
	
	public void DisableRightLegKickProbe()
	{
		OwnerModel.SetRightLegKickProbeEnabled(false);
	}
	
	public void EnableLeftLegKickProbe()
	{
		OwnerModel.SetLeftLegKickProbeEnabled(true);
	}

	public void DisableLeftLegKickProbe()
	{
		OwnerModel.SetLeftLegKickProbeEnabled(false);
	}

	public CharacterModel OwnerModel;
}
