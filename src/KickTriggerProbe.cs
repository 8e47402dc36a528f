/*
 * Forwards trigger contacts with rigidbody-backed colliders to its owning mover while that owner
 * is alive, and turns itself off once the owner has died.
 */
using UnityEngine;

public class KickTriggerProbe : MonoBehaviour
{
	private FirstPersonMover _owner;

	public void Initialize(FirstPersonMover owner)
	{
		_owner = owner;
	}

	private void OnTriggerEnter(Collider collider)
	{
		if (gameObject.activeSelf && _owner != null && _owner.IsAlive() && collider.attachedRigidbody != null)
		{
			_owner.OnKickProbeCollidedWith(collider);
		}
	}

	private void Update()
	{
		if (_owner != null && !_owner.IsAlive())
		{
			gameObject.SetActive(false);
		}
	}
}
