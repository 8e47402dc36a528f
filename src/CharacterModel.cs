/*
 * Visual side of a character: it owns the upper-body and leg animators, the weapon models and the
 * kick probes, and it relays weapon-animation callbacks to its owning FirstPersonMover. SetOwner
 * must run first, because CreateKickProbes and the sword relays use the stored owner, and SetOwner
 * also passes the owner to every weapon model. Voxel helpers recolor the pattern color or switch
 * colliders across all child Volumes. Animator calls quietly do nothing when the matching animator
 * is unassigned.
 */
using PicaVoxel;
using UnityEngine;

public class CharacterModel : MonoBehaviour
{
	public Animator UpperAnimator;

	public Animator LegsAnimator;

	public Transform TorsoTransform;

	public Transform SpineTransform;

	public Transform LegsTransform;

	public Transform FloorCollider;

	public Transform LowerLegRight;

	public Transform LowerLegLeft;

	public Color PatternColor;

	public WeaponModel[] WeaponModels;

	public Transform ArrowHolder;

	public JetpackVFX JetpackVFX;

	public ConstructionProps ConstructionProps;

	private FirstPersonMover _owner;

	private KickTriggerProbe _kickProbeRight;

	private KickTriggerProbe _kickProbeLeft;

	private bool _upperAnimatorSettingDisabled;

	/// <summary>
	/// Expects every WeaponModels entry to be non-null here, unlike the later loops, which skip
	/// nulls.
	/// </summary>
	public void SetOwner(FirstPersonMover owner)
	{
		_owner = owner;
		for (int i = 0; i < WeaponModels.Length; i++)
		{
			WeaponModels[i].SetOwner(owner);
		}
	}

	public void OnSwordCutFinished()
	{
		_owner.OnSwordCutFinished();
	}

	public void OnSwordSwingStarted()
	{
		_owner.OnSwordSwingStarted();
	}

	public void SetUpperAnimatorSettingDisabled(bool value)
	{
		_upperAnimatorSettingDisabled = value;
	}

	/// <summary>
	/// The assignment is skipped when the controller is already in place or when setting has been
	/// disabled through SetUpperAnimatorSettingDisabled.
	/// </summary>
	public void SetUpperAnimator(RuntimeAnimatorController animationController)
	{
		if (UpperAnimator != null)
		{
			if ((UpperAnimator.runtimeAnimatorController != animationController) && !_upperAnimatorSettingDisabled)
			{
				UpperAnimator.runtimeAnimatorController = animationController;
			}
		}
	}

	/// <summary>
	/// Restarts the named state from its beginning on layer 0, even if it is already playing.
	/// </summary>
	public void PlayUpper(string animationName)
	{
		if (UpperAnimator != null)
		{
			UpperAnimator.Play(animationName, 0, 0f);
		}
	}

	public void PlayLegs(string animationName)
	{
		if (LegsAnimator != null)
		{
			LegsAnimator.Play(animationName, 0, 0f);
		}
	}

	public void SetUpperBool(string property, bool value)
	{
		if (UpperAnimator != null)
		{
			UpperAnimator.SetBool(property, value);
		}
	}

	public void SetUpperFloat(string property, float value)
	{
		if (UpperAnimator != null)
		{
			UpperAnimator.SetFloat(property, value);
		}
	}

	public void SetLegsBool(string property, bool value)
	{
		if (LegsAnimator != null)
		{
			LegsAnimator.SetBool(property, value);
		}
	}

	/// <summary>
	/// The chest point is 0.2 units above the torso pivot in world Y, whatever the torso's
	/// rotation.
	/// </summary>
	public Vector3 GetCenterOfChestPosition()
	{
		Vector3 position = TorsoTransform.position;
		position.y += 0.2f;
		return position;
	}

	public void DestroyConstructionProps()
	{
		if (ConstructionProps != null)
		{
			Object.Destroy(ConstructionProps.gameObject);
		}
	}

	/// <summary>
	/// Every voxel in child Volumes that matches PatternColor is replaced, so PatternColor must
	/// equal the color the models were authored with.
	/// </summary>
	public void OverridePatternColor(Color newColor)
	{
		Volume[] volumes = transform.GetComponentsInChildren<Volume>();
		for (int i = 0; i < volumes.Length; i++)
		{
			ReplaceVoxelColor.ReplaceColors(volumes[i], PatternColor, newColor);
		}
	}

	/// <summary>
	/// Each child Volume becomes a solid convex mesh collider rather than a trigger.
	/// </summary>
	public void MakeAllCollidersNonTriggers()
	{
		Volume[] volumes = transform.GetComponentsInChildren<Volume>();
		for (int i = 0; i < volumes.Length; i++)
		{
			volumes[i].CollisionTrigger = false;
			volumes[i].ChangeCollisionMode(CollisionMode.MeshColliderConvex);
		}
	}

	/// <summary>
	/// One probe goes under each lower leg with local placement kept. Both start inactive and only
	/// detect hits once the SetRight/SetLeftLegKickProbeEnabled methods turn them on.
	/// </summary>
	public void CreateKickProbes()
	{
		_kickProbeRight = Object.Instantiate(Singleton<EnemyFactory>.Instance.KickTriggerProbePrefab);
		_kickProbeRight.transform.SetParent(LowerLegRight, false);
		_kickProbeRight.Initialize(_owner);
		_kickProbeRight.gameObject.SetActive(false);
		_kickProbeLeft = Object.Instantiate(Singleton<EnemyFactory>.Instance.KickTriggerProbePrefab);
		_kickProbeLeft.transform.SetParent(LowerLegLeft, false);
		_kickProbeLeft.Initialize(_owner);
		_kickProbeLeft.gameObject.SetActive(false);
	}

	/// <summary>
	/// Before CreateKickProbes runs, the probes are null and these calls do nothing.
	/// </summary>
	public void SetRightLegKickProbeEnabled(bool value)
	{
		if (_kickProbeRight != null)
		{
			_kickProbeRight.gameObject.SetActive(value);
		}
	}

	public void SetLeftLegKickProbeEnabled(bool value)
	{
		if (_kickProbeLeft != null)
		{
			_kickProbeLeft.gameObject.SetActive(value);
		}
	}

	/// <summary>
	/// Returns the first model with the requested type, or null when there is none.
	/// </summary>
	public WeaponModel GetWeaponModel(WeaponType weaponType)
	{
		for (int i = 0; i < WeaponModels.Length; i++)
		{
			if (WeaponModels[i].WeaponType == weaponType)
			{
				return WeaponModels[i];
			}
		}
		return null;
	}

	public void SetAllWeaponModelsInactive()
	{
		for (int i = 0; i < WeaponModels.Length; i++)
		{
			if (WeaponModels[i] != null)
			{
				WeaponModels[i].gameObject.SetActive(false);
			}
		}
	}

	/// <summary>
	/// Only weapons whose objects are active are dropped, so weapons hidden by
	/// SetAllWeaponModelsInactive stay.
	/// </summary>
	public void DropAllWeapons()
	{
		for (int i = 0; i < WeaponModels.Length; i++)
		{
			if (WeaponModels[i] != null && WeaponModels[i].gameObject.activeSelf)
			{
				WeaponModels[i].DropWeapon();
			}
		}
	}

	public void DropSword()
	{
		WeaponModel weaponModel = GetWeaponModel(WeaponType.Sword);
		if (weaponModel != null)
		{
			weaponModel.DropWeapon();
		}
	}
}
