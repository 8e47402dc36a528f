/*
 * A trigger volume that wakes the registered AI controllers when the player enters, or, if
 * EnableForProjectiles is set, a projectile the player owns. It enables each controller, clears
 * its waiting flag, then destroys its own GameObject, so it fires once. Controllers are added
 * through AddControllerToActivate into a list created in Awake.
 */
using System.Collections.Generic;
using UnityEngine;

public class EnableAITrigger : MonoBehaviour
{
	public bool EnableForProjectiles;

	private List<AIController> _controllersToActivate;

	private void Awake()
	{
		_controllersToActivate = new List<AIController>();
	}

	public void AddControllerToActivate(AIController controller)
	{
		_controllersToActivate.Add(controller);
	}

	public void OnTriggerEnter(Collider collider)
	{
		if (shouldActivate(collider))
		{
			for (int i = 0; i < _controllersToActivate.Count; i++)
			{
				_controllersToActivate[i].enabled = true;
				_controllersToActivate[i].SetWaitingOnTrigger(false);
			}
			Object.Destroy(base.gameObject);
		}
	}

	private bool shouldActivate(Collider collider)
	{
		// Both checks look up components on the attached Rigidbody, so colliders without one are
		// ignored.
		if (collider.attachedRigidbody == null)
		{
			return false;
		}
		if (EnableForProjectiles)
		{
			Projectile projectile = collider.attachedRigidbody.GetComponent<Projectile>();
			if (projectile != null && projectile.IsOwnedByPlayer())
			{
				return true;
			}
		}
		FirstPersonMover firstPersonMover = collider.attachedRigidbody.GetComponent<FirstPersonMover>();
		if (firstPersonMover != null && firstPersonMover.IsPlayer)
		{
			return true;
		}
		return false;
	}
}
