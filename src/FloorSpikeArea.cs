/*
 * The trigger and update handlers are empty, so this component does nothing.
 */
using UnityEngine;

public class FloorSpikeArea : MonoBehaviour 
{
    public void OnTriggerEnter(Collider otherCollider) 
    {
    }

    public void OnTriggerExit(Collider otherCollider) 
    {
    }

    private void Update()
    {
    }
}
