/*
 * Tells the lift when a living player leaves its trigger volume; a player who dies inside is
 * handled through the lift's PlayerKilled listener instead.
 */
using UnityEngine;

public class ArenaLiftExitTrigger : MonoBehaviour {

    public ArenaLift Lift;
    
    void OnTriggerExit ( Collider otherCollider ) {
        FirstPersonMover firstPersonMover = otherCollider.attachedRigidbody.gameObject.GetComponent<FirstPersonMover>();
        if ( firstPersonMover != null && firstPersonMover.IsPlayer && firstPersonMover.IsAlive() ) {
            Lift.OnPlayerExitedLift();
        }
    }	
}
