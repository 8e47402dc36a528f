using UnityEngine;

public class GarbageEscapeCutsceneTrigger : MonoBehaviour 
{
	public GarbageEscapeCutscene CutScene;

	/// <summary>
	/// Checks the attached rigidbody because the collider that was hit may sit on a child; only a
	/// living player starts the cutscene, and the cutscene itself ignores repeats.
	/// </summary>
	private void OnTriggerEnter(Collider otherCollider)
	{
		if (otherCollider.attachedRigidbody != null)
		{
			FirstPersonMover player = otherCollider.attachedRigidbody.GetComponent<FirstPersonMover>();
			if (player != null && player.IsPlayer && player.IsAlive())
			{
				CutScene.StartCutscene();
			}
		}
	}
}
