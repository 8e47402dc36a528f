/*
 * Tells the lift when a living player enters its trigger volume.
 */
using UnityEngine;

public class ArenaLiftEnterTrigger : MonoBehaviour {

    public ArenaLift Lift;
    
    void OnTriggerEnter ( Collider otherCollider ) {
        FirstPersonMover firstPersonMover = otherCollider.attachedRigidbody.gameObject.GetComponent<FirstPersonMover>();
        // The mover is looked up on the collider's rigidbody object, so colliders on a mover's
        // child objects also count; enemies and dead players are ignored.
        if ( firstPersonMover != null && firstPersonMover.IsPlayer && firstPersonMover.IsAlive() ) {
            Lift.OnPlayerEnteredLift();
        }
    }	
}
