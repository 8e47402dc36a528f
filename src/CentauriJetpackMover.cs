using UnityEngine;

/// <summary>
/// A pooled jetpack bot of the station scene: launched from the ship, it flies straight to its
/// destination at MoveSpeed, then goes back to its pool.
/// </summary>
public class CentauriJetpackMover : MonoBehaviour
{
	public float MoveSpeed;

	private Vector3 _destination;

	private bool _isMoving;

	public void LaunchFromShipAndMoveTo(Vector3 destination)
	{
		_destination = destination;
		_isMoving = true;
		transform.LookAt(destination);
	}

	private void Update()
	{
		if (!_isMoving)
		{
			return;
		}
		transform.position = Vector3.MoveTowards(transform.position, _destination, MoveSpeed * Time.deltaTime);
		if (transform.position == _destination)
		{
			_isMoving = false;
			GetComponent<PooledPrefabReference>().OwnerPool.DestroyObject(gameObject);
		}
	}
}
