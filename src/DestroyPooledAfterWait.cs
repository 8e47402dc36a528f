using UnityEngine;

/// <summary>
/// Returns its object to its pool once a countdown in scaled game time runs out, or destroys it
/// when it has no pool.
/// </summary>
public class DestroyPooledAfterWait : MonoBehaviour
{
	private bool _isCountingDown;

	private float _timeToDestroy;

	public void StartCountdown(float seconds)
	{
		_isCountingDown = true;
		_timeToDestroy = Time.time + seconds;
	}

	public void StopCountdown()
	{
		_isCountingDown = false;
	}

	private void Update()
	{
		if (!_isCountingDown || Time.time < _timeToDestroy)
		{
			return;
		}
		_isCountingDown = false;
		PooledPrefabReference reference = GetComponent<PooledPrefabReference>();
		if (reference != null && reference.OwnerPool != null)
		{
			reference.OwnerPool.DestroyObject(gameObject);
		}
		else
		{
			Object.Destroy(gameObject);
		}
	}
}
