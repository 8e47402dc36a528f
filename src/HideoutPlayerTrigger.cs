/*
 * Tells its HideoutBuilding when an object carrying a FirstPersonMover enters, then deactivates
 * itself so later entries are ignored.
 */
using UnityEngine;

public class HideoutPlayerTrigger : MonoBehaviour
{
	public HideoutBuilding Hideout;

	private void OnTriggerEnter(Collider otherCollider)
	{
		if (otherCollider.attachedRigidbody != null && otherCollider.attachedRigidbody.GetComponent<FirstPersonMover>() != null)
		{
			Hideout.OnPlayerDroppedByGarbageBot();
			gameObject.SetActive(false);
		}
	}
}
