using System.Collections.Generic;
using System.Collections;
using UnityEngine;

/// <summary>
/// When a living character steps on this panel, fires its spikes one at a time, WaitBetweenSpikes
/// apart. Nothing happens while the round is won or the panel is still cooling down.
/// </summary>
public class FloorSpikePanel : MonoBehaviour 
{
    public FloorSpike[] Spikes;
    public float WaitBetweenSpikes;
    public float WaitBeforeNextActivation;

    private float _timeToEnableActivationAgain;

    public void OnTriggerEnter(Collider otherCollider) 
    {
        if(Time.time > _timeToEnableActivationAgain
            && !Singleton<GameFlowManager>.Instance.HasWonRound()
            && otherCollider.attachedRigidbody != null)
        {
            Character character = otherCollider.attachedRigidbody.GetComponent<Character>();
            if(character != null && character.IsAlive())
            {
                // The cooldown covers the whole sequence plus WaitBeforeNextActivation. For
                // example, 4 spikes 0.2 s apart with a 1 s wait give 1.8 s.
                _timeToEnableActivationAgain = Time.time + WaitBeforeNextActivation + (WaitBetweenSpikes * Spikes.Length);
                StartCoroutine(activateSpikes());
            }
        }
    }

    IEnumerator activateSpikes()
    {
        for(int i = 0; i < Spikes.Length; i++)
        {
            Spikes[i].StabUp();

            yield return new WaitForSeconds(WaitBetweenSpikes);
        }
    }
}
