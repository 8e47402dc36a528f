/*
 * Pushes garbage objects along transform.forward while their rigidbodies are inside this trigger,
 * at MoveSpeed times the current multiplier, in units per second.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ConveyorMoveArea : MonoBehaviour 
{
    public float MoveSpeed;

    /// <summary>
    /// These two lists run in parallel: entry i of each refers to the same rigidbody, so every add
    /// and remove touches both at the same index.
    /// </summary>
    private List<Transform> _objectsMoved;
    private List<GarbageTarget> _garbageMoved;

    private float _speedMultiplier;

    private void Awake() 
    {
        _objectsMoved = new List<Transform>();
        _garbageMoved = new List<GarbageTarget>();
        _speedMultiplier = 1.0f;
    }

    void OnTriggerEnter(Collider otherCollider) 
    {
        if(otherCollider.attachedRigidbody != null)
        {
            GarbageTarget garbage = otherCollider.attachedRigidbody.GetComponent<GarbageTarget>();
            // Entries are keyed by GarbageTarget, so a rigidbody with several colliders is added
            // only once.
            if(garbage != null && !_garbageMoved.Contains(garbage))
            {
                _objectsMoved.Add(otherCollider.attachedRigidbody.transform);
                _garbageMoved.Add(garbage);
            }
        }
    }

    void OnTriggerExit(Collider otherCollider) 
    {
        if(otherCollider.attachedRigidbody != null)
        {
            // Any collider of a tracked rigidbody that leaves removes it, even if another of its
            // colliders is still inside.
            int index = _objectsMoved.IndexOf(otherCollider.attachedRigidbody.transform);
            if(index >= 0)
            {
                _objectsMoved.RemoveAt(index);
                _garbageMoved.RemoveAt(index);
            }
        }
    }

    private void Update()
    {
        for(int i = _objectsMoved.Count - 1; i >= 0; i--)
        {
            // Destroyed entries are skipped here but stay in the lists.
            if(_objectsMoved[i] != null) 
            {
                if(_garbageMoved[i].State != GarbageState.BeingSorted)
                {
                    _objectsMoved[i].position += (transform.forward * MoveSpeed * _speedMultiplier * Time.deltaTime);
                }
                else
                {
                    // Garbage that starts being sorted stops moving and drops out of tracking. It
                    // is pushed again only if it re-enters.
                    _objectsMoved.RemoveAt(i);
                    _garbageMoved.RemoveAt(i);
                }
            }
        }
    }

    public void SetSpeedMultiplier(float speedMultiplier)
    {
        _speedMultiplier = speedMultiplier;
    }
}
