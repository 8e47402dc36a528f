/*
 * Catches living characters that fall into this trigger, stops their rigidbody and puts them back.
 * The player goes to the upgrade-room spawn point or the arena restore point, depending on the
 * lift's target, and any other character goes to its own spawn position.
 */
using UnityEngine;

public class FalloutCatcher : MonoBehaviour 
{
	void OnTriggerEnter(Collider otherCollider) 
    {
        if(otherCollider.attachedRigidbody != null)
        {
            Character character = otherCollider.attachedRigidbody.GetComponent<Character>();
            if(character != null && character.IsAlive())
            {
                otherCollider.attachedRigidbody.velocity = Vector3.zero;

                if(character.IsPlayer)
                {
                    ArenaLiftPosition liftTarget = Singleton<ArenaLiftManager>.Instance.GetLiftTarget();
                    // For any other lift target, the player's velocity is zeroed but the position
                    // is left as it is.
                    if(liftTarget == ArenaLiftPosition.UpgradeRoom)
                    {
                        character.transform.position = Singleton<GameFlowManager>.Instance.UpgradeRoomSpawnPoint.position;
                    }
                    else if(liftTarget == ArenaLiftPosition.Arena)
                    {
                        character.transform.position = Singleton<GameFlowManager>.Instance.ArenaPlayerRestorePosition.position;
                    }
                }
                else
                {
                    character.transform.position = character.GetSpawnPosition();
                }
            }
        }
	}
}
