/*
 * Tells its owner it touched the floor whenever it overlaps a collider tagged Environment while
 * the owner lives, and keeps itself under the floor collider's bounds. Initialize supplies both
 * references; the probe destroys itself once its owner dies.
 */
using System;
using UnityEngine;

public class FloorTriggerProbe : MonoBehaviour
{
	private void OnTriggerStay(Collider collider)
	{
		OnTriggerEnter(collider);
	}

	private void OnTriggerEnter(Collider collider)
	{
		if (collider.tag == "Environment" && _owner != null && _owner.IsAlive())
		{
			_owner.OnTouchedFloor();
		}
	}

	private void Update()
	{
		if (_owner != null && !_owner.IsAlive())
		{
			UnityEngine.Object.Destroy(base.gameObject);
		}
		
		if (_floorCollider != null)
		{
			base.transform.position = new Vector3(_floorCollider.transform.position.x, _floorCollider.bounds.min.y, _floorCollider.transform.position.z);
		}
	}
	
	public void Initialize(FirstPersonMover owner, Collider floorCollider)
	{
		_owner = owner;
		_floorCollider = floorCollider;
	}

	private FirstPersonMover _owner;
	private Collider _floorCollider;
}
