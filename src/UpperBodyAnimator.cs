/*
 * Forwards sword swing start, cut finish and sword drop to OwnerModel, and plays the welding clip
 * at this object's transform.
 */
using UnityEngine;

public class UpperBodyAnimator : MonoBehaviour
{
	public void OnSwordCutFinished()
	{
		OwnerModel.OnSwordCutFinished();
	}

	public void OnSwordSwingStarted()
	{
		OwnerModel.OnSwordSwingStarted();
	}

	public void PlayWeldingSound()
	{
		Singleton<AudioManager>.Instance.PlayClipAtTransform(Singleton<AudioLibrary>.Instance.Welding, base.transform, 0f, false, 1f);
	}

	public void DropSword()
	{
		OwnerModel.DropSword();
	}

	public CharacterModel OwnerModel;
}
