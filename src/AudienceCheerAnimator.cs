using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Makes one audience member cheer for a viewer's bits: the member moves into Container and cheers
/// for the cheer time under the viewer's name, bits and message. Then the member goes back where
/// it was, its section is told, and this animator returns to its pool.
/// </summary>
public class AudienceCheerAnimator : MonoBehaviour
{
	public Transform Container;

	public Text UsernameLabel;

	public Text BitsLabel;

	public Text MessageLabel;

	private AudienceSectionAnimated _ownerSection;
	private Transform _audienceMember;
	private Transform _originalParent;
	private Vector3 _originalLocalPosition;
	private Quaternion _originalLocalRotation;

	/// <summary>
	/// Negative while no cheer is running.
	/// </summary>
	private float _timeToFinish = -1f;

	public void AnimateCheering(Transform audienceMember, AudienceSectionAnimated audienceSectionAnimated, float cheerTime, int numBits, string username, string message)
	{
		_ownerSection = audienceSectionAnimated;
		_audienceMember = audienceMember;
		_originalParent = audienceMember.parent;
		_originalLocalPosition = audienceMember.localPosition;
		_originalLocalRotation = audienceMember.localRotation;
		_audienceMember.SetParent(Container, true);

		// The name comes as rich text in the viewer's colour.
		UsernameLabel.text = username;
		BitsLabel.text = numBits.ToString();
		MessageLabel.text = message;
		GetComponent<Animator>().Play("Cheering", 0, 0);
		_timeToFinish = Time.time + cheerTime;
	}

	private void Update()
	{
		if (_timeToFinish < 0f || Time.time < _timeToFinish)
		{
			return;
		}
		_timeToFinish = -1f;

		// The member goes back before the section is told, since that call may return the section
		// to its pool.
		_audienceMember.SetParent(_originalParent, false);
		_audienceMember.localPosition = _originalLocalPosition;
		_audienceMember.localRotation = _originalLocalRotation;
		_ownerSection.OnAudienceAnimationFinished(_audienceMember);
		GetComponent<Animator>().Play("Idle", 0, 0);
		GetComponent<PooledPrefabReference>().OwnerPool.DestroyObject(gameObject, true);
	}
}
